using UnityEngine;

/// <summary>
/// The beach crab's animations: grabbing a player, falling off and digging back in.
/// </summary>
[RequireComponent(typeof(Animator))]
public class CrabAnimator : MonoBehaviour {

	protected Animator animator;

	void Awake () {
		animator = GetComponent<Animator>();
	}

	public void CrabGrab () {
		animator.SetTrigger("grab");
	}

	public void CrabFall () {
		animator.SetTrigger("fall");
	}

	public void CrabDespawn () {
		animator.SetTrigger("despawn");
	}
}
