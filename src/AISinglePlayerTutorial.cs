/*
 * Sets up the tutorial opponent: story mode, difficulty entry 14, the Apex seeking attribute and a
 * forced STutorial mindset, with no added per-step behaviour.
 */
using UnityEngine;

public class AISinglePlayerTutorial : AIExtension {

    public override void StartExtension()
    {
        base.StartExtension();
        aiScript.isSinglePlayerStory = true;
        aiScript.difficulty = AIDifficultyManager.instance.difficulties[14];
        aiScript.playerApex.GetComponent<Apex.Units.UnitComponent>().attributes = Apex.Common.AttributeMask.Seeking;
        aiScript.forceAIMindset = AIScript.AIMindset.STutorial;
    }

    public override void FixedUpdateExtension()
    {
        base.FixedUpdateExtension();
    }
}
