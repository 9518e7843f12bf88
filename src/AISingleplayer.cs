/*
 * Sets up a story opponent with difficulty entry 14 and the Apex seeking attribute, without
 * forcing a mindset or adding per-step behaviour.
 */
using UnityEngine;

public class AISingleplayer : AIExtension {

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
    }
}
