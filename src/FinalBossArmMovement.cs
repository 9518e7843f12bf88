/*
 * After animation each frame, copies one arm's joints onto a second set: positions, elbow and
 * wrist rotations, and a z stretch from each segment's length. It then pins the other shoulder at
 * local x -15.6 when left is set (15.6 otherwise) and aims each segment at its next joint. When
 * body is set, its second child follows the shoulder, and Start moves its third child to x = 0.
 */
using UnityEngine;

public class FinalBossArmMovement : MonoBehaviour {

	public GameObject body;
	public Transform otherShoulder;
	public Transform otherElbow;
	public Transform otherWrist;
	public Transform thisShoulder;
	public Transform thisElbow;
	public Transform thisWrist;
	public bool left = false;
	
	void Start () {
	
		if (body) {body.transform.GetChild(2).position= new Vector3(0, body.transform.GetChild(2).position.y, body.transform.GetChild(2).position.z);}
	}
	
	void LateUpdate () {
		thisShoulder.position = otherShoulder.position;
		// Scale is 1 at a length of 34.71; at 69.42 it becomes 2.
		thisShoulder.localScale = new Vector3(1, 1, Vector3.Distance(otherShoulder.position, otherElbow.position)/34.71f);
		thisElbow.position = otherElbow.position;
		thisElbow.rotation = otherElbow.rotation;
		thisElbow.localScale = new Vector3(1, 1, Vector3.Distance(otherElbow.position, otherWrist.position)/21.54f);
		thisWrist.position = otherWrist.position;
		thisWrist.rotation = otherWrist.rotation;
		if (left)
		{
			otherShoulder.transform.localPosition = new Vector3(-15.6f, 2.9f, 36.4f);
			thisShoulder.LookAt(otherElbow, Vector3.down);
			otherElbow.LookAt(otherWrist, Vector3.down);
			
			if (body)
			{
				body.transform.GetChild(1).localEulerAngles = thisShoulder.GetChild(0).localEulerAngles;
				body.transform.GetChild(1).position = thisShoulder.GetChild(0).position;
			}
		}
		else
		{
			otherShoulder.transform.localPosition = new Vector3(15.6f, 2.9f, 36.4f);
			thisShoulder.LookAt(otherElbow);
			otherElbow.LookAt(otherWrist);
			
			if (body)
			{
				body.transform.GetChild(1).rotation = thisShoulder.rotation;
				body.transform.GetChild(1).position = otherShoulder.position;
			}
		}
	}
}
