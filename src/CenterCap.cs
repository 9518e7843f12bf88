/*
 * Plays a landing sound when this non-kinematic body is struck above a small relative-speed
 * threshold.
 */
using UnityEngine;

public class CenterCap : MonoBehaviour {
	
	float impactThreshold = 0.1f;
	
	public SoundScript s_CapLand;
	
	// Use this for initialization
	void Start () 
	{
		
	}
	
	void OnCollisionEnter(Collision col)
	{
		if (col.relativeVelocity.magnitude > impactThreshold && !GetComponent<Rigidbody>().isKinematic)
		{
			s_CapLand.PlaySound(0f);
		}
	}
}
