/*
 * Runs a finals challenge in which hazards repeatedly arrive from random directions around the
 * arena, each announced by a crosshair and an icon. During setup, an extra spawned character is
 * kept as a template: before each hazard is created, its face is swapped for one from the waxer or
 * streaker list. StartUp starts four coroutines. One spawns the hazards, and three watch for
 * achievements: both challengees down at once, and each challengee being pushed by the other just
 * after leaving a streaker. Difficulty sets the wait between hazards and the AI level of
 * characters 2 and 3.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class ChallengeG11Finals : BaseChallenge
{
    /// <summary>
    /// Template passed to InstantiatePlayerHazard. Its PlayerVisuals character is overwritten
    /// before every spawn.
    /// </summary>
    PlayerMove spawnCharacter;
    public GameObject crossHair;
    public List<int> streakerFaces = new List<int>();
    public List<int> waxerFaces = new List<int>();
    /// <summary>
    /// Range in seconds for the random wait between hazards. SetChallengeDifficulty overwrites it.
    /// </summary>
    float minRandom = 3;
    float maxRandom = 6;
    public List<GameObject> spawnIcons = new List<GameObject>();
    /// <summary>
    /// Indexed by hazard number 0 to 2 in SpawnInstances, so it must hold at least three instances
    /// by the time spawning begins.
    /// </summary>
    public List<GameObject> useIcons = new List<GameObject>();
    public override void DuringStartTransaction()
    {
        base.DuringStartTransaction();
        spawnCharacter = GameManager.gameManager.SpawnPlayer(7, true, 2, 0).GetComponent<PlayerMove>();
        // The crosshair is tinted with the clothes colour at index 2.
        crossHair.transform.GetChild(0).GetComponent<Renderer>().material.color = PlayerPublic.playerPublic.clothesColorTeam[2];
        crossHair.SetActive(false);
        // The AISingleplayer components added here are destroyed again in OnChallengeOver.
        if (GameManager.gameManager.singlePlayer)
        {
            GameManager.gameManager.Characters[0].gameObject.AddComponent<AISingleplayer>();
            GameManager.gameManager.Characters[1].gameObject.AddComponent<AISingleplayer>();
        }
        for (int i = 0; i < spawnIcons.Count; i++)
        {
            GameObject icon = Instantiate(spawnIcons[i], Vector3.zero, Quaternion.identity) as GameObject;
            // Icons are parented to the challenge and hidden until SpawnInstances shows one.
            icon.transform.parent = transform;
            icon.SetActive(false);
            useIcons.Add(icon);
        }
    }

    public override void StartUp()
    {
        base.StartUp();
        StartCoroutine(SpawnInstances());
        StartCoroutine(BothDown());
        // Two watchers with the arguments swapped, so a push in either direction between the two
        // challengees counts.
        StartCoroutine(PlayerStreakerFree(GameManager.gameManager.Characters[0], GameManager.gameManager.Characters[1]));
        StartCoroutine(PlayerStreakerFree(GameManager.gameManager.Characters[1], GameManager.gameManager.Characters[0]));
    }

    public override void SetChallengeDifficulty(ChallengeDifficulty d)
    {
        base.SetChallengeDifficulty(d);
        // CASUAL waits 5 to 10 seconds between hazards and uses AI difficulty 1; every other
        // difficulty waits 3 to 6 seconds and uses difficulty 2.
        if (challengeDifficulty == ChallengeDifficulty.CASUAL)
        {
            minRandom = 5;
            maxRandom = 10;
            GameManager.gameManager.Characters[2].AIscript.SetAIDifficulty(AIDifficultyManager.instance.difficulties[1]);
            GameManager.gameManager.Characters[3].AIscript.SetAIDifficulty(AIDifficultyManager.instance.difficulties[1]);
        }
        else
        {
            minRandom = 3;
            maxRandom = 6;
            GameManager.gameManager.Characters[2].AIscript.SetAIDifficulty(AIDifficultyManager.instance.difficulties[2]);
            GameManager.gameManager.Characters[3].AIscript.SetAIDifficulty(AIDifficultyManager.instance.difficulties[2]);
        }
    }

    IEnumerator BothDown()
    {
        // Checked every 0.1 seconds. The achievement is set at most once, because the loop exits
        // after the first hit.
        while (true)
        {
            if (challengee[0].ragdoll && challengee[1].ragdoll)
            {
                GameManager.gameManager.challengeManager.SetChallengeAchievement(2, false, true);
                break;
            }
            yield return new WaitForSeconds(0.1f);
        }
    }

    IEnumerator PlayerStreakerFree(PlayerMove p, PlayerMove h)
    {
        // Starting at -10 keeps the 0.2 second window closed until p has actually been in a
        // streaker.
        float streakerTime = -10;
        while (true)
        {
            // While p is in the streaker, the timestamp is refreshed every frame, so the window is
            // measured from the last frame spent inside it.
            if (p.inStreaker)
            {
                streakerTime = Time.time;
                yield return 0;
            }
            else if (streakerTime + 0.2f > Time.time && p.pushed && p.pushedBy == h)
            {
                GameManager.gameManager.challengeManager.SetChallengeAchievement(1, true, true);
                yield return 0;
            }
            else
            {
                yield return new WaitForSeconds(0.1f);
            }
        }
    }

    IEnumerator SpawnInstances()
    {
        int lastFace = -1;
        // Directions accumulate, so each hazard comes from an angle relative to the previous one.
        float lastAngle = 0;
        int lastHazard = -1;
        // Spawning waits, checking once a second, until the game has finished starting.
        while (GameManager.gameManager.starting)
        {
            yield return new WaitForSeconds(1);
        }
        while (true)
        {
            // The outer loop alternates between idling while a round is over and spawning hazards
            // while a round is running.
            while (GameManager.gameManager.roundEnded)
            {
                yield return new WaitForSeconds(0.5f);
            }
            while (!GameManager.gameManager.roundEnded)
            {
                yield return new WaitForSeconds(Random.Range(minRandom, maxRandom));
                // The round may have ended during the random wait, so the check is repeated before
                // anything is shown.
                if (!GameManager.gameManager.roundEnded)
                {
                    // Turns 25 to 180 degrees in a random direction. Example: lastAngle 40, step
                    // 100 and sign -1 give -60.
                    lastAngle += Random.Range(25f, 180f) * (Random.Range(0, 2) == 0 ? 1 : -1);
                    int newHazard = Random.Range(0, 3);
                    // The integer Random.Range excludes its maximum, so hazards are 0, 1 or 2,
                    // rerolled until they differ from the previous one.
                    while (newHazard == lastHazard)
                    {
                        newHazard = Random.Range(0, 3);
                    }
                    int newFace = 0;
                    // Hazard 0 takes a waxer face and the others take a streaker face. The list
                    // used must not be empty.
                    if (newHazard == 0)
                    {
                        newFace = waxerFaces[Random.Range(0, waxerFaces.Count)];
                     }
                     else
                     {
                        newFace = streakerFaces[Random.Range(0, streakerFaces.Count)];
                    }

                    // Puts the icon on a circle of radius 30 around the origin, facing the centre.
                    // With lastAngle 0 the rotation is 90 degrees, giving (0, 0, -30) with forward
                    // pointing along +z.
                    useIcons[newHazard].transform.position = Quaternion.Euler(0, lastAngle + 90, 0) * new Vector3(30, 0, 0);
                    useIcons[newHazard].transform.forward = -useIcons[newHazard].transform.position;
                    // Starts at zero scale so the tween grows it in.
                    useIcons[newHazard].transform.localScale = Vector3.zero;
                    crossHair.SetActive(true);
                    crossHair.transform.position = useIcons[newHazard].transform.position;
                    LeanTween.scale(crossHair, Vector3.one, 0.5f).setEase(LeanTweenType.easeOutBack);
                    // The warning lasts two seconds: the crosshair grows for 0.5 seconds, then the
                    // icon stays up for 1.5 seconds before both are hidden.
                    yield return new WaitForSeconds(0.5f);
                    useIcons[newHazard].SetActive(true);
                    LeanTween.scale(useIcons[newHazard], Vector3.one, 0.5f).setEase(LeanTweenType.easeOutBack);
                    yield return new WaitForSeconds(1.5f);
                    useIcons[newHazard].SetActive(false);
                    LeanTween.scale(crossHair, Vector3.zero, 0.5f).setEase(LeanTweenType.easeOutBack);
                    // Checked again because the round can end during the warning. A cancelled
                    // hazard is neither spawned nor recorded as lastHazard.
                    if (!GameManager.gameManager.roundEnded)
                    {
                        spawnCharacter.animatorObj.GetComponent<PlayerVisuals>().character = PlayerPublic.playerPublic.characters[newFace];
                        GameManager.gameManager.InstantiatePlayerHazard(lastAngle, newHazard, spawnCharacter, false, true).transform.parent = transform;
                        lastFace = newFace;
                        lastHazard = newHazard;
                    }
                }
            }
            // Waits one frame before going back to idling for the next round.
            yield return 0;
        }
    }

    public override void PlaceCharacters()
    {
        // Sets the fixed start spots before the base placement runs.
        GameManager.gameManager.Characters[0].transform.position = new Vector3(-12.9f, 0, -2.4f);
        GameManager.gameManager.Characters[1].transform.position = new Vector3(-3.7f, 0, 4.6f);
        base.PlaceCharacters();
    }

    public override void B_PlayerHit(PlayerMove player, BallScript ball)
    {
        // Achievement 0 is awarded when a stun ball thrown by a challengee hits someone who is not
        // a challengee.
        if (ball.stunBall)
        {
            if (ball.sender && challengee.Contains(ball.sender))
            {
                if (!challengee.Contains(player))
                {
                    GameManager.gameManager.challengeManager.SetChallengeAchievement(0, true, true);
                }
            }
        }
        base.B_PlayerHit(player, ball);
    }

    /// <summary>
    /// Enables characters 2 and 3 after 1.5 seconds and lets them run everywhere for another 1.5
    /// seconds before restricting them again.
    /// </summary>
    IEnumerator EnableAfter()
    {
        yield return new WaitForSeconds(1.5f);
        GameManager.gameManager.moveToStartPos = true;
        GameManager.gameManager.Characters[2].EnablePlayerMove();
        GameManager.gameManager.Characters[3].EnablePlayerMove();
        GameManager.gameManager.Characters[2].canRunEverywere = true;
        GameManager.gameManager.Characters[3].canRunEverywere = true;
        yield return new WaitForSeconds(1.5f);
        GameManager.gameManager.Characters[2].canRunEverywere = false;
        GameManager.gameManager.Characters[3].canRunEverywere = false;

    }


    public override void OnChallengeDestroy()
    {
        base.OnChallengeDestroy();
    }

    public override void OnChallengeOver()
    {
        (GameManager.gameManager.currentLevel as Level_Gym).DestroyPoelsevogn();
        base.OnChallengeOver();
        // Removes the AISingleplayer components added in DuringStartTransaction.
        if (GameManager.gameManager.singlePlayer)
        {
            Destroy(GameManager.gameManager.Characters[0].gameObject.GetComponent<AISingleplayer>());
            Destroy(GameManager.gameManager.Characters[1].gameObject.GetComponent<AISingleplayer>());
        }
    }
}
