/*
 * Dresses a logo character and its ragdoll in a fixed look using character 12 with clothes from
 * slot 2 of team 0, moves their renderers to layer 12, and each LateUpdate stretches a two-point
 * line from the yoyo to the hand.
 */
using UnityEngine;

public class LogoHitCharacter : MonoBehaviour {
	public GameObject hitCharacter;
	public GameObject hitCharacterRagdollRoot;
	public GameObject hitCharacterRagdoll;
	public GameObject hitCharacterRagdollHead;
	public GameObject hitCharacterGlasses;
	public Transform hand;
	public Transform yoyo;
	private LineRenderer line;
	
	// Use this for initialization
	void Start () {
		line = hand.GetComponent<LineRenderer>();
		// The line needs exactly two points: 0 at the yoyo and 1 at the hand.
		line.SetVertexCount(2);

		PlayerVisuals charVisuals = hitCharacter.GetComponent<PlayerVisuals>();
		PlayerVisuals ragdollVisuals = hitCharacterRagdollRoot.GetComponent<PlayerVisuals>();
		
		int teamIndex =0;
		
		charVisuals.UpdateColor (PlayerPublic.playerPublic.characters[12],PlayerPublic.playerPublic.characters[teamIndex].teamClothes[2], false,false);
		charVisuals.RemoveAccesory ();
		// The accessory goes only on the standing character, and its object is moved to layer 12
		// along with the renderers.
		charVisuals.AddAccessory (9,true, false).layer = 12;
		
		foreach( SkinnedMeshRenderer render in charVisuals.activeRenders){
			render.gameObject.layer = 12;
		}
		
		hitCharacter.GetComponent<BaseAnimator>().SetCharacterSpeed(1);
		hitCharacter.GetComponent<BaseAnimator>().SetFacialExpression(BaseAnimator.FacialExpressions.Happy);
		
		ragdollVisuals.UpdateColor (PlayerPublic.playerPublic.characters[12],PlayerPublic.playerPublic.characters[teamIndex].teamClothes[2], false,false);
		ragdollVisuals.RemoveAccesory ();
		
		foreach( SkinnedMeshRenderer render in ragdollVisuals.activeRenders){
			render.gameObject.layer = 12;
		}
	}
	
	/// <summary>
	/// Runs after the frame's Update calls, so the line uses the hand and yoyo positions set during
	/// that frame.
	/// </summary>
	void LateUpdate () {
		line.SetPosition(1, hand.position);
		line.SetPosition(0, yoyo.position);
	}
}
