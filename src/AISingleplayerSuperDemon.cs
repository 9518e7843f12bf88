/*
 * Runs the story opponent against the super demon with difficulty 25 and no passing. Each physics
 * step it drops one nearby ball and fills empty pickups from the BallGraphics of stalagRocks.
 * Before handsDone it forces SSuperDemon during a clap and otherwise aims at the hands. Afterwards
 * it sharpens aim, pulls skeletons in as near enemies, and forces SSuperDemon for small fireballs,
 * for lasers with no near enemies, or when the target is close to vulnerable eyes.
 */
using UnityEngine;
using System.Linq;

public class AISingleplayerSuperDemon : AIExtension {

    ChallengeG10SuperDemon challenge;
    PlayerMove demonCoach;

    public override void StartExtension()
    {
        base.StartExtension();
        aiScript.isSinglePlayerStory = true;
        aiScript.difficulty = AIDifficultyManager.instance.difficulties[25];
        aiScript.playerApex.GetComponent<Apex.Units.UnitComponent>().attributes = Apex.Common.AttributeMask.Seeking;
        aiScript.forceAIMindset = AIScript.AIMindset.Null;
        challenge = (ChallengeG10SuperDemon)GameManager.gameManager.challengeManager.currentChallenge;
        aiScript.SingleplayerPassMethod = AIScript.SingleplayerPass.NEVER;
    }

    public override void FixedUpdateExtension()
    {
        base.FixedUpdateExtension();

        // Removes one entry per step, so a list of three needs three steps to empty if nothing
        // refills it.
        if(aiScript.nearBalls.Count > 0)
        {
            aiScript.nearBalls.RemoveAt(0);
        }

        if (aiScript.nearPickups.Count == 0 && challenge.stalagRocks.Count > 0)
        {
            aiScript.nearPickups = challenge.stalagRocks.Select(x => x.GetComponentInChildren<BallGraphics>()).ToList();
        }

        if (!challenge.handsDone)
        {
            if (challenge.inClap)
            {
                aiScript.forceAIMindset = AIScript.AIMindset.SSuperDemon;
            }
            else
            {
                aiScript.forceAIMindset = AIScript.AIMindset.Null;
                var hand1 = challenge.handL.GetComponent<AutoAimObj>();
                var hand2 = challenge.handR.GetComponent<AutoAimObj>();

                // A squared distance from the origin is compared with levelRadius as given. A
                // target beyond it makes the AI switch to the other hand, and with no live target
                // it starts on hand1.
                if (aiScript.target != null && aiScript.target.exists && aiScript.target.transform.position.sqrMagnitude > GameManager.gameManager.currentLevel.levelRadius)
                {
                    if(hand2 == aiScript.target)
                        aiScript.target = hand1;
                    else
                        aiScript.target = hand2;
                }
                else if (aiScript.target == null || !aiScript.target.exists)
                {
                    aiScript.target = hand1;
                }
            }
        }
        else
        {
            // Once the hands are done, these three difficulty settings are rewritten every step.
            aiScript.difficulty.canWaitToStartShoot = false;
            aiScript.difficulty.aimLerp = 0.9f;
            aiScript.difficulty.canShootRandom = false;

            if (challenge.doingSmallFireBallAttack)
            {
                aiScript.ignorePathAvoidInfluence = true;
                aiScript.ignorePlayerEvent = true;
            }
            else
            {
                aiScript.ignorePathAvoidInfluence = false;
                aiScript.ignorePlayerEvent = false;
            }

            // Skeletons only fill an empty near-enemy list.
            if (aiScript.nearEnemies.Count == 0 && challenge.skeletons.Count > 0)
            {
                aiScript.nearEnemies = challenge.skeletons;
            }

            if (challenge.doingSmallFireBallAttack || (challenge.inLaserAttack && aiScript.nearEnemies.Count == 0))
            {
                aiScript.forceAIMindset = AIScript.AIMindset.SSuperDemon;
            }
            else if (challenge.hasVulnerableEyes && aiScript.target != null && aiScript.target.exists)
            {
                var angle = (challenge.eyes.transform.position - aiScript.target.transform.position).sqrMagnitude;
                // Despite its name, the value is a squared distance: 15 * 15 means the target lies
                // within 15 units of the eyes.
                if (angle < 15 * 15)
                {
                    aiScript.forceAIMindset = AIScript.AIMindset.SSuperDemon;
                }
                else
                {
                    aiScript.forceAIMindset = AIScript.AIMindset.Null;
                }
            }
            else
            {
                aiScript.forceAIMindset = AIScript.AIMindset.Null;
            }
        }
    }
}
