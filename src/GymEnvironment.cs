/*
 * Each physics step, places a shadow under a swinging ring gymnast and pushes the gymnast back
 * against its last sideways movement. It also animates a pair of doors with LeanTween coroutines.
 * A normal open closes itself after a pause and blocks new opens until it finishes. ForceOpen and
 * ForceClose bracket a longer opening, during which OpenDoor may start again. ResetRingGymnast
 * swaps in a fresh ring rig, and ResetNPC hides an NPC for a random time before returning it to a
 * start point.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class GymEnvironment : MonoBehaviour {
	public GameObject ringGymnast;
	public GameObject ringGynmastPrefab;
	public GameObject overallRing;
	public GameObject shadow;
	/// <summary>
	/// Gymnast's local x at the previous physics step, used to tell which way it moved.
	/// </summary>
	float oldtransform;
	public GameObject doorL;
	public GameObject doorR;
	float startDoorL;
	float startDoorR;
	bool doorOpening;

	bool forcedOpen;
	//--Sounds
	public SoundScript s_doorOpen;
	public SoundScript s_doorClose;
	public Transform npcStartPos;
	// Use this for initialization
	void Start () {
		startDoorL = doorL.transform.eulerAngles.y;
		startDoorR = doorR.transform.eulerAngles.y;
		oldtransform = ringGymnast.transform.localPosition.x;
	}

	/// <summary>
	/// The new prefab instance is placed at the origin under the shadow's parent. The gymnast is
	/// taken as the second child of the second child, so the prefab needs that hierarchy.
	/// </summary>
	public void ResetRingGymnast () {
		Destroy(overallRing);
		overallRing = Instantiate(ringGynmastPrefab, Vector3.zero, Quaternion.identity) as GameObject;
		overallRing.transform.parent = shadow.transform.parent;
		ringGymnast = overallRing.transform.GetChild(1).GetChild(1).gameObject;
	}

	void FixedUpdate(){
		shadow.transform.position = new Vector3(ringGymnast.transform.position.x, 0.1f, ringGymnast.transform.position.z);
		shadow.transform.eulerAngles = new Vector3(270, 180, 0);
		// Scale grows with the gymnast's height: at y 5 the shadow is twice its base size.
		shadow.transform.localScale = new Vector3(1.644172f, 1.644172f, 1.644172f) * (1f + (ringGymnast.transform.position.y/5f));
		Color tempcolor = shadow.GetComponent<Renderer>().material.GetColor("_Color");
		// Alpha drops by 1/15 per unit of this object's own height, from .5 at y 0 to zero at y
		// 7.5.
		tempcolor.a = .5f - (transform.position.y/15f); 
		if(transform.position.y < -1){
			tempcolor.a = 0;
		}
		shadow.GetComponent<Renderer>().material.SetColor("_Color", tempcolor);
		
		// Any time scale other than 1 stops the gymnast instead of pushing it.
		if(Time.timeScale == 1){
			// The force opposes the last x movement, so moving right gives a push left and the
			// gymnast keeps swinging about its position.
			if(ringGymnast.transform.localPosition.x > oldtransform){
				ringGymnast.GetComponent<Rigidbody>().AddForce(-150,0,0);
				oldtransform = ringGymnast.transform.localPosition.x;
			} else {
				ringGymnast.GetComponent<Rigidbody>().AddForce(150,0,0);
				oldtransform = ringGymnast.transform.localPosition.x;
			}
		} else {
			ringGymnast.GetComponent<Rigidbody>().velocity = Vector3.zero;
		}
	}

	public void OpenDoor(){
		// forcedOpen lets Open start again even while a normal open is still running.
		if(!doorOpening || forcedOpen){
			StartCoroutine(Open());
		}
	}

	//if the timer gets too low you'll just have to force the door open to get the avatar out
	public System.Collections.IEnumerator ForceOpen(float durationL = 1.3f, float durationR = 1.5f){
		// This is a coroutine and must be run with StartCoroutine. Cancelling first stops an Open
		// or ForceClose tween from fighting the new rotation.
		LeanTween.cancel(doorL);
		LeanTween.cancel(doorR);
		//End cancelling of other door movements
		s_doorOpen.PlaySound();
		forcedOpen = true;
		iTween.RotateTo(doorL, iTween.Hash("y", 4, "time", durationL, "easetype", iTween.EaseType.spring));
		iTween.RotateTo(doorR, iTween.Hash("y", 170, "time", durationR, "easetype", iTween.EaseType.spring));
		
		LeanTween.rotateY(doorL, 4, durationL).setEase(LeanTweenType.easeSpring);
		LeanTween.rotateY(doorR, 170, durationR).setEase(LeanTweenType.easeSpring);
		yield return new WaitForSeconds(1f);
	}
	
	public System.Collections.IEnumerator ForceClose(){
		LeanTween.cancel(doorL);
		LeanTween.cancel(doorR);
		s_doorClose.PlaySound(.2f);
		LeanTween.rotateY(doorL, startDoorL, 1f).setEase(LeanTweenType.easeSpring);
		LeanTween.rotateY(doorR, startDoorR, .8f).setEase(LeanTweenType.easeSpring);
		yield return new WaitForSeconds(4f);
		// Cleared only after the close tween has had four seconds.
		forcedOpen = false;
	}

	IEnumerator Open(){
		doorOpening = true;
		s_doorOpen.PlaySound();
		LeanTween.rotateY(doorL, 332, 1.3f).setEase(LeanTweenType.easeSpring);
		LeanTween.rotateY(doorR, 200, 1.5f).setEase(LeanTweenType.easeSpring);
		// The doors stay open three seconds and then close, so doorOpening stays set for about
		// seven seconds in all.
		yield return new WaitForSeconds(3f);
		s_doorClose.PlaySound(.2f);
		LeanTween.rotateY(doorL, startDoorL, 1f).setEase(LeanTweenType.easeSpring);
		LeanTween.rotateY(doorR, startDoorR, .8f).setEase(LeanTweenType.easeSpring);
		yield return new WaitForSeconds(4f);
		doorOpening = false;
	}

	public void ResetNPC(GameObject NPC){
		StartCoroutine(ResetNPCToStatPos(NPC));
	}

	IEnumerator ResetNPCToStatPos(GameObject NPC){
		NPC.SetActive(false);
		// The coroutine runs on this component, so deactivating the NPC does not stop it. The NPC
		// stays hidden for three to ten seconds.
		yield return new WaitForSeconds(Random.Range(3f, 10f));
		NPC.transform.position = npcStartPos.position;
		NPC.SetActive(true);
		// The NPC must carry a GymNPCAnimator, which is asked for a new path once the NPC is back.
		NPC.GetComponent<GymNPCAnimator>().FindNewPath();
	}

	
}
