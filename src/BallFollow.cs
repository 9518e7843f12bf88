using UnityEngine;

/// <summary>
/// Keeps a held object (ball graphics, stun stars) on its hand or head bone after the animation
/// has moved it. offset is in world space, rotationoffset on top of the bone's rotation.
/// </summary>
public class BallFollow : MonoBehaviour {

	public Transform hand;
	public Vector3 offset;
	public Vector3 rotationoffset;

	void LateUpdate () {
		if (!hand)
			return;

		transform.position = hand.position + offset;
		transform.rotation = hand.rotation * Quaternion.Euler(rotationoffset);
	}
}
