/*
 * Each frame, moves the object by (x, y, z) times speed, time scale, frame time and 150.
 */
using UnityEngine;

public class MoveTest : MonoBehaviour {

	public float x;
	public float y;
	public float z;
	public float speed;

	void Start () {
	
	}
	
	void Update () {
		transform.Translate(new Vector3(x*speed,y*speed,z*speed) * Time.timeScale * Time.deltaTime * 150);
	}
}
