/*
 * Runs the story opponent in the beach-toy challenge, which switches phase each physics step.
 * While aiScript.enemies holds anyone, it fights with difficulty 15, the collider's original
 * radius and no forced mindset. Otherwise it targets lifeguards on the far half, using a 30-unit
 * radius and the difficulty picked at start. The battlingMiguel flag makes each switch's settings
 * apply only on a phase change, and OnDestroy restores the radius.
 */
using UnityEngine;

public class AISingleplayerBeachtoy : AIExtension {

    /// <summary>
    /// Sphere collider radius applied to the AI during the lifeguard phase.
    /// </summary>
    private const float lifeguardReactionRadius = 30f;

    private float originalRadius;

    /// <summary>
    /// The lifeguard phase's difficulty as StartExtension picks it, given back when the boss leaves.
    /// </summary>
    private AIDifficultyManager.Difficulty lifeguardDifficulty;

    private bool battlingMiguel;

    ChallengeG05Beachtoy challenge;

    public override void StartExtension()
    {
        base.StartExtension();
        aiScript.isSinglePlayerStory = true;
        // Casual story difficulty uses entry 28; every other setting uses entry 16.
        if (GameManager.gameManager.storyDifficulty == BaseChallenge.ChallengeDifficulty.CASUAL)
        {
            aiScript.difficulty = AIDifficultyManager.instance.difficulties[28];
        }
        else
        {
            aiScript.difficulty = AIDifficultyManager.instance.difficulties[16];
        }
        lifeguardDifficulty = aiScript.difficulty;
        aiScript.playerApex.GetComponent<Apex.Units.UnitComponent>().attributes = Apex.Common.AttributeMask.Seeking;
        originalRadius = aiScript.GetComponent<SphereCollider>().radius;
        aiScript.GetComponent<SphereCollider>().radius = lifeguardReactionRadius;
        challenge = (ChallengeG05Beachtoy)GameManager.gameManager.challengeManager.currentChallenge;
    }

    public override void FixedUpdateExtension()
    {
        base.FixedUpdateExtension();
        if (aiScript.enemies.Count > 0)
        {
            //Miguel
            BattleMiguel();
        }
        else
        {
            BattleLifeguards();
        }
    }

    private void BattleMiguel()
    {
        if (!battlingMiguel)
        {
            battlingMiguel = true;
            aiScript.difficulty = AIDifficultyManager.instance.difficulties[15];
            aiScript.GetComponent<SphereCollider>().radius = originalRadius;
            aiScript.forceAIMindset = AIScript.AIMindset.Null;
        }
    }

    private void BattleLifeguards()
    {     
        if (battlingMiguel)
        {
            battlingMiguel = false;
            aiScript.difficulty = lifeguardDifficulty;
            aiScript.GetComponent<SphereCollider>().radius = lifeguardReactionRadius;
        }
        // The sign is 1 when the single player stands at negative z and -1 otherwise, so a
        // position whose z times sBeachTurf is positive lies on the half opposite the player.
        aiScript.sBeachTurf = GameManager.gameManager.singlePlayerPlayer.transform.position.z < 0 ? 1 : -1;
        if (challenge.lifeguards.Count > 0)
        {
            // Retargets when there is no live target or the current one stands on the player's
            // half; the first lifeguard is the fallback if none is on the far half.
            if (aiScript.target == null || !aiScript.target.exists || (aiScript.target != null && aiScript.target.exists && aiScript.target.transform.position.z * aiScript.sBeachTurf < 0))
            {
                aiScript.target = challenge.lifeguards[0];
                foreach (PlayerMove lifeguard in challenge.lifeguards)
                {
                    if (lifeguard.transform.position.z * aiScript.sBeachTurf > 0)
                    {
                        aiScript.target = lifeguard;
                        break;
                    }
                }
            }
        }
        if (playerMove.playerShoot.hasBall)
        {
            aiScript.forceAIMindset = AIScript.AIMindset.SBeachtoy;
        }
        else
        {
            // Only an empty pickup list is replaced with the challenge's jelly pools.
            if (aiScript.nearPickups.Count == 0)
            {
                aiScript.nearPickups = challenge.jellyPools;
            }
            aiScript.forceAIMindset = AIScript.AIMindset.SBeachtoy;
            aiScript.rightTrigger = 0f;
        }
    }

    void OnDestroy()
    {
        aiScript.GetComponent<SphereCollider>().radius = originalRadius;
    }
}
