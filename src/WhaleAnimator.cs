/*
 * Drives whale animation through Animator bool parameters. Tail and Head set their flag and clear
 * it 0.1 seconds later, giving the animator a short pulse, while JumpDown stays set.
 */
using UnityEngine;
using System.Collections;

[RequireComponent(typeof(Animator))]
public class WhaleAnimator : MonoBehaviour
{
	protected Animator animator;
	public bool startDelay = false;

	private void Awake()
	{
		animator = GetComponent<Animator>();
		if (startDelay == true)
		{
			animator.SetBool("startDelay", true);
		}
	}

	public void StartWhale()
	{
		// Fetches the Animator if Awake has not run yet, then clears the start delay.
		if (!animator)
		{
			animator = GetComponent<Animator>();
		}		
		animator.SetBool("startDelay", false);
	}

	public void Tail()
	{
		animator.SetBool("tail", true);
		StartCoroutine("TailFalse");
	}

	public void Head()
	{
		animator.SetBool("head", true);
		StartCoroutine("HeadFalse");
	}

	public void JumpDown()
	{
		animator.SetBool("jumpDown", true);
	}

	IEnumerator TailFalse()
	{
		yield return new WaitForSeconds(0.1f);
		animator.SetBool("tail", false);
	}
	IEnumerator HeadFalse()
	{
		yield return new WaitForSeconds(0.1f);
		animator.SetBool("head", false);
	}

}
