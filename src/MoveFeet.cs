/*
 * Every 0.1 s, sets the first child's Animator "moveSpeed" to 16.8 times the distance this
 * transform moved since the last check. For example, 0.25 units gives 4.2.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Timers;

public class MoveFeet : MonoBehaviour {
	float distanceTravelled;
	Vector3 lastPosition;
	bool startDistanceSet;
	// Use this for initialization
	void Start () {
		lastPosition	= transform.position;
		StartCoroutine("CheckDistance");
	}
	
	IEnumerator CheckDistance() {
		// With no child, or an inactive first child, lastPosition is left as is, so the next
		// measured step spans the whole gap.
		if (transform.childCount > 0) {
			if (transform.GetChild(0).gameObject.activeSelf == true) {
				if (startDistanceSet == true) {
					startDistanceSet = false;
				}
				else {
					distanceTravelled = Vector3.Distance(transform.position, lastPosition);
				}
				lastPosition	= transform.position;
				// Steps over 3 units, about 50.4 speed, leave moveSpeed unchanged, which skips
				// teleport-like jumps.
				if (distanceTravelled <= 3) {
					transform.GetChild(0).GetComponent<Animator>().SetFloat("moveSpeed", distanceTravelled * 16.8f);
				}
			}
		}
		yield return new WaitForSeconds(0.1f);
		// The coroutine restarts itself by name after each wait instead of looping inside one
		// call.
		StartCoroutine("CheckDistance");
	}
	
	public void SetStartDistanceTravelled(float startDistance) {
		// Dividing by 16.8 makes the next check output exactly startDistance: 6.5 becomes about
		// 0.387, which multiplies back to 6.5. That one check skips measuring.
		distanceTravelled = startDistance / 16.8f;
		startDistanceSet = true;
	}
}
