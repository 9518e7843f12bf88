/*
 * Sets up the bus-challenge opponent with difficulty 17, ball dodging off, a 30-unit sphere
 * collider radius and the SBus mindset. Each physics step it clears the forced mindset while
 * GameManager lists any special characters. Otherwise it forces SBus with a 0.1 reaction wait.
 * OnDestroy restores the radius saved at start.
 */
using UnityEngine;

public class AISingleplayerBus : AIExtension {

    private const float pickupReactionRadius = 30f;

    private float originalRadius;

    public bool battlingBus = true;

    public override void StartExtension()
    {
        base.StartExtension();
        aiScript.isSinglePlayerStory = true;
        aiScript.difficulty = AIDifficultyManager.instance.difficulties[17];        
        aiScript.playerApex.GetComponent<Apex.Units.UnitComponent>().attributes = Apex.Common.AttributeMask.Seeking;
        aiScript.forceAIMindset = AIScript.AIMindset.SBus;
        originalRadius = aiScript.GetComponent<SphereCollider>().radius;
        aiScript.GetComponent<SphereCollider>().radius = pickupReactionRadius;
        aiScript.difficulty.dodgeForBall = false;
    }

    public override void FixedUpdateExtension()
    {
        base.FixedUpdateExtension();

        if(GameManager.gameManager.CharactersSpecial.Count > 0)
        {
            aiScript.forceAIMindset = AIScript.AIMindset.Null;
        }
        else
        {
            aiScript.forceAIMindset = AIScript.AIMindset.SBus;
            // Reapplied on every step while no special character is present.
            aiScript.OverrideReactionWait(0.1f);
        }
    }

    void OnDestroy()
    {
        aiScript.GetComponent<SphereCollider>().radius = originalRadius;
    }
}
