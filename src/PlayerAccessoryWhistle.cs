/*
 * Sets one spine follower to track this object's great-grandparent when it starts.
 */
using UnityEngine;

public class PlayerAccessoryWhistle : PlayerAccessoryMultipleRenders
{
	public FollowTransform spine02;
	
	void Start()
	{
		spine02.target = transform.parent.parent.parent;
	}
}
