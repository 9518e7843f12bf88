/*
 * A Unity component that stages a scripted cutscene. It pulls six characters from the dialog
 * manager and sets their animators, expressions and held props. It also plays sounds, moves the
 * crossfade camera and steers depth-of-field focus. Start prepares the overworld shot. The public
 * C01... methods are called from outside this class; each one changes camera or character animator
 * state, and most start a matching ...Delay coroutine that finishes the step after a frame or a
 * timed wait. Update runs a gum-chewing blend-shape loop alongside. OnDisable undoes the
 * world-map, renderer, sound and music changes so the scene can be left at any point.
 */
using UnityEngine;
using System.Collections;
using Rewired;

public class C01 : MonoBehaviour
{
	/// <summary>
	/// Character objects filled in Start from dialog-manager indices 0 to 5; every later method
	/// assumes Start has run and none of these is null.
	/// </summary>
	private GameObject bjorn;
	private GameObject jerome;
	private GameObject coach;
	private GameObject coachOffice;
	private GameObject coachOverworld;
	private GameObject woodChopper;

	[Header("Direct References")]
	public GameObject crossfadeCam;
	public GameObject cameraPosOverworld;
	public GameObject cameraPosCoachOffice;
	public GameObject cameraPos;
	public GameObject characterPos;
	public GameObject jeromeCam01;
	public GameObject fadeInCam;

	public GameObject floorWaxer;

	public GameObject pen;
	public GameObject activeWaxer;
	public GameObject gumPack;
	public GameObject axe;
	public GameObject woodStump;
	public GameObject beetle;
	public GameObject woodCutterPos2;
	public GameObject cutWood;
	public GameObject overworldAnimations;
	public GameObject bull;
	public GameObject priritixLogoAnimated;
	public GameObject swan01;
	public GameObject swan02;

	/// <summary>
	/// Accessory object returned by AddAccessory in Start; C01NextPos04, C01NextPos09Delay and
	/// C01NextPos10Delay hide and show it.
	/// </summary>
	private GameObject gum;

	public GameObject subtitle;

	public SoundScript s_Environment;
	public SoundScript s_Scribble;
	public SoundScript s_ScribbleLong;
	public SoundScript s_PenDrop;
	public SoundScript s_Chopwood;
	public SoundScript s_PunchDesk;
	public SoundScript s_BubbleNoPop;
	public SoundScript s_BubblePop;
	public SoundScript s_BjornOnBoner;
	public SoundScript s_BjornOnBonerEnd;
	public SoundScript s_BusDrive1;
	public SoundScript s_BullMoo;
	public SoundScript s_logoHitSound;

	public Transform DOV_Stump;
	public Transform DOV_Bus;
	public Transform DOV_WorldCoach;
	public Transform DOV_Gym;
	public Transform DOV_Ball;

	public WorldMap worldmap;

	/// <summary>
	/// Set by Update from blend shapes 0 to 3; while true, ChewGum zeroes shape 4 and exits, and
	/// Update stops the chew coroutine.
	/// </summary>
	private bool bjornTalking = false;
	/// <summary>
	/// True while a ChewGum run is in progress; Update starts a new run only when this and
	/// bjornTalking are both false.
	/// </summary>
	private bool bjornChewing = false;

	/// <summary>
	/// Parents saved in Start so C01StartDelay and OnDisable can put clouds and sky back after
	/// attaching them to the camera.
	/// </summary>
	private Transform cloudsOrgParent;
	private Transform logoOrgParent;
	private Transform skyOrgParent;

	public Level_GymPublic gymPublic;

	void Awake()
	{
		// Done in Awake so crossfadeCam is already set when Start positions and pans it.
		crossfadeCam = CameraScript.cameraScript.crossfadeCamera.gameObject;
	}

	// Use this for initialization
	void Start ()
	{
		GameManager.gameManager.SetShadowDistance(true);
		worldmap = GameManager.gameManager.worldMap;
		gymPublic = GameManager.gameManager.currentLevel.GetComponent<Level_GymPublic>();

		// Hidden here and shown again in OnDisable.
		worldmap.levelGameObjects[0].SetActive(false);

		s_Environment.PlaySound();

		// Started by name, as are all coroutines here, so they can be stopped by name and are also
		// ended by StopAllCoroutines in OnDisable.
		StartCoroutine("EnableOverworld");
		if (GameManager.gameManager.musicManager) {
			GameManager.gameManager.musicManager.PlayMenuMusic ();
		}

		// Start-flag pose for the opening shot; C01StartDelay moves the flag to a second pose when
		// the camera reaches the bus.
		worldmap.startFlag.localPosition = new Vector3(-0.5296f, 0.0646f, -0.4661f);
		worldmap.startFlag.localEulerAngles = new Vector3(270f, 221.7985f, 0f);

		StoryFunctions.SetDepthOfFieldActive(true);
		StoryFunctions.SetDepthOfFieldBlur(4f);
		StoryFunctions.SetDepthOfFieldTarget(DOV_Stump);

		// Camera rig state 1; the later steps pick states by number, and the order they use is 2,
		// 3, 4, 5, 12, 7, 9, 10, 11.
		cameraPos.GetComponent<Animator>().SetInteger("pos", 1);
		// The camera is snapped to the overworld anchor first, so the pan that follows starts from
		// that pose.
		crossfadeCam.transform.position = cameraPosOverworld.transform.position;
		crossfadeCam.transform.rotation = cameraPosOverworld.transform.rotation;
		crossfadeCam.GetComponent<Camera>().fieldOfView = 27.7f;
		StoryFunctions.CamPan(crossfadeCam, cameraPosOverworld, 54f, 0f, 0f);

		// Indices 0 to 5 map to the six character fields in this order; each must resolve, or the
		// Animator calls below throw.
		bjorn = GameManager.gameManager.dialogManager.GetCharacterByIndex(0);
		jerome = GameManager.gameManager.dialogManager.GetCharacterByIndex(1);
		coach = GameManager.gameManager.dialogManager.GetCharacterByIndex(2);
		coachOffice = GameManager.gameManager.dialogManager.GetCharacterByIndex(3);
		coachOverworld = GameManager.gameManager.dialogManager.GetCharacterByIndex(4);
		woodChopper = GameManager.gameManager.dialogManager.GetCharacterByIndex(5);
		// Every character enters cutscene mode with a per-character id; the office and overworld
		// coach share id 4.
		bjorn.GetComponent<Animator>().SetInteger("cutscene", 1);
		jerome.GetComponent<Animator>().SetInteger("cutscene", 1);
		coach.GetComponent<Animator>().SetInteger("cutscene", 1);
		coachOffice.GetComponent<Animator>().SetInteger("cutscene", 1);
		coachOverworld.GetComponent<Animator>().SetInteger("cutscene", 1);
		woodChopper.GetComponent<Animator>().SetInteger("cutscene", 1);

		bjorn.GetComponent<Animator>().SetInteger("character", 1);
		jerome.GetComponent<Animator>().SetInteger("character", 2);
		coach.GetComponent<Animator>().SetInteger("character", 3);
		coachOffice.GetComponent<Animator>().SetInteger("character", 4);
		coachOverworld.GetComponent<Animator>().SetInteger("character", 4);
		woodChopper.GetComponent<Animator>().SetInteger("character", 5);
		
		// The coach gets no nextClip here; its first one comes in C01NextPos10Delay.
		bjorn.GetComponent<Animator>().SetTrigger("nextClip");
		jerome.GetComponent<Animator>().SetTrigger("nextClip");
		coachOffice.GetComponent<Animator>().SetTrigger("nextClip");
		coachOverworld.GetComponent<Animator>().SetTrigger("nextClip");
		woodChopper.GetComponent<Animator>().SetTrigger("nextClip");

		bjorn.GetComponent<PlayerVisuals>().ForceExpression(BaseAnimator.FacialExpressions.Jolly, false);
		coachOffice.GetComponent<PlayerVisuals>().ForceExpression(BaseAnimator.FacialExpressions.Annoyed, false);
		woodChopper.GetComponent<PlayerVisuals>().ForceExpression(BaseAnimator.FacialExpressions.Jolly, false);

		// Gives the office coach the pen that C01CoachOfficeDelay later throws with physics, and
		// gives the chopper the axe for the opening chop.
		DialogCharacters.dialogCharacters.GiveObject(coachOffice, pen, true, false, string.Empty);
		DialogCharacters.dialogCharacters.GiveObject(woodChopper, axe, true, false, string.Empty);

		gum = bjorn.GetComponent<PlayerVisuals>().AddAccessory(24, true, false);
		// Hides the gym crowd; nothing in this class turns it back on.
		gymPublic.gymCrowd.SetActive(false);

		cloudsOrgParent = worldmap.cloudParent.parent;
		skyOrgParent = worldmap.sky.transform.parent;

		worldmap.deleteCloud.SetActive(false);

		EnvironmentSounds.sounds.PlayWorldSounds ();
	}
	/// <summary>
	/// Teardown that restores everything the cutscene changed, so disabling the component
	/// mid-sequence still leaves the world map, characters, sounds and music in a usable state.
	/// </summary>
	void OnDisable() {
		worldmap.levelGameObjects[0].SetActive(true);
		GameManager.gameManager.SetShadowDistance(false);
		// Stopping coroutines before the restores below keeps a running step from re-hiding or
		// reparenting objects after they are put back.
		StopAllCoroutines();
		StoryFunctions.SetDepthOfFieldActive(false);
		StoryFunctions.StopCamPan();
		
		bjornTalking = false;
		bjornChewing = false;

		// Hides the world map and hands the camera back, reversing EnableOverworld.
		GameManager.gameManager.worldMap.gameObject.SetActive (false);
		MenuManager.menuManager.SetWorldCameraAfter (true, 0f);

		// Unlike the restore inside C01StartDelay, this one also zeroes the local pose, so clouds
		// and sky sit exactly on their original parents.
		worldmap.cloudParent.parent = cloudsOrgParent;
		worldmap.cloudParent.localPosition = Vector3.zero;
		worldmap.cloudParent.localEulerAngles = Vector3.zero;

		worldmap.sky.transform.parent = skyOrgParent;
		worldmap.sky.transform.localPosition = Vector3.zero;
		worldmap.sky.transform.localEulerAngles = new Vector3(270f, 0f, 0f);

		worldmap.deleteCloud.SetActive(true);

		// Coach, Jerome and the office coach may be left hidden by any step; all three are made
		// visible again here.
		coach.transform.FindChild("HumanBody").GetComponent<SkinnedMeshRenderer>().enabled = true;
		coach.GetComponent<PlayerVisuals>().headObj.transform.parent.gameObject.SetActive(true);
		coach.GetComponent<PlayerVisuals>().currentAccessory[1].gameObject.SetActive(true);

		jerome.transform.FindChild("HumanBody").GetComponent<SkinnedMeshRenderer>().enabled = true;
		jerome.GetComponent<PlayerVisuals>().headObj.SetActive(true);

		priritixLogoAnimated.SetActive(false);
		
		coachOffice.transform.FindChild("HumanBody").GetComponent<SkinnedMeshRenderer>().enabled = true;
		coachOffice.GetComponent<PlayerVisuals>().headObj.transform.parent.gameObject.SetActive(true);
		coachOffice.GetComponent<PlayerVisuals>().currentAccessory[1].gameObject.SetActive(true);

		s_Environment.StopSound();
		s_ScribbleLong.StopSound();
		s_BjornOnBoner.StopSound();
		s_BjornOnBonerEnd.StopSound();
		s_BusDrive1.StopSound();

		// Fades menu music to zero and switches to dialog track 0 for whatever follows the
		// cutscene.
		GameManager.gameManager.musicManager.MenuMusicFadeTo (0f, 0f, 0.75f);
		GameManager.gameManager.musicManager.PlayDialogMusic (0);
	}

	/// <summary>
	/// The world map is turned on after a short wait instead of in Start, so the activation falls
	/// on a later frame than Start's setup.
	/// </summary>
	IEnumerator EnableOverworld() {
		yield return new WaitForSeconds(0.01f);
			GameManager.gameManager.worldMap.gameObject.SetActive(true);
			MenuManager.menuManager.SetWorldCameraAfter (false, 0f);
		EnvironmentSounds.sounds.PlayWorldSounds ();
	}


	// Update is called once per frame
	void Update () {
		// Starting ChewGum sets bjornChewing before its first yield, so at most one run starts per
		// frame. If talking begins during a run, the branch below stops it and clears shape 4.
		if (!bjornTalking && !bjornChewing)
			StartCoroutine ("ChewGum");
		else if (bjornTalking && bjornChewing) {
			StopCoroutine ("ChewGum");
			bjornChewing = false;
			bjorn.GetComponent<BaseAnimator>().headSkinned.SetBlendShapeWeight(4, 0);
		}

		// Talking is read from mouth blend shapes 0 to 3: all zero means silent, any nonzero means
		// talking. The else-if is the exact complement, so one branch always runs.
		if (bjorn.GetComponent<BaseAnimator>().headSkinned.GetBlendShapeWeight(0) == 0 &&
			bjorn.GetComponent<BaseAnimator>().headSkinned.GetBlendShapeWeight(1) == 0 &&
			bjorn.GetComponent<BaseAnimator>().headSkinned.GetBlendShapeWeight(2) == 0 &&
			bjorn.GetComponent<BaseAnimator>().headSkinned.GetBlendShapeWeight(3) == 0)
				bjornTalking = false;
		else if (bjorn.GetComponent<BaseAnimator>().headSkinned.GetBlendShapeWeight(0) != 0 ||
				 bjorn.GetComponent<BaseAnimator>().headSkinned.GetBlendShapeWeight(1) != 0 ||
				 bjorn.GetComponent<BaseAnimator>().headSkinned.GetBlendShapeWeight(2) != 0 ||
				 bjorn.GetComponent<BaseAnimator>().headSkinned.GetBlendShapeWeight(3) != 0)
					bjornTalking = true;
	}

	// Chew gum animation
	IEnumerator ChewGum () {
		bjornChewing = true;

		float totalTime = 1f;
		float t = 0;
		while (t < totalTime)
		{
			float alpha =  Mathf.Clamp01(1 - t / totalTime);
			bjorn.GetComponent<BaseAnimator>().headSkinned.SetBlendShapeWeight(4, alpha * 100f);
			// bjornChewing is cleared in the last 2 percent of the second (t > 0.98), so Update
			// can queue the next cycle just before this one ends and the loop stays continuous.
			if (t > totalTime * 0.98f)
				bjornChewing = false;
			
			// Talking wins over chewing: the weight is cleared at once so the mouth shapes do not
			// mix.
			if (bjornTalking)
			{
				bjorn.GetComponent<BaseAnimator>().headSkinned.SetBlendShapeWeight(4, 0);
				break;
			}

			yield return null;
			
			// Time advances after the yield, so the first frame always sets weight 100.
			t += Time.deltaTime;
		}
	}



	/// <summary>
	/// Entry point for the overworld opening; all timing lives in the coroutine.
	/// </summary>
	public void C01Start() {
		StartCoroutine ("C01StartDelay");
	}
	/// <summary>
	/// Timed overworld sequence. Adding the waits gives 1.15 + 0.03 + 1.1 + 1.7 + 1.65 + 2.81 + 1.9
	/// + 2 + 1.2 + 0.1 + 0.1 + 2.5 = 16.24 seconds plus a few end-of-frame yields. It advances the
	/// overworld camera rig with five nextPos triggers, moving focus from stump to chopper, bus,
	/// boat, gym and coach.
	/// </summary>
	IEnumerator C01StartDelay() {
		// Run chopwood
		yield return new WaitForSeconds(1.15f);

		s_Chopwood.PlaySound();

		woodChopper.GetComponent<Animator>().SetTrigger("nextClip");
		yield return new WaitForSeconds(0.03f);
		// The stump reacts 0.03 seconds after the chop starts, and the beetle on it is removed at
		// the same moment.
		woodStump.GetComponent<Animator>().SetTrigger("nextClip");
		beetle.SetActive(false);

		yield return new WaitForSeconds(1.1f);

		s_BusDrive1.PlaySound();

		// Start overworld animations
		overworldAnimations.SetActive(true);
		cameraPosOverworld.transform.parent.gameObject.GetComponent<Animator>().SetTrigger("nextPos");
		// Forcing a 0.01-second animator update applies the trigger's transition now. The
		// end-of-frame wait that follows lets the camera settle before focus targets are changed.
		// The same pattern follows every nextPos and pos change in this class.
		cameraPosOverworld.transform.parent.gameObject.GetComponent<Animator>().Update(0.01f);

		yield return new WaitForEndOfFrame();

		// The chopper is moved under its second anchor with zeroed local pose, so it appears
		// exactly at that spot carrying the cut wood.
		woodChopper.transform.parent = woodCutterPos2.transform;
		woodChopper.GetComponent<Animator>().SetFloat("moveSpeed", 4f);
		woodChopper.GetComponent<Animator>().SetTrigger("nextClip");
		woodChopper.transform.localPosition = Vector3.zero;
		woodChopper.transform.localRotation = Quaternion.identity;

		DialogCharacters.dialogCharacters.GiveObject(woodChopper, cutWood, true, true, string.Empty);

		StoryFunctions.SetDepthOfFieldBlur(2f);
		StoryFunctions.SetDepthOfFieldTarget(woodChopper.transform);

		yield return new WaitForSeconds(1.7f);

		// Stopping before playing restarts the bus sound from the beginning, each time quieter:
		// 0.35 here, then 0.25.
		s_BusDrive1.StopSound();
		s_BusDrive1.PlaySound();
		s_BusDrive1.SetVolume(0.35f);
		

		cameraPosOverworld.transform.parent.gameObject.GetComponent<Animator>().SetTrigger("nextPos");
		cameraPosOverworld.transform.parent.gameObject.GetComponent<Animator>().Update(0.01f);
		
		// Start flag turned to its second pose for the bus shot.
		worldmap.startFlag.localPosition = new Vector3(-0.5506819f, 0.06462345f, -0.4685728f);
		worldmap.startFlag.localEulerAngles = new Vector3(270f, 315f, 0f);

		yield return new WaitForEndOfFrame();

		StoryFunctions.SetDepthOfFieldBlur(3f);
		StoryFunctions.SetDepthOfFieldTarget(DOV_Bus);

		yield return new WaitForSeconds(1.65f);

		swan01.SetActive(true);
		swan02.SetActive(true);
		bull.SetActive(true);
		s_BusDrive1.StopSound();
		s_BusDrive1.PlaySound();
		s_BusDrive1.SetVolume(0.25f);

		yield return new WaitForEndOfFrame();

		cameraPosOverworld.transform.parent.gameObject.GetComponent<Animator>().SetTrigger("nextPos");
		cameraPosOverworld.transform.parent.gameObject.GetComponent<Animator>().Update(0.01f);

		yield return new WaitForEndOfFrame();

		StoryFunctions.SetDepthOfFieldTarget(worldmap.boat.transform);
		StoryFunctions.SetDepthOfFieldBlur(2f);

		yield return new WaitForSeconds(2.81f);

		// The first call sets a focus blend; the second call sets a fixed target right after it.
		StoryFunctions.SetDepthOfFieldTargetFrom(bull.transform, DOV_Ball, 1f, 3f);
		StoryFunctions.SetDepthOfFieldTarget(DOV_Gym);

		cameraPosOverworld.transform.parent.gameObject.GetComponent<Animator>().SetTrigger("nextPos");
		cameraPosOverworld.transform.parent.gameObject.GetComponent<Animator>().Update(0.01f);

		yield return new WaitForSeconds(1.9f);

		// Logo sliding in on CameraPos 3
		subtitle.transform.GetChild(0).GetComponent<tk2dSprite>().SetSprite(MenuManager.menuManager.GetSubtitleString());
		priritixLogoAnimated.SetActive(true);
		priritixLogoAnimated.transform.GetChild(0).GetComponent<LogoAnimator>().PlayPriritixAnimation(null);

		s_logoHitSound.PlaySound(1.7f);

		yield return new WaitForSeconds(2f);

		subtitle.SetActive(true);
		// The subtitle is shown and springs to full scale, while the bull leaves the shot.
		LeanTween.scale(subtitle, Vector3.one, 0.5f).setEase(LeanTweenType.easeSpring);
		bull.SetActive(false);

		yield return new WaitForSeconds(1.2f);
		// Clouds and sky follow the camera for the next two 0.1-second waits, which cover the
		// fifth rig cut, and are then put back on their saved parents. Only the parent changes in
		// that restore, not the local pose.
		worldmap.cloudParent.parent = crossfadeCam.transform;
		worldmap.sky.transform.parent = crossfadeCam.transform;


		yield return new WaitForSeconds(0.1f);
		
		cameraPosOverworld.transform.parent.gameObject.GetComponent<Animator>().SetTrigger("nextPos");
		cameraPosOverworld.transform.parent.gameObject.GetComponent<Animator>().Update(0.01f);

		yield return new WaitForSeconds(0.1f);

		// Tilts the logo's second child by -0.09 on local x over 2.5 seconds with ease-in.
		iTween.RotateBy(priritixLogoAnimated.transform.GetChild(1).gameObject, 
		                iTween.Hash("x", -0.09f, "time", 2.5f, "islocal", true, "easetype", iTween.EaseType.easeInSine));

		// Parent Cloud back origi
		worldmap.cloudParent.parent = cloudsOrgParent;
		worldmap.sky.transform.parent = skyOrgParent;

		StoryFunctions.SetDepthOfFieldTargetFrom(DOV_Ball, DOV_WorldCoach, 2f, 1f);
		StoryFunctions.SetDepthOfFieldBlurFrom(2f, 3f, 2f, 1f);

		// Guarded by a null check; the menu music fades out over 3 seconds while dialog track 0
		// starts.
		if (GameManager.gameManager.musicManager) {
			GameManager.gameManager.musicManager.MenuMusicFadeTo (0f, 1f, 3f);
			GameManager.gameManager.musicManager.PlayDialogMusic (0, 4);
		}


		yield return new WaitForSeconds(2.5f);
		// After the final 2.5 seconds, shadow distance is returned and the logo is hidden;
		// OnDisable also resets both.
		GameManager.gameManager.SetShadowDistance(false);
		priritixLogoAnimated.SetActive(false);
	}
	/// <summary>
	/// Switches from the overworld pan to the coach-office pan and rig. The focus set on the coach
	/// is replaced when the coroutine runs up to its first yield during StartCoroutine, so the
	/// office coach is the target by the time this method returns.
	/// </summary>
	public void C01CoachOffice() {
		StoryFunctions.StopCamPan();
		StoryFunctions.CamPan(crossfadeCam, cameraPosCoachOffice, 24f, 0f, 0f);
		cameraPosCoachOffice.GetComponent<Animator>().SetTrigger("nextPos");
		cameraPosCoachOffice.GetComponent<Animator>().Update(0.01f);

		StoryFunctions.SetDepthOfFieldTarget(coach.transform);
		
		StartCoroutine("C01CoachOfficeDelay");
	}
	IEnumerator C01CoachOfficeDelay() {
		StoryFunctions.SetDepthOfFieldTarget(coachOffice.transform);
		StoryFunctions.SetDepthOfFieldBlur(3f);

		s_Environment.StopSound();
		s_ScribbleLong.PlaySound(0.25f);

		// 1.5 × 3 + 1 = 5.5 seconds of scribbling before the coach's next clip.
		yield return new WaitForSeconds(1.5f*3+1f);

		coachOffice.GetComponent<Animator>().SetTrigger("nextClip");
		s_Scribble.PlaySound();

		yield return new WaitForSeconds(0.5f);
		StoryFunctions.SetExpression(coachOffice.GetComponent<BaseAnimator>(), BaseAnimator.FacialExpressions.Angry, 0.5f);

		yield return new WaitForSeconds(0.63f);
		s_PunchDesk.PlaySound();
		StoryFunctions.CameraShake(0f, 0.2f, 0.02f);

		// The pen is detached and handed to physics. An upward-heavy force of (8, 200, 6) plus
		// torque makes it fly off the desk as the punch lands, with a camera shake.
		pen.transform.parent = null;
		pen.GetComponent<Rigidbody>().isKinematic = false;

		pen.GetComponent<Rigidbody>().AddForce(new Vector3(8,200f,6));
		pen.GetComponent<Rigidbody>().AddTorque(new Vector3(100f,48f,38f));

		s_PenDrop.PlaySound(1f);

		// The active waxer appears as focus and blur blend from the coach to it.
		activeWaxer.SetActive(true);
		StoryFunctions.SetDepthOfFieldTargetFrom(coachOffice.transform, activeWaxer.transform, 3f, 1f);
		StoryFunctions.SetDepthOfFieldBlurFrom(3f, 2f, 3f, 1f);
		s_BjornOnBoner.PlaySound(1.25f);

		yield return new WaitForSeconds(0.2f);

		cameraPosCoachOffice.GetComponent<Animator>().SetTrigger("nextPos");
		cameraPosCoachOffice.GetComponent<Animator>().Update(0.01f);
		yield return new WaitForSeconds(1.5f);
		
		// Hit direction is -right rotated -30 degrees about Y, which gives about (-0.866, 0,
		// -0.5), a unit vector in the horizontal plane.
		activeWaxer.GetComponent<CutsceneBoner>().StartHit(Quaternion.Euler(new Vector3(0f,-30f,0f)) * -Vector3.right);
	}
	/// <summary>
	/// Cut from the office to the character set. The coach's body, head and accessory slot 1 are
	/// hidden; C01NextPos09Delay and OnDisable show them again.
	/// </summary>
	public void C01NextPos01() {
		s_BjornOnBonerEnd.PlaySound();

		coach.transform.FindChild("HumanBody").GetComponent<SkinnedMeshRenderer>().enabled = false;
		coach.GetComponent<PlayerVisuals>().headObj.transform.parent.gameObject.SetActive(false);
		coach.GetComponent<PlayerVisuals>().currentAccessory[1].gameObject.SetActive(false);

		StoryFunctions.SetDepthOfFieldTarget(bjorn.transform);
		StoryFunctions.SetDepthOfFieldBlur(3f);

		activeWaxer.SetActive(false);
		characterPos.GetComponent<Animator>().SetTrigger("nextClip");
		characterPos.GetComponent<Animator>().Update(0.01f);

		// The world map goes inactive while its first child is switched on, so that child is
		// already active when the map is re-enabled.
		GameManager.gameManager.worldMap.gameObject.SetActive(false);
		GameManager.gameManager.worldMap.gameObject.transform.GetChild(0).gameObject.SetActive(true);

		StoryFunctions.StopCamPan();

		// The camera snaps to Jerome's anchor before the new pan, as in Start, so the pan does not
		// begin from the office pose.
		crossfadeCam.transform.position = jeromeCam01.transform.position;
		crossfadeCam.transform.rotation = jeromeCam01.transform.rotation;
		StoryFunctions.CamPan(crossfadeCam, jeromeCam01, 3.9f, 0.15f, 0.3f);

		StartCoroutine("C01NextPos01Delay");
	}
	/// <summary>
	/// Field of view changes after a frame; two bubble-pop sounds 2 seconds apart come before
	/// Jerome's next clip.
	/// </summary>
	IEnumerator C01NextPos01Delay() {
		yield return new WaitForEndOfFrame();

		crossfadeCam.GetComponent<Camera>().fieldOfView = 25f;

		s_BubblePop.PlaySound(0.1f);

		yield return new WaitForSeconds(2f);

		s_BubblePop.PlaySound (1f);

		jerome.GetComponent<Animator>().SetTrigger("nextClip");
	}

	/// <summary>
	/// Gives Bjorn the gum pack, hides the office coach's body parts and re-anchors the camera on
	/// cameraPos for the rest of the scene, with Bjorn in focus and a forced Sigh expression.
	/// </summary>
	public void C01NextPos02() {
		DialogCharacters.dialogCharacters.GiveObject(bjorn, gumPack, true, true, string.Empty);

		coachOffice.transform.FindChild("HumanBody").GetComponent<SkinnedMeshRenderer>().enabled = false;
		coachOffice.GetComponent<PlayerVisuals>().headObj.transform.parent.gameObject.SetActive(false);
		coachOffice.GetComponent<PlayerVisuals>().currentAccessory[1].gameObject.SetActive(false);

		StoryFunctions.StopCamPan();
		crossfadeCam.transform.position = cameraPos.transform.position;
		crossfadeCam.transform.rotation = cameraPos.transform.rotation;
		bjorn.GetComponent<PlayerVisuals>().ForceExpression(BaseAnimator.FacialExpressions.Sigh, false);
		StoryFunctions.CamPan(crossfadeCam, cameraPos, 999999f, 0.15f,0.3f);
		StoryFunctions.SetDepthOfFieldTarget(bjorn.transform);

		StartCoroutine("C01NextPos02Delay");
	}
	/// <summary>
	/// Bjorn and the floor waxer change clips together, 4 seconds after the step starts.
	/// </summary>
	IEnumerator C01NextPos02Delay() {
		yield return new WaitForSeconds(2f);

		s_BubbleNoPop.PlaySound (1.8f);

		yield return new WaitForSeconds(2f);

		bjorn.GetComponent<Animator>().SetTrigger("nextClip");
		floorWaxer.GetComponent<Animator>().SetTrigger("nextClip");
	}

	/// <summary>
	/// Steps 03 to 12 share one pattern: set the rig state, force an animator update, trigger
	/// character clips, then move focus in the coroutine after the camera has moved.
	/// </summary>
	public void C01NextPos03() {
		cameraPos.GetComponent<Animator>().SetInteger("pos", 2);
		cameraPos.GetComponent<Animator>().Update(0.01f);

		StartCoroutine("C01NextPos03Delay");
	}
	IEnumerator C01NextPos03Delay() {
		yield return new WaitForEndOfFrame();
		StoryFunctions.SetDepthOfFieldTarget(jerome.transform);
		StoryFunctions.SetDepthOfFieldBlur(2f);

		yield return new WaitForSeconds(1.3f);
		jerome.GetComponent<Animator>().SetTrigger("nextClip");
	}

	public void C01NextPos04() {
		cameraPos.GetComponent<Animator>().SetInteger("pos", 3);
		cameraPos.GetComponent<Animator>().Update(0.01f);

		bjorn.GetComponent<Animator>().SetTrigger("nextClip");
		floorWaxer.GetComponent<Animator>().SetTrigger("nextClip");
		// Gum is hidden while Bjorn's clip changes; C01NextPos09Delay shows it again.
		gum.SetActive(false);

		StartCoroutine("C01NextPos04Delay");
	}
	IEnumerator C01NextPos04Delay() {
		yield return new WaitForEndOfFrame();
		StoryFunctions.SetDepthOfFieldTarget(bjorn.transform);
		StoryFunctions.SetDepthOfFieldBlur(3f);
	}

	public void C01NextPos05() {
		cameraPos.GetComponent<Animator>().SetInteger("pos", 4);
		cameraPos.GetComponent<Animator>().Update(0.01f);

		StartCoroutine("C01NextPos05Delay");

		jerome.GetComponent<Animator>().SetTrigger("nextClip");

		// Jerome flip off

		jerome.GetComponent<BaseAnimator>().SetLayerWeight(1, 1);
		jerome.GetComponent<Animator>().SetTrigger("nextClipUpperBody");
		jerome.GetComponent<Animator>().SetFloat("moveSpeed", 4f);
	}
	IEnumerator C01NextPos05Delay() {
		yield return new WaitForEndOfFrame();
		StoryFunctions.SetDepthOfFieldTarget(jerome.transform);
		
		characterPos.GetComponent<Animator>().SetTrigger("nextClip");
		characterPos.GetComponent<Animator>().Update(0.01f);

	}

	public void C01NextPos06() {
		cameraPos.GetComponent<Animator>().SetInteger("pos", 5);
		cameraPos.GetComponent<Animator>().Update(0.01f);

		floorWaxer.GetComponent<Animator>().SetTrigger("nextClip");
		bjorn.GetComponent<Animator>().SetTrigger("nextClip");
		jerome.GetComponent<BaseAnimator>().SetLayerWeight(1, 0);
		
		// The gum pack is hidden for good; OnDisable does not bring it back.
		gumPack.SetActive(false);
		
		StartCoroutine("C01NextPos06Delay");
	}
	IEnumerator C01NextPos06Delay() {
		yield return new WaitForEndOfFrame();
		StoryFunctions.SetDepthOfFieldTarget(bjorn.transform);

		// Jerome is hidden in this step, shown in C01NextPos07Delay, hidden again in
		// C01NextPos08Delay and shown in C01NextPos09Delay; his body renderer and head always
		// change together.
		jerome.transform.FindChild("HumanBody").GetComponent<SkinnedMeshRenderer>().enabled = false;
		jerome.GetComponent<PlayerVisuals>().headObj.SetActive(false);
	}
	
	public void C01NextPos07() {
		jerome.GetComponent<Animator>().SetTrigger("nextClip");

		// Rig state 12 is used here, ahead of state 7 in the next step.
		cameraPos.GetComponent<Animator>().SetInteger("pos", 12);
		cameraPos.GetComponent<Animator>().Update(0.01f);

		StartCoroutine("C01NextPos07Delay");
	}
	IEnumerator C01NextPos07Delay() {
		yield return new WaitForEndOfFrame();
		StoryFunctions.SetDepthOfFieldTarget(jerome.transform);
		jerome.transform.FindChild("HumanBody").GetComponent<SkinnedMeshRenderer>().enabled = true;
		jerome.GetComponent<PlayerVisuals>().headObj.SetActive(true);

		yield return new WaitForSeconds(1f);

		bjorn.GetComponent<Animator>().SetTrigger("nextClip");
		floorWaxer.GetComponent<Animator>().SetTrigger("nextClip");
	}
	
	public void C01NextPos08() {
		cameraPos.GetComponent<Animator>().SetInteger("pos", 7);
		cameraPos.GetComponent<Animator>().Update(0.01f);

		bjorn.GetComponent<Animator>().SetTrigger("nextClip");
		floorWaxer.GetComponent<Animator>().SetTrigger("nextClip");
		
		StartCoroutine("C01NextPos08Delay");
	}
	IEnumerator C01NextPos08Delay() {
		
		yield return new WaitForEndOfFrame();
		StoryFunctions.SetDepthOfFieldTarget(bjorn.transform);
		
		jerome.transform.FindChild("HumanBody").GetComponent<SkinnedMeshRenderer>().enabled = false;
		jerome.GetComponent<PlayerVisuals>().headObj.SetActive(false);
	}
	
	public void C01NextPos09() {
		StoryFunctions.SetDepthOfFieldBlur(4f);
		s_BubblePop.PlaySound(1.6f);

		cameraPos.GetComponent<Animator>().SetInteger("pos", 9);
		cameraPos.GetComponent<Animator>().Update(0.01f);

		jerome.GetComponent<Animator>().SetTrigger("nextClip");
		bjorn.GetComponent<Animator>().SetTrigger("nextClip");
		floorWaxer.GetComponent<Animator>().SetTrigger("nextClip");
		
		StartCoroutine("C01NextPos09Delay");
	}
	IEnumerator C01NextPos09Delay() {
		yield return new WaitForEndOfFrame();
		jerome.transform.FindChild("HumanBody").GetComponent<SkinnedMeshRenderer>().enabled = true;
		jerome.GetComponent<PlayerVisuals>().headObj.SetActive(true);
		// Jerome's alpha is forced to full when he reappears.
		jerome.GetComponent<PlayerVisuals>().UpdateAlpha(1f);
		
		characterPos.GetComponent<Animator>().SetTrigger("nextClip");
		characterPos.GetComponent<Animator>().Update(0.01f);

		yield return new WaitForSeconds(1f);

		// The coach returns 1 second into this step, along with the gum.
		coach.transform.FindChild("HumanBody").GetComponent<SkinnedMeshRenderer>().enabled = true;
		coach.GetComponent<PlayerVisuals>().headObj.transform.parent.gameObject.SetActive(true);
		coach.GetComponent<PlayerVisuals>().currentAccessory[1].gameObject.SetActive(true);

		gum.SetActive(true);
	}
	
	/// <summary>
	/// Focus and blur blend from Bjorn to the coach; the coroutine then triggers all three
	/// characters and the character rig after 0.5 seconds.
	/// </summary>
	public void C01NextPos10() {
		StoryFunctions.SetDepthOfFieldTargetFrom(bjorn.transform, coach.transform, 2f, 0f);
		StoryFunctions.SetDepthOfFieldBlurFrom(4f, 5f, 2f, 0f);

		StartCoroutine("C01NextPos10Delay");
	}
	IEnumerator C01NextPos10Delay() {

		
		yield return new WaitForSeconds(0.5f);
		
		jerome.GetComponent<Animator>().SetTrigger("nextClip");
		bjorn.GetComponent<Animator>().SetTrigger("nextClip");
		coach.GetComponent<Animator>().SetTrigger("nextClip");
		characterPos.GetComponent<Animator>().SetTrigger("nextClip");
		characterPos.GetComponent<Animator>().Update(0.01f);

		gum.SetActive(false);
	}

	public void C01NextPos11() {
		cameraPos.GetComponent<Animator>().SetInteger("pos", 10);
		cameraPos.GetComponent<Animator>().Update(0.01f);

		jerome.GetComponent<Animator>().SetTrigger("nextClip");
		bjorn.GetComponent<Animator>().SetTrigger("nextClip");
		
		StartCoroutine("C01NextPos11Delay");
	}
	IEnumerator C01NextPos11Delay() {
		yield return new WaitForEndOfFrame();
		StoryFunctions.SetDepthOfFieldTarget(jerome.transform);
		StoryFunctions.SetDepthOfFieldBlur(3f);

		// The coach is hidden again for this shot and shown once more in C01NextPos12Delay.
		coach.transform.FindChild("HumanBody").GetComponent<SkinnedMeshRenderer>().enabled = false;
		coach.GetComponent<PlayerVisuals>().headObj.transform.parent.gameObject.SetActive(false);
		coach.GetComponent<PlayerVisuals>().currentAccessory[1].gameObject.SetActive(false);
	}

	public void C01NextPos12() {
		cameraPos.GetComponent<Animator>().SetInteger("pos", 11);
		cameraPos.GetComponent<Animator>().Update(0.01f);

		jerome.GetComponent<Animator>().SetTrigger("nextClip");
		coach.GetComponent<Animator>().SetTrigger("nextClip");
		bjorn.GetComponent<Animator>().SetTrigger("nextClip");
		
		StartCoroutine("C01NextPos12Delay");
	}
	IEnumerator C01NextPos12Delay() {
		yield return new WaitForEndOfFrame();
		// The final focus is on the coach, with blur 4 and the coach made fully visible.
		StoryFunctions.SetDepthOfFieldTarget(coach.transform);
		StoryFunctions.SetDepthOfFieldBlur(4f);
		
		coach.transform.FindChild("HumanBody").GetComponent<SkinnedMeshRenderer>().enabled = true;
		coach.GetComponent<PlayerVisuals>().headObj.transform.parent.gameObject.SetActive(true);
		coach.GetComponent<PlayerVisuals>().currentAccessory[1].gameObject.SetActive(true);
	}
	public void C01End() {
	}

	
	
}
