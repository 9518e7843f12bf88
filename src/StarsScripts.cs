/*
 * Spins a ring of star children through BallFollow's rotation offset and turns each star to face
 * the camera every physics step. Stars are hidden in step with elapsed time until ShowAllStars
 * brings them back.
 */
using UnityEngine;
using System.Collections.Generic;

public class StarsScripts : MonoBehaviour {
	BallFollow ballFollow;
	List<Transform> transformList = new List<Transform>();
	int showingStars = 7;
	// Use this for initialization
	void Start () {
		ballFollow = GetComponent<BallFollow>();
		Transform[] ts = GetComponentsInChildren<Transform>();
		foreach(Transform t in ts){
			if(t != transform){
				transformList.Add(t);
			}
		}
	}
	
	// Update is called once per frame
	void FixedUpdate () {
		ballFollow.rotationoffset += new Vector3(0,0.5f,0);
		foreach(Transform t in transformList){
			t.LookAt(CameraScript.cameraScript.transform.position);
		}
	}

	public void ShowStars(float totalTime, float currentTime){
		// Hides the share of stars matching elapsed time: 5 of 10 seconds with 7 stars hides the
		// first 3.
		int tempShow = (int) (currentTime/totalTime * transformList.Count);
		if(tempShow != showingStars){
			showingStars = tempShow;
			for(int a = 0; a < showingStars; a ++){
				if(a < transformList.Count){
					transformList[a].GetComponent<Renderer>().enabled = false;
				}
			}
		}
	}

	public void ShowAllStars(){
		showingStars = 7;
		foreach(Transform t in transformList){
			t.GetComponent<Renderer>().enabled = true;
		}
	}
}
