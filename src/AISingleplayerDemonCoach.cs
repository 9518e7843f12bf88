/*
 * Runs the story opponent against the demon coach. Start sets difficulty 26, the SDemonCoach
 * mindset and half-and-half passing, and hands the challenge to aiScript. Each physics step it
 * keeps the coach in the enemy list, and freezes all stick and trigger input while movement is
 * disabled. It forces SDemonCoach while the coach is stunned or charging, and otherwise clears the
 * forced mindset.
 */
using UnityEngine;

public class AISingleplayerDemonCoach : AIExtension {

    ChallengeG09DemonCoach challenge;
    PlayerMove demonCoach;

    public override void StartExtension()
    {
        base.StartExtension();
        aiScript.isSinglePlayerStory = true;
        aiScript.difficulty = AIDifficultyManager.instance.difficulties[26];
        aiScript.playerApex.GetComponent<Apex.Units.UnitComponent>().attributes = Apex.Common.AttributeMask.Seeking;
        aiScript.forceAIMindset = AIScript.AIMindset.SDemonCoach;
        challenge = (ChallengeG09DemonCoach)GameManager.gameManager.challengeManager.currentChallenge;
        aiScript.challengeG09 = challenge;
        demonCoach = challenge.coach;
        aiScript.SingleplayerPassMethod = AIScript.SingleplayerPass.HALFNHALF;
    }

    public override void FixedUpdateExtension()
    {
        base.FixedUpdateExtension();
        // The Unity null check skips a missing or destroyed coach, and the Contains test keeps it
        // from being added twice.
        if (demonCoach && !aiScript.enemies.Contains(demonCoach))
        {
            aiScript.enemies.Add(demonCoach);
        }
        if (!playerMove.playerMoveEnabled)
        {
            aiScript.forceAIMindset = AIScript.AIMindset.StandStill;
            playerMove.LS = Vector2.zero;
            playerMove.RS = Vector2.zero;
            playerMove.RT = 0f;
            playerMove.LT = 0f;
        }
        else if (challenge.stunned)
        {
            aiScript.forceAIMindset = AIScript.AIMindset.SDemonCoach;
        }
        else if (!challenge.stunned && challenge.charging == true)
        {
            aiScript.forceAIMindset = AIScript.AIMindset.SDemonCoach;
        }
        else
        {
            aiScript.forceAIMindset = AIScript.AIMindset.Null;
            
        }
    }
}
