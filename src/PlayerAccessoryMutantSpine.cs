/*
 * Points two spine followers at this object's grandparent and great-grandparent once it starts.
 */
using UnityEngine;

public class PlayerAccessoryMutantSpine : PlayerAccessory
{
	public FollowTransform spine03;
	public FollowTransform spine02;
	
	void Start()
	{
		spine03.target = transform.parent.parent;
		spine02.target = transform.parent.parent.parent;
	}
}
