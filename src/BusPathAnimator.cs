using UnityEngine;

/// <summary>
/// Drives the boss bus around the roundabout along one of the paths in its Animator; the speed
/// is the bus's driving speed, 0 stops it where it is.
/// </summary>
[RequireComponent(typeof(Animator))]
public class BusPathAnimator : MonoBehaviour {

	protected Animator animator;

	void Awake () {
		animator = GetComponent<Animator>();
	}

	public void SelectPath (int path) {
		animator.SetInteger("path", path);
	}

	public void SetAnimatorSpeed (float speed) {
		animator.speed = speed;
	}

	public float GetAnimatorSpeed () {
		return animator.speed;
	}
}
