/*
 * Sets up a story opponent with difficulty 14. Each physics step, a live target that is a special
 * player below height 0.1 is swapped for the first entry of aiScript.enemies, provided that entry
 * exists.
 */
using UnityEngine;

public class AISingleplayerMatchCaptain : AIExtension {

    public override void StartExtension()
    {
        base.StartExtension();
        aiScript.isSinglePlayerStory = true;
        aiScript.difficulty = AIDifficultyManager.instance.difficulties[14];
        aiScript.playerApex.GetComponent<Apex.Units.UnitComponent>().attributes = Apex.Common.AttributeMask.Seeking;
    }

    public override void FixedUpdateExtension()
    {
        base.FixedUpdateExtension();

        if(aiScript.target != null && aiScript.target.exists)
        {
            if (aiScript.target.playerMove.specialPlayer)
            {
                if (aiScript.target.transform.position.y < 0.1f)
                {
                    if(aiScript.enemies[0])
                        aiScript.target = aiScript.enemies[0];
                }
            }
        }
    }
}
