/*
 * Starts one iTween rotation shake with the given amount and duration when the object starts.
 */
using UnityEngine;

public class ShakeRotation : MonoBehaviour {

	public Vector3 shake;
	public float time;
	
	void Start () {
		iTween.ShakeRotation(gameObject, shake, time);
	}
}
