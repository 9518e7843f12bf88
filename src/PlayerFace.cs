/*
 * Links face followers to named bones: each follower without a target and with a targetName gets
 * the matching transform from the supplied PlayerVisuals.
 */
using UnityEngine;
using System.Collections.Generic;

public class PlayerFace : MonoBehaviour
{
	public List<FollowTransform> followTransforms = new List<FollowTransform>();
	
	public void InstantiatePlayerFace(PlayerVisuals v)
	{
		for (int i = 0; i < followTransforms.Count; i++)
		{
			if (followTransforms[i].target == null && followTransforms[i].targetName != string.Empty)
			{
				followTransforms[i].target = v.transformDictionary[followTransforms[i].targetName];
			}
		}
	}
}
