using UnityEngine;
using System.Collections;

/// <summary>
/// Hand IK for the cart vendor; both hands aim at their targets unless an action turns IK off.
/// </summary>
[RequireComponent(typeof(Animator))]
public class PoelsemandAnimator : MonoBehaviour
{
	protected Animator animator;
	public Transform rightHandTarget;		// Reference to the target the right hand of the actor needs to go
	public Transform leftHandTarget;		// Reference to the target the left hand of the actor needs to go
	public bool leftIkActive = false;		//  Needs to be enabled/disabled for certain animations
	public bool rightIkActive = false;		//  same as above

	void Awake ()
	{
		animator = GetComponent<Animator> ();
		rightIkActive = true;
		leftIkActive = true;
	}

	public void Walking (bool active)
	{
		animator.SetBool ("walking", active);
	}

	public void GrabSausage (bool active)
	{
		// Both hands lose IK right away; after one second only the left hand goes back, and the
		// right stays off until Awake runs again.
		animator.SetBool ("holdSausage", active);
		rightIkActive = false;
		leftIkActive = false;
		// Started by name so StopCoroutine("IKTargetDelay") could cancel it; calls in a row each
		// start their own delay.
		StartCoroutine ("IKTargetDelay");

		if (active) {
			animator.SetTrigger ("grabSausageLowerBody");
		}
	}

	IEnumerator IKTargetDelay ()
	{
		yield return new WaitForSeconds (1);
		leftIkActive = true;
	}

	public void Run (bool active)
	{
		animator.SetBool ("run", active);
		// Root motion is on only while running so the run clip moves the vendor away from the
		// cart.
		animator.applyRootMotion = active;
		// Starting a run turns the vendor 90 degrees about y; stopping turns him back by the same amount.
		transform.Rotate (new Vector3 (0, active ? 90 : -90, 0));
		leftIkActive = false;
		rightIkActive = false;
	}

	public void Jump ()
	{
		animator.SetTrigger ("jump");
	}

	//a callback for calculating IK
	void OnAnimatorIK ()
	{
		// With weight 1 and no target assigned, the hand goes to the last IK position set.
		if (animator) {

			//if the IK is active, set the position and rotation directly to the goal. 
			if (leftIkActive) {

				// Set the left hand target position and rotation, if one has been assigned
				animator.SetIKPositionWeight (AvatarIKGoal.LeftHand, 1);
				animator.SetIKRotationWeight (AvatarIKGoal.LeftHand, 1);  
				if (leftHandTarget != null) {
					animator.SetIKPosition (AvatarIKGoal.LeftHand, leftHandTarget.position);
					animator.SetIKRotation (AvatarIKGoal.LeftHand, leftHandTarget.rotation);
				}
			} else {        

				// Or if is not active, set the position and rotation of the hand back to the original position
				animator.SetIKPositionWeight (AvatarIKGoal.LeftHand, 0);
				animator.SetIKRotationWeight (AvatarIKGoal.LeftHand, 0);  
			}

			if (rightIkActive) {

				// Set the right hand target position and rotation, if one has been assigned
				animator.SetIKPositionWeight (AvatarIKGoal.RightHand, 1);
				animator.SetIKRotationWeight (AvatarIKGoal.RightHand, 1);  
				if (rightHandTarget != null) {
					animator.SetIKPosition (AvatarIKGoal.RightHand, rightHandTarget.position);
					animator.SetIKRotation (AvatarIKGoal.RightHand, rightHandTarget.rotation);
				}
			} else {        

				// Or if is not active, set the position and rotation of the hand back to the original position
				animator.SetIKPositionWeight (AvatarIKGoal.RightHand, 0);
				animator.SetIKRotationWeight (AvatarIKGoal.RightHand, 0);  

			}
		}

	}
}
