/*
 * Target that plays its Down animation when GoDown is called; while the hit flag is set, further
 * knockdowns are ignored. The Up coroutine waits 1 s, plays Up, and clears the flag 0.5 s later.
 */
using UnityEngine;
using System.Collections;

public class Target : MonoBehaviour 
{
	bool hit = false;
	Animation _animation;

	// Use this for initialization
	void Start () 
	{
		// Requires a child named TargetPractice that carries an Animation.
		_animation = transform.FindChild("TargetPractice").GetComponent<Animation>();
	}
	
	// Update is called once per frame
	void Update () 
	{
	}

	void OnCollisionEnter(Collision collision)
	{
		if(hit)
			return;

		if(collision.gameObject.CompareTag("Ball"))
		{
		}
	}

	public void GoDown()
	{
		if(hit)
			return;

		hit = true;

		_animation.Play("Down");
	}

	IEnumerator Up()
	{
		yield return new WaitForSeconds(1f);

		_animation.Play("Up");
		yield return new WaitForSeconds(0.5f);

		hit = false;
	}
}
