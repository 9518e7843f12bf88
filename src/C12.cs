/*
 * Plays a longer scripted cutscene. Start fetches nine objects by dialog index and sets "cutscene"
 * and "character" integers on six characters and two skeletons. It hides the level background and
 * cages, gives one character an accessory object, moves Miguel onto his parent's layer with a
 * forced swimsuit, freezes the cages' animation and opens on the pillarCam shot. C12Start and the
 * numbered C12 step methods are called from outside; they drive the cameraPos Animator through
 * "pos" values 1 to 14 (4 is skipped), advance characterPos with "nextPos" and fire clip triggers.
 * They also move pillars and skeletons with iTween and hang a thought bubble in front of the
 * camera. OnDisable stops this class's coroutines, the pan and the opening sound, and restores the
 * camera settings, level objects, Miguel's layer and swimsuit flag, the cloud camera and the
 * bubble's parent.
 */
using System.Collections.Generic;
using System.Collections;
using RootMotion.FinalIK;
using UnityEngine.UI;
using Rewired.Integration.UnityUI;
using UnityEngine;
using UnityEngine.SceneManagement;

public class C12 : MonoBehaviour {

	public GameObject crossfadeCam;
	/// <summary>
	/// pillarCam frames the opening shot and cameraPos is the animated anchor used from
	/// C12NextPos00 on; miguelCloudCam is active only from C12NextPos06 until C12NextPos08 or
	/// OnDisable.
	/// </summary>
	public GameObject cameraPos,characterPos,pillarCam,miguelCloudCam;
	public GameObject skeleton1, skeleton2, cages, landSmoke;
	/// <summary>
	/// Parented to the camera in C12NextPos06 and back to this object in OnDisable.
	/// </summary>
	public Transform thoughtBubble;

	GameObject trident;

	float previousTime;
	/// <summary>
	/// The two pillar objects are fetched like characters but get no Animator parameters;
	/// StartDelay moves their parents and C12NextPos00Delay hides them.
	/// </summary>
	GameObject bjorn,jerome, devil,miguel,heidi, poul, prisoner, bjornPillar, jeromePillar;
	Level_HellPublic hellPublic;

	public SoundScript s_MiscStart, s_Skeletons, s_Landing, s_DreamHarp, s_SwingTrident;

	void Awake () {
		crossfadeCam = CameraScript.cameraScript.crossfadeCamera.gameObject;
		// OnDisable sets Skybox, a fixed value, not the flags the camera had before Awake.
		crossfadeCam.GetComponent<Camera>().clearFlags = CameraClearFlags.Depth;
	}
	
	void Start () {
		hellPublic = GameManager.gameManager.currentLevel.GetComponent<Level_HellPublic>();

		previousTime = Time.time;

		//						CAMERA
		StoryFunctions.StopCamPan();
		// The StopCamPan above clears any pan still running before the camera is snapped to
		// pillarCam and a new pan begins.
		crossfadeCam.transform.position = pillarCam.transform.position;
		crossfadeCam.transform.rotation = pillarCam.transform.rotation;
		StoryFunctions.CamPan(crossfadeCam, pillarCam, 5f, 0.15f, 0.3f);
		crossfadeCam.GetComponent<Camera>().fieldOfView = 32f;
		crossfadeCam.GetComponent<Camera>().farClipPlane = 380f;

		//				CHARACTERS
		bjorn = GameManager.gameManager.dialogManager.GetCharacterByIndex(0);
		jerome = GameManager.gameManager.dialogManager.GetCharacterByIndex(1);
		devil = GameManager.gameManager.dialogManager.GetCharacterByIndex(2);
		miguel = GameManager.gameManager.dialogManager.GetCharacterByIndex(3);
		heidi = GameManager.gameManager.dialogManager.GetCharacterByIndex(4);
		poul = GameManager.gameManager.dialogManager.GetCharacterByIndex(5);
		prisoner = GameManager.gameManager.dialogManager.GetCharacterByIndex(6);
		bjornPillar = GameManager.gameManager.dialogManager.GetCharacterByIndex(7);
		jeromePillar = GameManager.gameManager.dialogManager.GetCharacterByIndex(8);

		//			CUTSCENENUMBER OUR CHARACTER ANIMATIONS
		bjorn.GetComponent<Animator>().SetInteger("cutscene", 12);
		jerome.GetComponent<Animator>().SetInteger("cutscene", 12);
		devil.GetComponent<Animator>().SetInteger("cutscene", 12);
		miguel.GetComponent<Animator>().SetInteger("cutscene", 12);
		heidi.GetComponent<Animator>().SetInteger("cutscene", 12);
		poul.GetComponent<Animator>().SetInteger("cutscene", 12);
		skeleton1.GetComponent<Animator>().SetInteger("cutscene", 12);
		skeleton2.GetComponent<Animator>().SetInteger("cutscene", 12);

		//			CHARACTERS INTEGER OUR CHARACTER ANIMATIONS
		bjorn.GetComponent<Animator>().SetInteger("character", 1);
		jerome.GetComponent<Animator>().SetInteger("character", 2);
		devil.GetComponent<Animator>().SetInteger("character", 3);
		miguel.GetComponent<Animator>().SetInteger("character", 4);
		heidi.GetComponent<Animator>().SetInteger("character", 5);
		poul.GetComponent<Animator>().SetInteger("character", 6);
		skeleton1.GetComponent<Animator>().SetInteger("character", 7);
		skeleton2.GetComponent<Animator>().SetInteger("character", 8);

		// Only the devil, Heidi, Poul and the skeletons get an initial "nextClip"; Bjorn and
		// Jerome get their first triggers in C12NextPos01Delay, and Miguel gets his in
		// C12NextPos06Delay.
		devil.GetComponent<Animator>().SetTrigger("nextClip");
		heidi.GetComponent<Animator>().SetTrigger("nextClip");
		poul.GetComponent<Animator>().SetTrigger("nextClip");
		skeleton1.GetComponent<Animator>().SetTrigger("nextClip");
		skeleton2.GetComponent<Animator>().SetTrigger("nextClip");
		

		hellPublic.hellBgOrg.SetActive(false);
		hellPublic.cages.SetActive(false);
		// Indexes currentAccessory[1], so the devil needs at least two accessory entries.
		DialogCharacters.dialogCharacters.GiveObject(devil, devil.GetComponent<PlayerVisuals>().currentAccessory[1].gameObject, true, false, string.Empty);
		// OnDisable resets Miguel's layer to 0 recursively, not to the layer he had before this
		// call.
		ChangeLayersOfAllChildren.ChangeLayersRecursively(miguel, miguel.transform.parent.gameObject.layer);
		miguel.GetComponent<PlayerVisuals>().forceSwimsuit = true;


		devil.GetComponent<StoryAnimator>().SetFacialExpression(BaseAnimator.FacialExpressions.Jolly);
		heidi.GetComponent<StoryAnimator>().SetFacialExpression(BaseAnimator.FacialExpressions.Worried);
		poul.GetComponent<StoryAnimator>().SetFacialExpression(BaseAnimator.FacialExpressions.Worried);

		// Speed 0 holds the cages' "Default" clip in place; C12NextPos00Delay sets it back to 1
		// after 2.5 s.
		cages.GetComponent<Animation>().GetComponent<Animation>()["Default"].speed = 0f;

		StoryFunctions.SetDepthOfFieldActive(false);

		s_MiscStart.PlaySound(0f, false);
	}

	void OnDisable() {
		// Undoes the reparenting done by C12NextPos06.
		thoughtBubble.parent = transform;
		crossfadeCam.GetComponent<Camera>().clearFlags = CameraClearFlags.Skybox;

		// Stops coroutines owned by this component only; layer fades started through a character's
		// StoryAnimator keep running.
		this.StopAllCoroutines();

		StoryFunctions.StopCamPan();
		crossfadeCam.GetComponent<Camera>().farClipPlane = 310f;
		hellPublic.hellBgOrg.SetActive(true);
		hellPublic.cages.SetActive(true);

		ChangeLayersOfAllChildren.ChangeLayersRecursively(miguel, 0);
		miguelCloudCam.SetActive(false);
		miguel.GetComponent<PlayerVisuals>().forceSwimsuit = false;

		s_MiscStart.StopSound();
	}

	public void C12Start() {
		StartCoroutine("StartDelay");
	}
	/// <summary>
	/// Timeline from the call: at 1.8 s the landing sound plays and the smoke turns on; at 3.0 s
	/// Bjorn's pillar moves; at 4.3 s the smoke turns off; at 6.0 s Jerome's pillar moves.
	/// </summary>
	IEnumerator StartDelay() {
		
		yield return new WaitForSeconds(1.8f);

		s_Landing.PlaySound(0f, false);

		landSmoke.SetActive(true);

		yield return new WaitForSeconds(1.2f);

		// Moves the pillar's parent 30 units along its local z; when a speed is given, iTween uses
		// distance over speed as the duration, 30 / 10 = 3 s.
		iTween.MoveBy(bjornPillar.transform.parent.gameObject, iTween.Hash("z", 30, "easeType", "easeInSine", "speed", 10, "islocal", true));

		yield return new WaitForSeconds(1.3f);

		landSmoke.SetActive(false);

		yield return new WaitForSeconds(1.7f);

		iTween.MoveBy(jeromePillar.transform.parent.gameObject, iTween.Hash("z", 30, "easeType", "easeInSine", "speed", 10, "islocal", true));

	}

	public void C12NextPos00() {
		StartCoroutine("C12NextPos00Delay");
	}
	/// <summary>
	/// Timeline: the camera moves to pos 1 at once, and focus goes to Heidi after the frame. At 2.5
	/// s the cages resume and the characters move; at 3.7 s the pillars are hidden; at 5.7 s the
	/// camera goes to pos 2 with field of view 25.7. At 8.7 s it goes to pos 3, with new clips and
	/// faces for Heidi and Poul; at 11.7 s Bjorn's layer 1 fades in.
	/// </summary>
	IEnumerator C12NextPos00Delay() {

		StoryFunctions.CamPan(crossfadeCam, cameraPos, 999999, 0.15f, 0.3f);
		crossfadeCam.transform.position = cameraPos.transform.position;
		crossfadeCam.transform.rotation = cameraPos.transform.rotation;
		cameraPos.GetComponent<Animator>().SetInteger("pos", 1);
		cameraPos.GetComponent<Animator>().Update(0.01f);

		yield return new WaitForEndOfFrame();

		StoryFunctions.SetDepthOfFieldActive(true);
		StoryFunctions.SetDepthOfFieldTarget(heidi.transform);
		StoryFunctions.SetDepthOfFieldBlur(3);

		yield return new WaitForSeconds(2.5f);
		//reset cage animation
		cages.GetComponent<Animation>().GetComponent<Animation>()["Default"].speed = 1;

		characterPos.GetComponent<Animator>().SetTrigger("nextPos");
		characterPos.GetComponent<Animator>().Update(0.01f);

		yield return new WaitForSeconds(1.2f);

		//set pillars off
		jeromePillar.SetActive(false);
		bjornPillar.SetActive(false);

		yield return new WaitForSeconds(2f);

		cameraPos.GetComponent<Animator>().SetInteger("pos", 2);
		cameraPos.GetComponent<Animator>().Update(0.01f);

		yield return new WaitForEndOfFrame();
		crossfadeCam.GetComponent<Camera>().fieldOfView = 25.7f;

		yield return new WaitForSeconds(3f);

		cameraPos.GetComponent<Animator>().SetInteger("pos", 3);
		cameraPos.GetComponent<Animator>().Update(0.01f);

		yield return new WaitForEndOfFrame();
		heidi.GetComponent<Animator>().SetTrigger("nextClip");
		poul.GetComponent<Animator>().SetTrigger("nextClip");


		heidi.GetComponent<StoryAnimator>().SetFacialExpression(BaseAnimator.FacialExpressions.Jolly);
		poul.GetComponent<StoryAnimator>().SetFacialExpression(BaseAnimator.FacialExpressions.Pathetic);

		yield return new WaitForSeconds(3f);
		previousTime = Time.time;
		// The coroutine is started on Bjorn's StoryAnimator, so it runs there and this class's
		// StopAllCoroutines does not stop it; C12NextPos05Delay fades the layer out again.
		bjorn.GetComponent<StoryAnimator>().StartCoroutine("FadeInLayer", 1);
	}

	public void C12NextPos01() {
		// The camera pos is set and ticked at once; the focus change and triggers wait for the end
		// of the frame in the coroutine.
		cameraPos.GetComponent<Animator>().SetInteger("pos", 5);
		cameraPos.GetComponent<Animator>().Update(0.01f);

		StartCoroutine("C12NextPos01Delay");
	}
	IEnumerator C12NextPos01Delay() {
		yield return new WaitForEndOfFrame();

		StoryFunctions.SetDepthOfFieldTarget(bjorn.transform);

		jerome.GetComponent<Animator>().SetTrigger("nextClip");
		// "nextClipUpperBody" is a separate trigger from "nextClip"; Bjorn receives it here, in
		// C12NextPos02 and C12NextPos03, and three times in C12NextPos05Delay.
		bjorn.GetComponent<Animator>().SetTrigger("nextClipUpperBody");
		poul.GetComponent<Animator>().SetTrigger("nextClip");
	}

	public void C12NextPos02() {
		bjorn.GetComponent<Animator>().SetTrigger("nextClipUpperBody");
	}

	public void C12NextPos03() {
		bjorn.GetComponent<Animator>().SetTrigger("nextClipUpperBody");
		devil.GetComponent<Animator>().SetTrigger("nextClip");
		// The devil gets both triggers in the same call and starts fading in layer 1 on its own
		// StoryAnimator; C12NextPos05Delay fades it out.
		devil.GetComponent<StoryAnimator>().StartCoroutine("FadeInLayer",1);
		devil.GetComponent<Animator>().SetTrigger("nextClipUpperBody");

		StartCoroutine("C12NextPos03Delay");
	}
	IEnumerator C12NextPos03Delay() {

		// Camera pos 6 follows 0.1 s after the triggers set in C12NextPos03, and characterPos
		// moves one frame after that.
		yield return new WaitForSeconds(0.1f);
		cameraPos.GetComponent<Animator>().SetInteger("pos", 6);
		cameraPos.GetComponent<Animator>().Update(0.01f);

		yield return new WaitForEndOfFrame();
		characterPos.GetComponent<Animator>().SetTrigger("nextPos");
		characterPos.GetComponent<Animator>().Update(0.01f);
		StoryFunctions.SetDepthOfFieldTarget(devil.transform);

	}

	public void C12NextPos04() {
		
	}

	public void C12NextPos05() {
		cameraPos.GetComponent<Animator>().SetInteger("pos", 7);
		cameraPos.GetComponent<Animator>().Update(0.01f);

		StartCoroutine("C12NextPos05Delay");
	}
	/// <summary>
	/// Timeline: after the frame come Bjorn's upper-body trigger, Jerome's clip, the devil's layer
	/// fade-out and focus on Bjorn at blur 5. At 2 s the characters move; at 3 s the camera goes to
	/// pos 8, then the characters move again and the harp sound plays. At 5.4 s Bjorn gets both
	/// triggers, and at 6.4 s his layer 1 fades out.
	/// </summary>
	IEnumerator C12NextPos05Delay() {
		yield return new WaitForEndOfFrame();
		bjorn.GetComponent<Animator>().SetTrigger("nextClipUpperBody");
		jerome.GetComponent<Animator>().SetTrigger("nextClip");
		devil.GetComponent<StoryAnimator>().StartCoroutine("FadeOutLayer", 1);

		StoryFunctions.SetDepthOfFieldTarget(bjorn.transform);
		StoryFunctions.SetDepthOfFieldBlur(5);

		yield return new WaitForSeconds(2f);

		bjorn.GetComponent<Animator>().SetTrigger("nextClipUpperBody");
		characterPos.GetComponent<Animator>().SetTrigger("nextPos");
		characterPos.GetComponent<Animator>().Update(0.01f);

		yield return new WaitForSeconds(1f);

		cameraPos.GetComponent<Animator>().SetInteger("pos", 8);
		cameraPos.GetComponent<Animator>().Update(0.01f);

		yield return new WaitForEndOfFrame();
		characterPos.GetComponent<Animator>().SetTrigger("nextPos");
		characterPos.GetComponent<Animator>().Update(0.01f);
		s_DreamHarp.PlaySound(1f, false);

		yield return new WaitForSeconds(2.4f);

		bjorn.GetComponent<Animator>().SetTrigger("nextClipUpperBody");
		bjorn.GetComponent<Animator>().SetTrigger("nextClip");

		yield return new WaitForSeconds(1f);
		bjorn.GetComponent<StoryAnimator>().StartCoroutine("FadeOutLayer", 1);
	}

	public void C12NextPos06() {
		// As a child of the camera, the bubble's local position, rotation (180 degrees about y)
		// and uniform scale are measured from the camera, so it keeps the same place in view while
		// the camera moves.
		thoughtBubble.parent = crossfadeCam.transform;
		thoughtBubble.localPosition = new Vector3(-0.72f, -0.7f, 16.14f);
		thoughtBubble.localEulerAngles = new Vector3(0, 180, 0);
		thoughtBubble.localScale = new Vector3(1.810969f, 1.810969f, 1.810969f);

		miguelCloudCam.SetActive(true);

		StartCoroutine("C12NextPos06Delay");
	}
	IEnumerator C12NextPos06Delay() {
		// Miguel's clip starts 1.1 s after the cloud camera is switched on.
		yield return new WaitForSeconds(1.1f);

		miguel.GetComponent<Animator>().SetTrigger("nextClip");
	}

	public void C12NextPos07() {

	}

	public void C12NextPos08() {
		miguelCloudCam.SetActive(false);
	}

	public void C12NextPos09() {
		StartCoroutine("C12NextPos09Delay");
	}
	/// <summary>
	/// Waits 1 s and moves the camera to pos 9; one frame later it triggers Jerome and the devil,
	/// moves the characters and shifts focus from Bjorn to Jerome.
	/// </summary>
	IEnumerator C12NextPos09Delay() {

		yield return new WaitForSeconds(1f);
		cameraPos.GetComponent<Animator>().SetInteger("pos", 9);
		cameraPos.GetComponent<Animator>().Update(0.01f);

		yield return new WaitForEndOfFrame();
		jerome.GetComponent<Animator>().SetTrigger("nextClip");
		characterPos.GetComponent<Animator>().SetTrigger("nextPos");
		characterPos.GetComponent<Animator>().Update(0.01f);
		devil.GetComponent<Animator>().SetTrigger("nextClip");
		StoryFunctions.SetDepthOfFieldTargetFrom(bjorn.transform, jerome.transform, 1f, 0.3f);
	}

	public void C12NextPos10() {
		cameraPos.GetComponent<Animator>().SetInteger("pos", 10);
		cameraPos.GetComponent<Animator>().Update(0.01f);
	}

	public void C12NextPos11() {
		cameraPos.GetComponent<Animator>().SetInteger("pos", 11);
		cameraPos.GetComponent<Animator>().Update(0.01f);

		StartCoroutine("C12NextPos11Delay");
	}
	IEnumerator C12NextPos11Delay() {
		yield return new WaitForEndOfFrame();

		StoryFunctions.SetDepthOfFieldTarget(bjorn.transform);

		characterPos.GetComponent<Animator>().SetTrigger("nextPos");
		characterPos.GetComponent<Animator>().Update(0.01f);
		bjorn.GetComponent<Animator>().SetTrigger("nextClip");
	}

	public void C12NextPos12() {
		
	}

	public void C12NextPos13() {
		// From here the pos value is one less than the step number: 13 sets 12, 14 sets 13 and 15
		// sets 14.
		cameraPos.GetComponent<Animator>().SetInteger("pos", 12);
		cameraPos.GetComponent<Animator>().Update(0.01f);

		StartCoroutine("C12NextPos13Delay");
	}
	IEnumerator C12NextPos13Delay() {
		yield return new WaitForEndOfFrame();

		StoryFunctions.SetDepthOfFieldTarget(devil.transform);
		devil.GetComponent<Animator>().SetTrigger("nextClip");
	}

	public void C12NextPos14() {
		cameraPos.GetComponent<Animator>().SetInteger("pos", 13);
		cameraPos.GetComponent<Animator>().Update(0.01f);

		StartCoroutine("C12NextPos14Delay");
	}
	IEnumerator C12NextPos14Delay() {
		yield return new WaitForEndOfFrame();

		StoryFunctions.SetDepthOfFieldTarget(bjorn.transform);
		bjorn.GetComponent<Animator>().SetTrigger("nextClip");
		jerome.GetComponent<Animator>().SetTrigger("nextClip");
	}

	public void C12NextPos15() {
		cameraPos.GetComponent<Animator>().SetInteger("pos", 14);
		cameraPos.GetComponent<Animator>().Update(0.01f);

		StartCoroutine("C12NextPos15Delay");
	}
	IEnumerator C12NextPos15Delay() {
		yield return new WaitForEndOfFrame();

		// Both sounds are started in this frame, with first arguments of 4.4 and 4.5, while the
		// skeletons rise 5 s later.
		s_SwingTrident.PlaySound(4.4f, false);

		StoryFunctions.SetDepthOfFieldTarget(devil.transform);
		devil.GetComponent<Animator>().SetTrigger("nextClip");

		s_Skeletons.PlaySound(4.5f, false);

		// Each skeleton is set to local y -0.15 with x and z kept. The MoveBy calls below raise
		// each one by 1 at speed 1, taking about one second and ending at local y 0.85, with the
		// second starting 0.2 s after the first.
		skeleton1.transform.localPosition = new Vector3(skeleton1.transform.localPosition.x, -0.15f, skeleton1.transform.localPosition.z);
		skeleton2.transform.localPosition = new Vector3(skeleton2.transform.localPosition.x, -0.15f, skeleton2.transform.localPosition.z);

		yield return new WaitForSeconds(5f);

		iTween.MoveBy(skeleton1, iTween.Hash("y", 1f, "easeType", "easeInSine", "speed", 1f, "islocal", true));
		skeleton1.GetComponent<Animator>().SetTrigger("nextClip");

		yield return new WaitForSeconds(0.2f);
		iTween.MoveBy(skeleton2, iTween.Hash("y", 1f, "easeType", "easeInSine", "speed", 1f, "islocal", true));
		skeleton2.GetComponent<Animator>().SetTrigger("nextClip");

	}

	public void C12NextPos16() {
		
	}

	public void C12End() {
		
	}

}
