/*
 * Fires the Animator's TS trigger once on start, and Update does nothing.
 */
using UnityEngine;

[RequireComponent(typeof(Animator))]
public class TransitionAnimatorFinalBoss : MonoBehaviour {
	protected Animator animator;

	void Start () {
		animator = GetComponent<Animator>();
		animator.SetTrigger("TS");
	}
	
	void Update () {
	
	}
}
