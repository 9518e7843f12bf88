/*
 * Drives an overworld character's Animator from inspector values. Each enable pushes challenge and
 * character into the Animator, scales its speed randomly, steps it once and can turn on the
 * upper-body layer. When useMisc is set, MiscOW waits one frame, then for six specific challenge
 * and character pairs hides an accessory or forces a facial expression.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Timers;
using System;
using Rewired;

[RequireComponent (typeof (Animator))]
public class OverworldAnimator : MonoBehaviour {
	protected Animator animator;
	public int challenge;
	public int character;
	public bool upperBody;
	public bool useMisc	= true;
	// Use this for initialization
	void Start () {

	}

	void OnEnable () {
		animator = GetComponent<Animator>();
		animator.SetInteger("challenge", challenge);
		animator.SetInteger("character", character);
		// The speed multiplies on every enable, so it drifts: after two enables it lies between
		// 0.81 and 1.21 times the original.
		animator.speed	*= UnityEngine.Random.Range(0.9f, 1.1f);
		// A 0.01 s step applies the new parameters at once instead of on the next animation
		// update.
		animator.Update(0.01f);
		if (upperBody == true) {
			animator.SetLayerWeight(1, 1);
		}
		if (useMisc == true) {
			StartCoroutine(MiscOW());
		}
	}
	
	IEnumerator MiscOW() {
		// Yielding 0 delays the PlayerVisuals changes by one frame.
		yield return 0;
		// The checks read challenge and character back from the Animator, not from the fields.
		// Each pair is distinct, so at most one override applies.
		if (animator.GetInteger("challenge") == 2 && animator.GetInteger("character") == 3) {
			gameObject.GetComponent<PlayerVisuals>().currentAccessory[1].gameObject.SetActive(false);
		}
		if (animator.GetInteger("challenge") == 2 && animator.GetInteger("character") == 1) {
			gameObject.GetComponent<PlayerVisuals>().ForceExpression(BaseAnimator.FacialExpressions.Shouting2, true);
		}
		if (animator.GetInteger("challenge") == 4 && animator.GetInteger("character") == 5) {
			gameObject.GetComponent<PlayerVisuals>().ForceExpression(BaseAnimator.FacialExpressions.Crying, true);
		}
		if (animator.GetInteger("challenge") == 4 && animator.GetInteger("character") == 4) {
			gameObject.GetComponent<PlayerVisuals>().ForceExpression(BaseAnimator.FacialExpressions.Angry, true);
		}
		if (animator.GetInteger("challenge") == 7 && animator.GetInteger("character") == 4) {
			gameObject.GetComponent<PlayerVisuals>().currentAccessory[0].gameObject.SetActive(false);
		}
		if (animator.GetInteger("challenge") == 8 && animator.GetInteger("character") == 3) {
			gameObject.GetComponent<PlayerVisuals>().currentAccessory[0].gameObject.SetActive(false);
		}
	}
}
