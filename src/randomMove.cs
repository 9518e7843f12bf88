/*
 * Moves an object along a sine-cosine loop of radius range around a base point, per frame or per
 * physics step depending on deltaTime. It can optionally lift the base at growing speed, and
 * destroys itself past 100 on z or, when rising, on y.
 */
using UnityEngine;

public class randomMove : MonoBehaviour {
	Vector3 position;
	float move;
	public bool moveUp;
	public float range = 1f;
	float time;
	public float moveSpeed = .4f;
	public bool deltaTime;
	// Use this for initialization
	void Start () {
		position = transform.localPosition;
	}
	
	// Update is called once per frame
	void Update () {
		if(deltaTime){
			return;
		}
		time += .02f;
		transform.localPosition = position + new Vector3(Mathf.Sin(time)*range, Mathf.Cos(time)*range, Mathf.Sin(time)*range);
		if(moveUp){
			// move accumulates, so with the default speed the base rises .4, then .8, then 1.2 per
			// step.
			move += moveSpeed;
			position = new Vector3(position.x, position.y + move, position.z);
		}
		if(position.z > 100 || (moveUp && position.y > 100)){
			Destroy(gameObject);
		}
	}

	void FixedUpdate () {
		if(!deltaTime){
			return;
		}
		time += .02f;
		transform.localPosition = position + new Vector3(Mathf.Sin(time)*range, Mathf.Cos(time)*range, Mathf.Sin(time)*range);
		if(moveUp){
			move += moveSpeed;
			position = new Vector3(position.x, position.y + move, position.z);
		}
		if(position.z > 100 || (moveUp && position.y > 100)){
			Destroy(gameObject);
		}
	}
}
