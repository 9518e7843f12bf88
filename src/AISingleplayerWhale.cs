/*
 * Runs the story opponent in the whale challenge with difficulty 27 and no passing. Each physics
 * step it adds activists at or above height -0.1 to an empty near-enemy list. It then sets the
 * forced mindset from the whale's state. Most states use SWhale. While sucking, after a crate is
 * pushed, the AI dodges away from the mouth. During shooting, SWhale is used only on one diagonal
 * half of the arena.
 */
using System;
using UnityEngine;

public class AISingleplayerWhale : AIExtension {
    
    ChallengeG07Whale challenge;

    public override void StartExtension()
    {
        base.StartExtension();
        aiScript.isSinglePlayerStory = true;
        aiScript.difficulty = AIDifficultyManager.instance.difficulties[27];
        aiScript.playerApex.GetComponent<Apex.Units.UnitComponent>().attributes = Apex.Common.AttributeMask.Seeking;
        aiScript.forceAIMindset = AIScript.AIMindset.SWhale;
        challenge = (ChallengeG07Whale)GameManager.gameManager.challengeManager.currentChallenge;
        aiScript.SingleplayerPassMethod = AIScript.SingleplayerPass.NEVER;
    }

    public override void FixedUpdateExtension()
    {
        base.FixedUpdateExtension();

        if(aiScript.nearEnemies.Count == 0 && challenge.activists.Count > 0)
        {
            for(int i = 0; i < challenge.activists.Count; ++i)
            {
                if(challenge.activists[i].transform.position.y > -0.1f)
                {
                    aiScript.nearEnemies.Add(challenge.activists[i]);
                }
            }
        }

        switch (challenge.currentWhaleState)
        {
            case ChallengeG07Whale.WhaleState.InWater:
                aiScript.forceAIMindset = AIScript.AIMindset.SWhale;
                break;
            case ChallengeG07Whale.WhaleState.Idle:
                aiScript.forceAIMindset = AIScript.AIMindset.SWhale;
                break;
            case ChallengeG07Whale.WhaleState.Sucking:
                if (aiScript.hasPushedCrate)
                {
                    var diff = aiScript.transform.position - challenge.whaleMouth.position;
                    var dist = diff.sqrMagnitude;
                    // 75 is squared, so the dodge starts within about 8.7 units of the mouth; the
                    // forced mindset is left unchanged here.
                    if (dist < 75f)
                    {
                        aiScript.DodgeDirection(diff);
                    }
                }
                else
                {
                    aiScript.forceAIMindset = AIScript.AIMindset.SWhale;
                }
                break;
            case ChallengeG07Whale.WhaleState.Shooting:
                // Rotating the position -45 degrees about the up axis turns the check into which
                // side of a diagonal through the origin the AI stands on; a positive rotated z
                // keeps SWhale.
                var move = (Quaternion.AngleAxis(-45, Vector3.up) * aiScript.transform.position);
                if (move.z > 0)
                {
                    aiScript.forceAIMindset = AIScript.AIMindset.SWhale;
                }
                else
                {
                    aiScript.forceAIMindset = AIScript.AIMindset.Null;
                }
                break;
            case ChallengeG07Whale.WhaleState.Jumping:
                aiScript.forceAIMindset = AIScript.AIMindset.SWhale;
                break;
            default:
                // Any WhaleState without a case here throws on every physics step.
                throw new ArgumentOutOfRangeException();
        }
    }
}
