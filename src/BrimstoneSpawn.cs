/*
 * On start, sends this object along a linear iTween path at a speed of 32 to 48 to a random point
 * 6 to 10 units away at y = 1.
 */
using UnityEngine;
using System.Collections.Generic;

public class BrimstoneSpawn : MonoBehaviour {

	void Start () {
		List<Vector3> movementPoints = new List<Vector3> ();
		Vector3 start = Quaternion.Euler (0, Random.Range (0f, 360f), 0) * Vector3.forward;
		GameObject parentGameObject = gameObject;
		Vector3 destination = parentGameObject.transform.position + Quaternion.Euler (0, Random.Range (-60f, 60f), 0) * start * Random.Range (6f, 10f);
		destination.y = 1;
		Vector3 aboveDestination;
		// The arc's peak sits 80% of the way there, at a height of 4 to 7.
		aboveDestination = Vector3.Lerp (parentGameObject.transform.position, destination, 0.8f);
		aboveDestination.y = Random.Range (4f, 7f);
		movementPoints.Add (aboveDestination);
		movementPoints.Add (destination);
		iTween.MoveTo (parentGameObject, iTween.Hash ("path", movementPoints.ToArray(), "speed", 40f + Random.Range (-8f, 8f), "easetype", iTween.EaseType.linear));

	}
	

}
