using UnityEngine;
using System.Collections;

/// <summary>
/// The boner of the first cutscene. It stands until hit, then, like a boner hit in a match, holds
/// still for 0.4 s and spins off along the hit direction 1.4 times faster.
/// </summary>
public class CutsceneBoner : MonoBehaviour {

	public float speed = 10f;

	private Vector3 hitDirection;
	private bool hit;

	public void StartHit (Vector3 direction) {
		hitDirection = direction;
		hitDirection.y = 0f;
		hitDirection.Normalize();
		StopCoroutine("HandleHit");
		StartCoroutine("HandleHit");
	}

	IEnumerator HandleHit () {
		hit = false;
		yield return new WaitForSeconds(0.4f);
		hit = true;
	}

	void FixedUpdate () {
		if (hit) {
			// 10 degrees of spin per step; speed/70 is the distance per step, as in the match.
			transform.eulerAngles += new Vector3(0, 10, 0);
			transform.position += hitDirection * speed * 1.4f / 70f * Time.timeScale;
		}
	}

	void OnDisable () {
		hit = false;
	}
}
