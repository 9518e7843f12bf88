using UnityEngine;

/// <summary>
/// Copies the position and rotation of target every frame, after animation. PlayerFace fills
/// target from targetName when a head is built; null target leaves the object where it is.
/// </summary>
public class FollowTransform : MonoBehaviour {

	public Transform target;
	public string targetName = string.Empty;

	void LateUpdate () {
		if (!target)
			return;

		transform.position = target.position;
		transform.rotation = target.rotation;
	}
}
