/*
 * Drives a swan Animator through bool parameters and fades the weight of animator layer 1 in or
 * out for hissing. Start applies the swim and transition screen options. Hiss and bus share the
 * two fade coroutines, started by name so that either one can be stopped before the other starts.
 */
using UnityEngine;
using System.Collections;

[RequireComponent(typeof(Animator))]
public class SwanAnimator : MonoBehaviour {

	protected Animator animator;
	
	public bool swimming;
	public bool transitionScreen;

	// Use this for initialization
	void Start () {
		animator = GetComponent<Animator>();
		if (swimming) {
			animator.SetBool("swim", true);
		}
		if (transitionScreen) {
			StartHiss();
		}
	}
	
	public void Swim () {
		if (!animator) {
			animator = GetComponent<Animator>();
		}
		if (swimming) {
			animator.SetBool("swim", true);
		}
	}
	
	public void JumpUp () {
		if (!animator) {
			animator = GetComponent<Animator>();
		}
		animator.SetBool("jump", true);
	}
	public void JumpDown () {
		if (!animator) {
			animator = GetComponent<Animator>();
		}
		animator.SetBool("jump", false);
	}
	
	public void StartHiss () {
		// Both fades are stopped first so only one coroutine writes the layer 1 weight at a time.
		StopCoroutine("AttackLayerFadeOut");
		StopCoroutine("AttackLayerFadeIn");
		StartCoroutine("AttackLayerFadeIn");
	}
	
	public void StopHiss () {
		StopCoroutine("AttackLayerFadeIn");
		StopCoroutine("AttackLayerFadeOut");
		// Coroutines can't be started on an inactive GameObject, so the fade is skipped when the
		// swan is inactive.
		if (gameObject.activeInHierarchy) {
			StartCoroutine("AttackLayerFadeOut");
		}
	}
	
	public void Strike () {
		animator.SetBool("strike", true);
		// Sets strike only for 0.1 s, so the Animator sees it as a short pulse.
		StartCoroutine("StopStrike");
	}
	
	public void bus() {
		animator.SetBool("bus", true);
		StopCoroutine("AttackLayerFadeIn");
		StopCoroutine("AttackLayerFadeOut");
		if (gameObject.activeInHierarchy) {
			StartCoroutine("AttackLayerFadeOut");
		}
	}
	
	IEnumerator StopStrike () {
		yield return new WaitForSeconds(0.1f);
		animator.SetBool("strike", false);
	}
	
	IEnumerator AttackLayerFadeIn () {
		float startValue = animator.GetLayerWeight(1);
		// The timer starts at the current weight, and the doubling reaches full weight at 0.2 s;
		// e.g. weight 0.1 gives alpha 0.5 on the first frame.
		float fadeTimer = startValue;
		while (fadeTimer < 0.4f) {
			float alpha = Mathf.Clamp01(2.0f*(fadeTimer/0.4f));
			animator.SetLayerWeight(1, alpha);			
			yield return 0;
	        fadeTimer += Time.deltaTime;
		}
		animator.SetLayerWeight(1, 1);			
	}
	
	IEnumerator AttackLayerFadeOut () {
		float startValue = animator.GetLayerWeight(1);
		if (startValue > 0.01) {
			// Starting from weight 1, alpha stays at 1 until the timer reaches 1 and falls to 0 at
			// 2; weights at or below 0.01 are set straight to 0.
			float fadeTimer = startValue;
			while (fadeTimer < 2.0) {
				float alpha = Mathf.Clamp01(2.0f*(1-fadeTimer/2.0f));
				animator.SetLayerWeight(1, alpha);			
				yield return 0;
		        fadeTimer += Time.deltaTime;
			}
		}
		animator.SetLayerWeight(1, 0);			
	}

}
