/*
 * Extends BaseAnimator with Animator parameter setters for menu, versus and dialog poses. It also
 * spawns oil footprints at the ankle bones found in the PlayerVisuals transform lookup.
 */
using UnityEngine;


public class StoryAnimator : BaseAnimator {

	public enum DialogAnimation {Idle, PushUps, OneHandPushUps, ClearAll, Counting, SleepingOnBench, JumpToCrouch, StretchArmUp}

	public void SetDialogAnimation (DialogAnimation dAnimation) {
	}

	public void Start () {

	}

	void OnEnable () {
		// Picks a random integer from 0 to 9 each time the object is enabled.
		animator.SetFloat("idleVariation", Random.Range(0, 10));
	}

	public void VSPose(bool active, float pose = 0f) {
		animator.SetBool("VSPoses", active);
		animator.SetFloat("VSPose", pose);
	}

	public void MenuAnimations (int menuCharacter) {
		animator.SetBool("menu", true);
		animator.SetInteger("menuCharacter", menuCharacter);
		// Two small manual updates evaluate the new parameters at once instead of waiting for the
		// next frame.
		animator.Update(0.01f);
		animator.Update(0.01f);
	}

	public void MenuActive (bool active) {
		animator.SetBool("menuActive", active);
	}

	public void MenuTrigger () {
		animator.SetTrigger("menuTrigger");
	}

	public void TeamAnimation (int team, int teamCharacter, bool isMovePlayer = false) {
        animator.SetBool("menu", true);
        animator.SetInteger("menuSpecial", team);
        animator.SetInteger("menuCharacter", teamCharacter);
        // Teams 1 and 6 look angry; every other team looks happy.
        if (team == 1 || team == 6) {
			SetFacialExpression(FacialExpressions.Angry);
        }
        else {
			SetFacialExpression(FacialExpressions.Happy);
        }
		// Only the move player of team 2, character 2, also fires the menu trigger.
		if (team == 2 && teamCharacter == 2 && isMovePlayer) {
			animator.SetTrigger("menuTrigger");
		}
		animator.Update(0.01f);
		animator.Update(0.01f);
	}

	public void FFAAnimation (int teamCharacter) {
		animator.SetBool("menu", true);
		// A menuSpecial value of 7 selects the free-for-all pose; unlike TeamAnimation, no manual
		// update follows.
		animator.SetInteger("menuSpecial", 7);
		animator.SetInteger("menuCharacter", teamCharacter);
		SetFacialExpression(FacialExpressions.Happy);
	}

	public void FFAAnimationRemove () {
		animator.SetInteger("menuCharacter", 0);
	}

	// OIL VISUAL
	public void SetOilFootprintL () {
		// Needs PlayerVisuals.Instantiate to have filled the lookup; a missing bone name throws.
		Transform leftFoot = playerVisuals.transformDictionary["Human_LLegAnkle"];
		// The footprint is placed at a fixed height with a random yaw and parented to the dialog
		// object. It then grows from near zero to full size over 0.15 seconds.
		GameObject newOil = Instantiate(PlayerPublic.playerPublic.oilFootprint, new Vector3(leftFoot.transform.position.x, -0.36f, leftFoot.transform.position.z), Quaternion.Euler(0, Random.Range(0, 360), 0)) as GameObject;
		GameManager.gameManager.dialogManager.ParentToDialogObj(newOil);
		newOil.transform.localScale = new Vector3(0.001f, 0.001f, 0.001f);
		LeanTween.scale(newOil, new Vector3(0.04227185f, 0.04227184f, 0.04227184f), 0.15f).setEase(LeanTweenType.easeInOutQuart);
	}

	public void SetOilFootprintR () {
		Transform rightFoot = playerVisuals.transformDictionary["Human_RLegAnkle"];
		GameObject newOil = Instantiate(PlayerPublic.playerPublic.oilFootprint, new Vector3(rightFoot.transform.position.x, -0.36f, rightFoot.transform.position.z), Quaternion.Euler(0, Random.Range(0, 360), 0)) as GameObject;
		GameManager.gameManager.dialogManager.ParentToDialogObj(newOil);
		newOil.transform.localScale = new Vector3(0.001f, 0.001f, 0.001f);
		LeanTween.scale(newOil, new Vector3(0.04227185f, 0.04227184f, 0.04227184f), 0.15f).setEase(LeanTweenType.easeInOutQuart);
	}

	public void MenuTalk (bool active) {

		animator.SetBool("talk", active);
		// Layer 1 is fully weighted only while talking.
		animator.SetLayerWeight(1, active ? 1 : 0);
	}
}
