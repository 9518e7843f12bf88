/*
 * Sets up cutscene 18 with only bjorn and jerome. Start pans the crossfade camera onto cameraPos,
 * selects cutscene 18 clips, gives both jolly faces, hides the gym crowd and focuses depth of
 * field on focalPoint. C18Start waits 1.3 s, cuts to camera "pos" 2, shows gymBackside and narrows
 * the field of view to 26. OnDisable stops the coroutine and the pan but does not touch the crowd.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Timers;
using Rewired;

public class C18 : MonoBehaviour {

	public GameObject crossfadeCam, cameraPos, characterPos, gymBackside, focalPoint;
	float previousTime;
	GameObject bjorn, jerome;
	Level_GymPublic gymPublic;

	void Awake() {
		// Replaces any inspector value with the global crossfade camera before Start uses it.
		crossfadeCam	= CameraScript.cameraScript.crossfadeCamera.gameObject;
	}

	void Start(){
		previousTime = Time.time;
		
		gymPublic 					= GameManager.gameManager.currentLevel.GetComponent<Level_GymPublic>();

		StoryFunctions.CamPan(crossfadeCam, cameraPos, 999999f, 0.1f, 0.1f);
		crossfadeCam.GetComponent<Camera>().fieldOfView = 40;
		crossfadeCam.GetComponent<Camera>().farClipPlane = 380;
		bjorn = GameManager.gameManager.dialogManager.GetCharacterByIndex(0);
		jerome = GameManager.gameManager.dialogManager.GetCharacterByIndex(1);
		bjorn.GetComponent<Animator>().SetInteger("cutscene", 18);
		jerome.GetComponent<Animator>().SetInteger("cutscene", 18);
		
		bjorn.GetComponent<Animator>().SetInteger("character", 1);
		jerome.GetComponent<Animator>().SetInteger("character", 2);
		bjorn.GetComponent<Animator>().SetTrigger("nextClip");
		jerome.GetComponent<Animator>().SetTrigger("nextClip");
		bjorn.GetComponent<StoryAnimator>().SetFacialExpression(BaseAnimator.FacialExpressions.Jolly);
		jerome.GetComponent<StoryAnimator>().SetFacialExpression(BaseAnimator.FacialExpressions.Jolly);
		gymPublic.gymCrowd.SetActive(false);
		
		StoryFunctions.SetDepthOfFieldActive(true);
		StoryFunctions.SetDepthOfFieldBlur(2);
		StoryFunctions.SetDepthOfFieldTarget(focalPoint.transform);
	}

	void OnDisable() {
		StopAllCoroutines();
		StoryFunctions.StopCamPan();
	}

	public void C18Start() {
		previousTime = Time.time;
		StartCoroutine("C18StartDelay");

	}

	IEnumerator C18StartDelay() {
		yield return new WaitForSeconds(1.3f);
		cameraPos.GetComponent<Animator>().SetInteger("pos", 2);
		// A manual 0.01 s step applies "pos" 2 at once; the end-of-frame wait lets the camera move
		// before the backside appears.
		cameraPos.GetComponent<Animator>().Update(0.01f);
		yield return new WaitForEndOfFrame();
		gymBackside.SetActive(true);
		crossfadeCam.GetComponent<Camera>().fieldOfView = 26;
	}
}
