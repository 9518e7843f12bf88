using UnityEngine;

/// <summary>
/// The beach ball slingshot: bends toward the aim and snaps back on release, with the player's
/// own slingshot animation.
/// </summary>
[RequireComponent(typeof(Animator))]
public class SlingshotAnimator : MonoBehaviour {

	protected Animator animator;

	void Awake () {
		animator = GetComponent<Animator>();
	}

	/// <summary>
	/// direction is the aim in degrees, -180 to 180, 0 straight ahead.
	/// </summary>
	public void SlingshotDirection (float direction) {
		animator.SetFloat("direction", direction);
	}

	public void Release () {
		animator.SetTrigger("release");
	}
}
