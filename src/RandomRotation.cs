/*
 * Rotates the object by the fixed x, y, z degrees on each physics step, so the turn rate depends
 * on the fixed timestep.
 */
using UnityEngine;

public class RandomRotation : MonoBehaviour {

	public float x;
	public float y;
	public float z;
	
	void Start () {
		
	}
	
	void FixedUpdate () {
		transform.Rotate(new Vector3(x, y, z));
	}
}
