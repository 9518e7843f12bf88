/*
 * Forwards an on/off wind state to the attached Animator's "wind" bool parameter.
 */
using UnityEngine;

[RequireComponent (typeof (Animator))]
public class WindIndicatorAnimator : MonoBehaviour
{
	protected Animator animator;

	// Use this for initialization
	void Start () 
	{
		animator = GetComponent<Animator>();
	}

	/// <summary>
	/// Needs Start to have run first, since animator is only assigned there.
	/// </summary>
	public void Wind(bool active)
	{
		animator.SetBool("wind", active);
	}
}
