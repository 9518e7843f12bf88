/*
 * Runs a challenge on the roundabout level. It places five characters, holds characters 2 to 4
 * still for 1.5 seconds, sets their AI level by difficulty and plays a bus intro whose animation
 * starts frozen and then speeds up. It unlocks achievement 0 when a polled bench counter reaches
 * 3, achievement 1 when a bee-hive ball thrown by a challengee hits someone else, and achievement
 * 2 when a round ends with no challengee hit or stunned. The hit and stun hooks share roundHit
 * with B_RoundEnded, which reads it and then clears it. In single player, characters 0 and 1 get
 * AI components at start, and these are removed when the challenge ends.
 */
using System.Collections;
using UnityEngine;

public class ChallengeG02MatchHippie : BaseChallenge
{
    public GameObject chapterThreeBus;
    public GameObject wheelFL;
    public GameObject wheelFR;
    public GameObject wheelRL;
    public GameObject wheelRR;
    public SoundScript s_busDrive;
    /// <summary>
    /// Counts the hits and stuns taken by challengees in the current round; B_RoundEnded resets it
    /// to 0.
    /// </summary>
    public int roundHit;

    public override void DuringStartTransaction()
    {
        StartCoroutine(StartBus());
        StartCoroutine(BenchCheck());
        if (GameManager.gameManager.singlePlayer)
        {
            // These components are removed again by the matching Destroy calls in OnChallengeOver.
            GameManager.gameManager.Characters[0].gameObject.AddComponent<AISingleplayer>();
            GameManager.gameManager.Characters[1].gameObject.AddComponent<AISingleplayer>();
        }
        base.DuringStartTransaction();
    }

    public override void PlaceCharacters()
    {
        GameManager.gameManager.Characters[0].transform.position = new Vector3(-6.6f, 0, 6.8f);
        GameManager.gameManager.Characters[1].transform.position = new Vector3(2.7f, 0, 17.7f);
        GameManager.gameManager.Characters[2].transform.position = new Vector3(-0.2770617f, 0, -9.199136f);
        GameManager.gameManager.Characters[3].transform.position = new Vector3(-22.97612f, 0, -3.95412f);
        GameManager.gameManager.Characters[4].transform.position = new Vector3(-15.34146f, 0, -11.6118f);

        // These three are frozen here and re-enabled by EnableAfter 1.5 seconds later, which also
        // sets moveToStartPos.
        GameManager.gameManager.Characters[2].playerMoveEnabled = false;
        GameManager.gameManager.Characters[3].playerMoveEnabled = false;
        GameManager.gameManager.Characters[4].playerMoveEnabled = false;
        StartCoroutine(EnableAfter());
        base.PlaceCharacters();
    }

    IEnumerator EnableAfter()
    {
        yield return new WaitForSeconds(1.5f);
        GameManager.gameManager.Characters[2].EnablePlayerMove();
        GameManager.gameManager.Characters[3].EnablePlayerMove();
        GameManager.gameManager.Characters[4].EnablePlayerMove();
        GameManager.gameManager.moveToStartPos = true;
    }

    public override void SetChallengeDifficulty(ChallengeDifficulty d)
    {
        base.SetChallengeDifficulty(d);
        // Each branch picks entries from the difficulty table by index. Characters 3 and 4 share
        // an entry in CASUAL and PROFESSIONAL, while the fallback branch gives character 4 a
        // different entry from 2 and 3.
        if (challengeDifficulty == ChallengeDifficulty.CASUAL)
        {
            GameManager.gameManager.Characters[2].AIscript.SetAIDifficulty(AIDifficultyManager.instance.difficulties[4]);
            GameManager.gameManager.Characters[3].AIscript.SetAIDifficulty(AIDifficultyManager.instance.difficulties[18]);
            GameManager.gameManager.Characters[4].AIscript.SetAIDifficulty(AIDifficultyManager.instance.difficulties[18]);
        }
        else if (challengeDifficulty == ChallengeDifficulty.PROFESSIONAL)
        {
            GameManager.gameManager.Characters[2].AIscript.SetAIDifficulty(AIDifficultyManager.instance.difficulties[4]);
            GameManager.gameManager.Characters[3].AIscript.SetAIDifficulty(AIDifficultyManager.instance.difficulties[5]);
            GameManager.gameManager.Characters[4].AIscript.SetAIDifficulty(AIDifficultyManager.instance.difficulties[5]);
        }
        else
        {
            GameManager.gameManager.Characters[2].AIscript.SetAIDifficulty(AIDifficultyManager.instance.difficulties[2]);
            GameManager.gameManager.Characters[3].AIscript.SetAIDifficulty(AIDifficultyManager.instance.difficulties[2]);
            GameManager.gameManager.Characters[4].AIscript.SetAIDifficulty(AIDifficultyManager.instance.difficulties[5]);
        }
    }

    private IEnumerator StartBus()
    {
        chapterThreeBus.SetActive(true);
        chapterThreeBus.GetComponent<Animation>().Play();
        // Play starts the clip, but speed 0 holds the bus on its first frame until BusSpeed ramps
        // it up.
        chapterThreeBus.GetComponent<Animation>()["StoryChapterThree"].speed = 0;
        yield return new WaitForSeconds(4.7f);
        s_busDrive.PlaySound(0, false);
        yield return new WaitForSeconds(0.3f);
        // BusSpeed starts 5.0 seconds after this coroutine begins (4.7 + 0.3), and the bus object
        // is destroyed 5 seconds after that.
        StartCoroutine(BusSpeed());
        yield return new WaitForSeconds(5);
        Destroy(chapterThreeBus);
        yield break;
    }

    private IEnumerator BusSpeed()
    {
        wheelFL.GetComponent<Animation>().enabled = true;
        wheelFR.GetComponent<Animation>().enabled = true;
        wheelRL.GetComponent<Animation>().enabled = true;
        wheelRR.GetComponent<Animation>().enabled = true;
        // Speeds rise linearly with frame time over 0.4 seconds. For example, at f = 0.2 every
        // clip runs at 0.2 / 0.4 = 0.5.
        for (float f = 0f; f < 0.4f; f += Time.deltaTime)
        {
            chapterThreeBus.GetComponent<Animation>()["StoryChapterThree"].speed = f / 0.4f;
            wheelFL.GetComponent<Animation>()["Take 001"].speed = f / 0.4f;
            wheelFR.GetComponent<Animation>()["Take 001"].speed = f / 0.4f;
            wheelRL.GetComponent<Animation>()["Take 001"].speed = f / 0.4f;
            wheelRR.GetComponent<Animation>()["Take 001"].speed = f / 0.4f;
            yield return 0;
        }
        // The loop exits before f / 0.4 reaches 1, so the bus clip is set to exactly full speed
        // here.
        chapterThreeBus.GetComponent<Animation>()["StoryChapterThree"].speed = 1;
        yield break;
    }

    public override void B_PlayerHit(PlayerMove player, BallScript ball)
    {
        // A hit counts only if the ball is a bee-hive ball, its sender is a challengee and the
        // player hit is not a challengee.
        if (ball.beeHive && !challengee.Contains(player) && challengee.Contains(ball.sender))
        {
            GameManager.gameManager.challengeManager.SetChallengeAchievement(1, true, true);
        }
        // A challengee being hit or stunned (see B_PlayerSetStunned) both add to the same round
        // counter.
        if (challengee.Contains(player))
        {
            roundHit++;
        }
        base.B_PlayerHit(player, ball);
    }

    public override void B_PlayerSetStunned(PlayerMove player)
    {
        if (challengee.Contains(player))
        {
            roundHit++;
        }
        base.B_PlayerSetStunned(player);
    }

    public override void B_RoundEnded()
    {
        // A round with no challengee hit or stunned earns achievement 2. The counter is cleared
        // before the base call so the next round starts from zero.
        if (roundHit == 0)
        {
            GameManager.gameManager.challengeManager.SetChallengeAchievement(2, true, true);
        }
        roundHit = 0;
        base.B_RoundEnded();
    }

    private IEnumerator BenchCheck()
    {
        // The level is cast once and then reused by every poll below.
        Level_Roundabout lvl = GameManager.gameManager.currentLevel as Level_Roundabout;
        while (true)
        {
            // Polls once a second and awards achievement 0 only when exactly 3 benches are
            // destroyed. The coroutine then ends, so the award is made at most once per run.
            yield return new WaitForSeconds(1f);
            if (lvl.GetDestroyedBenches() == 3)
            {
                GameManager.gameManager.challengeManager.SetChallengeAchievement(0, true, true);
                yield break;
            }
        }
    }

    public override void OnChallengeOver()
    {
        // The base handling runs first, and then the single-player AI components added in
        // DuringStartTransaction are destroyed.
        base.OnChallengeOver();
        if (GameManager.gameManager.singlePlayer)
        {
            Destroy(GameManager.gameManager.Characters[0].gameObject.GetComponent<AISingleplayer>());
            Destroy(GameManager.gameManager.Characters[1].gameObject.GetComponent<AISingleplayer>());
        }
    }
}
