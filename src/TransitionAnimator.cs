/*
 * On start, copies the inspector's challenge and character numbers into the Animator's integer
 * parameters. For challenge 8 with character 1, it repositions and rotates PlayerVisuals accessory
 * slot 1. For challenge 9 with character 1, it sets blend shape 0 on the first child of accessory
 * slot 2 to 100.
 */
using UnityEngine;

[RequireComponent(typeof(Animator))]
public class TransitionAnimator : MonoBehaviour {
	protected Animator animator;
	public int challenge;
	public int character;

	void Start () {
		animator = GetComponent<Animator>();
		animator.SetInteger("challenge", challenge);
		animator.SetInteger("character", character);

		if (animator.GetInteger("challenge") == 8 && animator.GetInteger("character") == 1) {
			GetComponent<PlayerVisuals>().currentAccessory[1].transform.localPosition = new Vector3(-0.007f, 0.018f, -0.006f);
			GetComponent<PlayerVisuals>().currentAccessory[1].transform.localEulerAngles = new Vector3(23.34409f, 196.3776f, 328.8428f);
		}

		if (animator.GetInteger("challenge") == 9 && animator.GetInteger("character") == 1) {
			GetComponent<PlayerVisuals>().currentAccessory[2].transform.GetChild(0).GetComponent<SkinnedMeshRenderer>().SetBlendShapeWeight(0, 100);
		}
	}
}
