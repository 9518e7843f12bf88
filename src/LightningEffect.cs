/*
 * Animates a lightning bolt by jittering its bones. Start records the child transforms and their
 * local positions and gives the object a random yaw. About every 0.1 seconds, FixedUpdate calls
 * ChangeLightning. That method offsets each recorded bone from its stored position, moves the
 * light, sets its intensity and varies its green channel. FixedUpdate also nudges the yaw by up to
 * 10 degrees.
 */
using System.Collections.Generic;
using UnityEngine;

public class LightningEffect : MonoBehaviour {
	public GameObject ligthningObj;
	public Light ligthningLight;

	private float updateLigthning = 0.1f;
	private float lastUpdateLigthning = -10f;
	private float frequency = 0.25f;
	public List<Vector3> orgPos = new List<Vector3>();
	public List<Transform> bones = new List<Transform>();

	void Start () {
		Transform[] allTransform = ligthningObj.GetComponentsInChildren<Transform>();
		foreach(Transform obj in allTransform){
			// Transforms with these names are left out and never move. orgPos and bones are filled
			// in the same order, so index i pairs a bone with its start position.
			if(obj.name != "LightningBone01" && obj.name != "LightningInWater" && obj.name != "lightningInWater" && obj.name != "LightningBone11"){
				orgPos.Add(obj.localPosition);
				bones.Add(obj);
			}
		}
		transform.localEulerAngles = new Vector3(0, Random.Range(0f, 360), 0);
	}

	void FixedUpdate () {
		if(Time.time > lastUpdateLigthning + updateLigthning) 
		{
			ChangeLightning();
			transform.localEulerAngles += new Vector3(0, Random.Range(-10f, 10), 0);
		}
	}

	void ChangeLightning()
	{
		for(int i = 0; i < bones.Count; i++){
			// The offset is added to the stored position, not the current one, so bones stay
			// within ±0.25 of their start on x and y instead of drifting.
			bones[i].transform.localPosition = orgPos[i] + new Vector3(Random.Range(-frequency, frequency), Random.Range(-frequency, frequency), 0);
		}
		lastUpdateLigthning = Time.time;
		ligthningLight.transform.localPosition = new Vector3(Random.Range(-.5f, .5f), 1f, Random.Range(-.5f, .5f));
		ligthningLight.intensity = Random.Range(.5f, 1f);
		Color newColor = ligthningLight.color;
		newColor.g = Random.Range(.65f, 1f);
		ligthningLight.color = newColor;
	}
}
