/*
 * Drives a scripted cutscene by hand. Awake takes the shared crossfade camera and its vignette
 * effect. Start fetches eight characters from the dialog manager by index, puts their animators
 * into the cutscene state and sets up the opening shot. From there the public C02NextPos step
 * methods move the scene on: most set an integer "pos" on the cameraPos or characterPos animator,
 * force an immediate animator update, and start a same-named Delay coroutine that changes focus,
 * triggers clips, plays sounds and toggles objects on timed waits. Nothing in this class calls the
 * steps, and later steps rely on state earlier ones create. OnDisable stops coroutines, sounds and
 * the camera pan, and restores the clouds, the coach's visibility, bjorn's renderer flag and the
 * vignette.
 */
using UnityEngine;
using System.Collections;

public class C02 : MonoBehaviour
{
	/// <summary>
	/// Overwritten in Awake with the crossfade camera from CameraScript, so any value assigned in
	/// the Inspector is replaced before Start runs.
	/// </summary>
	public GameObject crossfadeCam;
	/// <summary>
	/// Its Animator "pos" parameter moves it between shots; Start snaps the camera onto its
	/// transform and uses it as the pan target.
	/// </summary>
	public GameObject cameraPos;
	/// <summary>
	/// Its Animator "pos" integer is stepped alongside cameraPos, usually one frame later inside a
	/// Delay coroutine.
	/// </summary>
	public GameObject characterPos;
	public GameObject window;
	public GameObject rope;
	public GameObject ropeEnd;
	/// <summary>
	/// Activated by C02NextPos06Delay, triggered in C02NextPos07 and C02NextPos08, and hidden again
	/// in C02NextPos09Delay, so C02NextPos07 needs the activation to have happened first.
	/// </summary>
	public GameObject ropeBaked;
	public GameObject ropeOilPool;
	/// <summary>
	/// Created in C02NextPos04 by AddAccessory. C02NextPos05Delay, C02NextPos06 and
	/// C02NextPos17Delay dereference it, so they must not run before C02NextPos04. Its child 3
	/// carries the CustomParticles that are started and stopped.
	/// </summary>
	GameObject bjornLove;

	float previousTime;

	/// <summary>
	/// Filled in Start from dialog manager indices 0 to 5 in declared order; each gets Animator
	/// "character" equal to its index plus one.
	/// </summary>
	GameObject bjorn;
	GameObject jerome;
	GameObject coach;
	GameObject heidi;
	GameObject poul;
	GameObject devil;
	
	/// <summary>
	/// Indices 6 and 7; they are hidden in C02NextPos01 and not shown again by this class.
	/// </summary>
	GameObject practiceCharacter1;
	GameObject practiceCharacter2;
	
	public SoundScript s_Scratch;
	public SoundScript s_Woosh;
	public SoundScript s_GlassBreaking;
	public SoundScript s_ClimbDown;
	public SoundScript s_ClimbDownFall;
	public SoundScript s_BjInLove;
	public SoundScript s_DunDunDun;
	public SoundScript s_DevilFeetKickAir;
	public SoundScript s_DevilRun;
	public SoundScript s_BJRunAway;
	public SoundScript s_ShakeHead;
	public SoundScript s_Bjorn_Start;

	/// <summary>
	/// Fetched in Start; the Level_Gym component on the same object has cloud rotation turned off
	/// there and back on in OnDisable.
	/// </summary>
	Level_GymPublic gymPublic;
	/// <summary>
	/// Taken from the crossfade camera in Awake. BlurFadeIn ramps its blur and blurSpread up, and
	/// 0.3 and 1.0 are the values written back in C02NextPos05Delay and OnDisable.
	/// </summary>
	UnityStandardAssets.ImageEffects.VignetteAndChromaticAberration vignette;

	/// <summary>
	/// Runs before Start and OnDisable, both of which need crossfadeCam and vignette set here.
	/// </summary>
	void Awake()
	{
		crossfadeCam = CameraScript.cameraScript.crossfadeCamera.gameObject;
		vignette = crossfadeCam.GetComponent<UnityStandardAssets.ImageEffects.VignetteAndChromaticAberration>();
	}

	void Start()
	{
		previousTime = Time.time;

		// If the current level has no Level_GymPublic component this is null, and the next line
		// throws.
		gymPublic = GameManager.gameManager.currentLevel.GetComponent<Level_GymPublic>();
		gymPublic.GetComponent<Level_Gym>().rotateClouds = false;

		// Seeds the first shot: pos 1 on the camera rig, then the crossfade camera is snapped onto
		// the rig's transform so the pan starts from that pose.
		cameraPos.GetComponent<Animator>().SetInteger("pos", 1);
		crossfadeCam.transform.position = cameraPos.transform.position;
		crossfadeCam.transform.rotation = cameraPos.transform.rotation;

		// The field of view is set both on the crossfade camera and through CameraScript so the
		// two match; 26.3 and 36.6 are applied the same paired way in later steps.
		crossfadeCam.GetComponent<Camera>().fieldOfView = 16.7f;
		 CameraScript.cameraScript.SetCameraFieldOfView(16.7f);

		// Stopped again by StoryFunctions.StopCamPan in OnDisable.
		StoryFunctions.CamPan(crossfadeCam, cameraPos, 999999, 0.15f, 0.3f);

		// The index order here fixes which dialog character fills which field; a reordered
		// character list would swap them without any error.
		bjorn = GameManager.gameManager.dialogManager.GetCharacterByIndex(0);
		jerome = GameManager.gameManager.dialogManager.GetCharacterByIndex(1);
		coach = GameManager.gameManager.dialogManager.GetCharacterByIndex(2);
		heidi = GameManager.gameManager.dialogManager.GetCharacterByIndex(3);
		poul = GameManager.gameManager.dialogManager.GetCharacterByIndex(4);
		devil = GameManager.gameManager.dialogManager.GetCharacterByIndex(5);

		practiceCharacter1 = GameManager.gameManager.dialogManager.GetCharacterByIndex(6);
		practiceCharacter2 = GameManager.gameManager.dialogManager.GetCharacterByIndex(7);

		// "cutscene" and "character" are set on every animator before any trigger fires, so both
		// parameters already hold their values when "nextClip" is processed.
		bjorn.GetComponent<Animator>().SetInteger("cutscene", 2);
		jerome.GetComponent<Animator>().SetInteger("cutscene", 2);
		coach.GetComponent<Animator>().SetInteger("cutscene", 2);
		heidi.GetComponent<Animator>().SetInteger("cutscene", 2);
		poul.GetComponent<Animator>().SetInteger("cutscene", 2);
		devil.GetComponent<Animator>().SetInteger("cutscene", 2);
		practiceCharacter1.GetComponent<Animator>().SetInteger("cutscene", 2);
		practiceCharacter2.GetComponent<Animator>().SetInteger("cutscene", 2);

		bjorn.GetComponent<Animator>().SetInteger("character", 1);
		jerome.GetComponent<Animator>().SetInteger("character", 2);
		coach.GetComponent<Animator>().SetInteger("character", 3);
		heidi.GetComponent<Animator>().SetInteger("character", 4);
		poul.GetComponent<Animator>().SetInteger("character", 5);
		devil.GetComponent<Animator>().SetInteger("character", 6);
		practiceCharacter1.GetComponent<Animator>().SetInteger("character", 7);
		practiceCharacter2.GetComponent<Animator>().SetInteger("character", 8);

		bjorn.GetComponent<Animator>().SetTrigger("nextClip");
		jerome.GetComponent<Animator>().SetTrigger("nextClip");
		coach.GetComponent<Animator>().SetTrigger("nextClip");
		heidi.GetComponent<Animator>().SetTrigger("nextClip");
		// Only heidi also gets the upper-body trigger, and C02NextPos02Delay and C02NextPos05Delay
		// keep driving her layer 1.
		heidi.GetComponent<Animator>().SetTrigger("nextClipUpperBody");
		poul.GetComponent<Animator>().SetTrigger("nextClip");
		devil.GetComponent<Animator>().SetTrigger("nextClip");
		practiceCharacter1.GetComponent<Animator>().SetTrigger("nextClip");
		practiceCharacter2.GetComponent<Animator>().SetTrigger("nextClip");

		// devil's accessory slot 1 is passed to DialogCharacters; slot 1 is also the accessory the
		// coach steps hide and show on the coach.
		DialogCharacters.dialogCharacters.GiveObject(devil, devil.GetComponent<PlayerVisuals>().currentAccessory[1].gameObject, true, false, string.Empty);
		bjorn.GetComponent<PlayerVisuals>().ForceExpression(BaseAnimator.FacialExpressions.Jolly, false);
		jerome.GetComponent<PlayerVisuals>().ForceExpression(BaseAnimator.FacialExpressions.Supercilious, false);

		// Depth of field starts on bjorn with blur 6; later steps retarget it and lower the blur.
		StoryFunctions.SetDepthOfFieldActive(true);
		StoryFunctions.SetDepthOfFieldBlur(6.0f);
		StoryFunctions.SetDepthOfFieldTarget(bjorn.transform);
		
		// SetTalk gets the same AudioSource that plays this sound, so bjorn's talk animation is
		// tied to it.
		s_Bjorn_Start.PlaySound(0.0f, false);
		bjorn.GetComponent<BaseAnimator>().SetTalk(true, s_Bjorn_Start.GetAudioSource());
	}

	/// <summary>
	/// Runs whenever the component is disabled, including midway through a step, and undoes the
	/// scene changes the steps may have left behind.
	/// </summary>
	void OnDisable()
	{
		StopCoroutine("BlurFadeIn");
		gymPublic.GetComponent<Level_Gym>().rotateClouds = true;
		// Also ends every pending Delay coroutine, so a timed trigger or door call never fires
		// after disable.
		StopAllCoroutines();
		StoryFunctions.StopCamPan();
		// Coach body and head are restored here because C02NextPos13Delay, 15Delay and 17Delay
		// hide them and only the following step shows them again.
		coach.transform.FindChild("HumanBody").GetComponent<SkinnedMeshRenderer>().enabled = true;
		coach.GetComponent<PlayerVisuals>().headObj.transform.parent.gameObject.SetActive(true);
		previousTime = Time.time;

		s_ClimbDown.StopSound();
		s_BjInLove.StopSound();
		s_DevilRun.StopSound();
		s_BJRunAway.StopSound();

		// Reverts the flag set in C02NextPos05Delay.
		bjorn.GetComponent<PlayerVisuals>().skinnedBody.GetComponent<SkinnedMeshRenderer>().updateWhenOffscreen = false;
		// These are the same resting values C02NextPos05Delay writes; BlurFadeIn may have left
		// higher ones.
		vignette.blur = 0.3f;
		vignette.blurSpread = 1.0f;
	}

	public void C02Start()
	{
	}

	/// <summary>
	/// Cuts to the second shot and first character layout, lowers the blur from 6 to 3, and removes
	/// both practice characters.
	/// </summary>
	public void C02NextPos01()
	{
		// Animator.Update with 0.01 evaluates the animator at once, so the new pos applies this
		// frame instead of at the next regular animator pass; almost every step repeats this
		// pairing.
		cameraPos.GetComponent<Animator>().SetInteger("pos", 2);
		cameraPos.GetComponent<Animator>().Update(0.01f);
		
		characterPos.GetComponent<Animator>().SetInteger("pos", 1);
		characterPos.GetComponent<Animator>().Update(0.01f);
		
		StoryFunctions.SetDepthOfFieldBlur(3.0f);

		practiceCharacter1.SetActive(false);
		practiceCharacter2.SetActive(false);
		
		StartCoroutine("C02NextPos01Delay");
		
		previousTime = Time.time;
	}

	//The wide lens shot makes the interpolation reset to middle values for some reason, so this is to force it to the normal values.
	IEnumerator C02NextPos01Delay()
	{
		// The field of view is applied after this frame ends, once the shot change above has been
		// processed.
		yield return new WaitForEndOfFrame();

		crossfadeCam.GetComponent<Camera>().fieldOfView = 26.3f;
		CameraScript.cameraScript.SetCameraFieldOfView(26.3f);
	}

	/// <summary>
	/// Advances only bjorn and jerome by one clip, with no camera change.
	/// </summary>
	public void C02NextPos01_2()
	{
		bjorn.GetComponent<Animator>().SetTrigger("nextClip");
		jerome.GetComponent<Animator>().SetTrigger("nextClip");
	}

	/// <summary>
	/// Focus travels from bjorn to heidi, heidi and poul get moveSpeed 6, and MoveFeet is switched
	/// off for both until the end of C02NextPos05Delay. The gym environment's ForceOpen coroutine
	/// is started on the environment object itself, so this component's StopAllCoroutines does not
	/// stop it.
	/// </summary>
	public void C02NextPos02()
	{
		StoryFunctions.SetDepthOfFieldTargetFrom(bjorn.transform, heidi.transform, 2.0f, 0.0f);
		
		cameraPos.GetComponent<Animator>().SetInteger("pos", 3);
		cameraPos.GetComponent<Animator>().Update(0.01f);
		
		characterPos.GetComponent<Animator>().SetInteger("pos", 2);
		characterPos.GetComponent<Animator>().Update(0.01f);
		
		heidi.GetComponent<Animator>().SetFloat("moveSpeed", 6.0f);
		heidi.transform.parent.GetComponent<MoveFeet>().enabled = false;
		// Disabling a MonoBehaviour does not stop coroutines it already started, so they are
		// stopped explicitly.
		heidi.transform.parent.GetComponent<MoveFeet>().StopAllCoroutines();

		poul.GetComponent<Animator>().SetFloat("moveSpeed", 6.0f);
		poul.transform.parent.GetComponent<MoveFeet>().enabled = false;
		poul.transform.parent.GetComponent<MoveFeet>().StopAllCoroutines();

		((GameManager.gameManager.currentLevel as Level_Gym).environment).StartCoroutine((GameManager.gameManager.currentLevel as Level_Gym).environment.ForceOpen(0.4f, 0.5f));
		
		StartCoroutine("C02NextPos02Delay");
	}

	/// <summary>
	/// Timeline from the step call: layer 1 goes to full weight at once, the upper-body trigger
	/// fires at 0.1 s, bjorn and jerome advance at 0.3 s, and StoryAnimator fades layer 1 out at
	/// 1.3 s.
	/// </summary>
	IEnumerator C02NextPos02Delay()
	{
		heidi.GetComponent<Animator>().SetLayerWeight(1, 1.0f);
		yield return new WaitForSeconds(0.1f);
		heidi.GetComponent<Animator>().SetTrigger("nextClipUpperBody");
		yield return new WaitForSeconds(0.2f);
		bjorn.GetComponent<Animator>().SetTrigger("nextClip");
		jerome.GetComponent<Animator>().SetTrigger("nextClip");
		
		yield return new WaitForSeconds(1.0f);
		heidi.GetComponent<StoryAnimator>().StartCoroutine("FadeOutLayer", 1);
	}

	/// <summary>
	/// The camera cuts here; focus, layout and bjorn's clip follow one frame later in
	/// C02NextPos03Delay.
	/// </summary>
	public void C02NextPos03()
	{
		cameraPos.GetComponent<Animator>().SetInteger("pos", 4);
		cameraPos.GetComponent<Animator>().Update(0.01f);
		StartCoroutine("C02NextPos03Delay");
	}

	IEnumerator C02NextPos03Delay()
	{
		yield return new WaitForEndOfFrame();
		
		StoryFunctions.SetDepthOfFieldTarget(bjorn.transform);
		StoryFunctions.SetDepthOfFieldBlur(3.0f);
		
		characterPos.GetComponent<Animator>().SetInteger("pos", 3);
		characterPos.GetComponent<Animator>().Update(0.01f);

		bjorn.GetComponent<Animator>().SetTrigger("nextClip");
		// Raised to 80 for this stretch and reset to 0 at the start of C02NextPos04; nothing else
		// in this class changes it.
		bjorn.GetComponent<BaseAnimator>().talkMouthMinimum = 80f;

		// jerome advances 10 s after the frame end; starting the next step does not cancel this
		// coroutine, so the trigger still fires even if C02NextPos04 has already run.
		yield return new WaitForSeconds(10);
		
		jerome.GetComponent<Animator>().SetTrigger("nextClip");
	}

	/// <summary>
	/// The musicManager check uses Unity's object truth test, so a missing or destroyed manager
	/// just skips the fade.
	/// </summary>
	public void C02NextPos04()
	{
		if (GameManager.gameManager.musicManager) GameManager.gameManager.musicManager.DialogMusicFadeOut();

		bjorn.GetComponent<BaseAnimator>().talkMouthMinimum = 0f;
		
		cameraPos.GetComponent<Animator>().SetInteger("pos", 5);
		cameraPos.GetComponent<Animator>().Update(0.01f);

		StoryFunctions.SetDepthOfFieldBlurFrom(1.0f, 0.0f, 1f, 0.0f);

		// Creates the love accessory that later steps toggle through its child 3 particles.
		bjornLove = bjorn.GetComponent<PlayerVisuals>().AddAccessory(23, true, false);
		bjornLove.transform.GetChild(3).GetComponent<CustomParticles>().StartParticles();
		
		s_BjInLove.PlaySound(0.0f, false);
		// Started by name so that OnDisable's StopCoroutine("BlurFadeIn"), which only matches
		// string-started coroutines, can end it.
		StartCoroutine("BlurFadeIn");
	}

	/// <summary>
	/// Ramps vignette blur from 0 toward 1.56 and blurSpread toward 3.44 over about half a second
	/// of scaled time. Values are written before t advances, so the first frame writes 0 and the
	/// last write uses a t below 0.5. At t = 0.25, for example, blur is 1.56 * 0.5 = 0.78 and
	/// blurSpread is 1.72, and the loop ends without writing the full targets. The raised values
	/// stay until something writes 0.3 and 1.0 back.
	/// </summary>
	IEnumerator BlurFadeIn()
	{
		float t = 0;
		while (t < 0.5f)
		{
			vignette.blur = 1.56f*(t/0.5f);
			vignette.blurSpread = 3.44f*(t/0.5f);

			// yield return 0 waits one frame, so the Time.deltaTime added after it is that frame's
			// duration.
			yield return 0;
			
			t += Time.deltaTime;
		}
	}

	public void C02NextPos05()
	{
		cameraPos.GetComponent<Animator>().SetInteger("pos", 6);
		cameraPos.GetComponent<Animator>().Update(0.01f);
	
		StartCoroutine("C02NextPos05Delay");
	}

	/// <summary>
	/// Cumulative schedule after the frame end: heidi's upper-body layer fades in at 2.0 s and out
	/// at 4.8 s, and the love effect stops with a scratch at 5.0 s. It returns at 8.0 s, with
	/// particles at 8.5 s, and stops for good with a woosh at 10.5 s, where heidi and poul get
	/// MoveFeet back.
	/// </summary>
	IEnumerator C02NextPos05Delay()
	{
		yield return new WaitForEndOfFrame();
		
		characterPos.GetComponent<Animator>().SetInteger("pos", 4);
		characterPos.GetComponent<Animator>().Update(0.01f);
		
		bjorn.GetComponent<Animator>().SetTrigger("nextClip");
		coach.GetComponent<Animator>().SetTrigger("nextClip");

		// Speed 1 while the love effect plays and about 5 while it is interrupted; poul gets 5.1
		// in the first interruption and 5.0 in the second.
		heidi.GetComponent<Animator>().SetFloat("moveSpeed", 1.0f);
		poul.GetComponent<Animator>().SetFloat("moveSpeed", 1.0f);

		// updateWhenOffscreen makes Unity recompute the skinned mesh bounds every frame, so the
		// body is not culled when its animation carries it outside its stored bounds. C02NextPos06
		// and OnDisable turn it back off.
		bjorn.GetComponent<PlayerVisuals>().skinnedBody.GetComponent<SkinnedMeshRenderer>().updateWhenOffscreen = true;

		yield return new WaitForSeconds(2.0f);
		heidi.GetComponent<Animator>().SetTrigger("nextClipUpperBody");
		heidi.GetComponent<StoryAnimator>().StartCoroutine("FadeInLayer", 1);

		yield return new WaitForSeconds(2.8f);
		heidi.GetComponent<StoryAnimator>().StartCoroutine("FadeOutLayer", 1);

		s_BjInLove.StopSound();
		s_Scratch.PlaySound(0.0f, false);
		yield return new WaitForSeconds(0.2f);
		
		StoryFunctions.SetDepthOfFieldTarget(coach.transform);
		StoryFunctions.SetDepthOfFieldBlurFrom(0.0f, 4.0f, 1.0f, 0.0f);

		bjornLove.transform.GetChild(3).GetComponent<CustomParticles>().StopParticles();

		// Puts the vignette back to resting values, undoing the BlurFadeIn from C02NextPos04,
		// which ended seconds earlier.
		vignette.blur = 0.3f;
		vignette.blurSpread = 1f;
		heidi.GetComponent<Animator>().SetFloat("moveSpeed", 5.0f);
		poul.GetComponent<Animator>().SetFloat("moveSpeed", 5.1f);

		yield return new WaitForSeconds(3.0f);
		
		s_BjInLove.PlaySound(0.0f, false);
		StoryFunctions.SetDepthOfFieldBlurFrom(4.0f, 0.0f, 0.5f, 0.0f);
		// This ramp starts at 8.0 s and ends around 8.5 s, before the reset at 10.5 s. If the
		// waits were shortened so the reset came first, the still-running ramp would overwrite it.
		StartCoroutine("BlurFadeIn");

		yield return new WaitForSeconds(0.5f);
		
		bjornLove.transform.GetChild(3).GetComponent<CustomParticles>().StartParticles();	
		
		heidi.GetComponent<Animator>().SetFloat("moveSpeed", 1.0f);
		poul.GetComponent<Animator>().SetFloat("moveSpeed", 1.0f);
		coach.GetComponent<StoryAnimator>().SetFacialExpression(BaseAnimator.FacialExpressions.Supercilious);

		yield return new WaitForSeconds(2.0f);
		
		s_BjInLove.StopSound();
		s_Woosh.PlaySound(0.0f, false);

		bjornLove.transform.GetChild(3).GetComponent<CustomParticles>().StopParticles();
		
		StoryFunctions.SetDepthOfFieldTarget(coach.transform);
		StoryFunctions.SetDepthOfFieldBlurFrom(0.0f, 4.0f, 1.0f, 0.0f);

		vignette.blur = 0.3f;
		vignette.blurSpread = 1f;
		heidi.GetComponent<Animator>().SetFloat("moveSpeed", 5.0f);
		poul.GetComponent<Animator>().SetFloat("moveSpeed", 5.0f);
		// Re-enables the MoveFeet components disabled in C02NextPos02; the coroutines stopped
		// there are not restarted here.
		heidi.transform.parent.GetComponent<MoveFeet>().enabled = true;
		poul.transform.parent.GetComponent<MoveFeet>().enabled = true;
	}

	public void C02Debug01()
	{
	}

	public void C02Debug02()
	{
	}

	/// <summary>
	/// Turns updateWhenOffscreen off again, shows the window, and brings the love effect back with
	/// its child 2 hidden.
	/// </summary>
	public void C02NextPos06()
	{
		cameraPos.GetComponent<Animator>().SetInteger("pos", 7);
		cameraPos.GetComponent<Animator>().Update(0.01f);

		bjorn.GetComponent<PlayerVisuals>().skinnedBody.GetComponent<SkinnedMeshRenderer>().updateWhenOffscreen = false;
			
		window.SetActive(true);

		bjorn.GetComponent<Animator>().SetTrigger("nextClip");
		
		bjornLove.SetActive(true);
		bjornLove.transform.GetChild(3).GetComponent<CustomParticles>().StartParticles();
		bjornLove.transform.GetChild(2).gameObject.SetActive(false);

		StartCoroutine("C02NextPos06Delay");
	}

	/// <summary>
	/// At 1.0 s the glass sound plays and the rope end gets mass 100 and drag 1. At 1.5 s heidi and
	/// poul advance and ropeBaked becomes active, which C02NextPos07 needs before it triggers the
	/// rope animator.
	/// </summary>
	IEnumerator C02NextPos06Delay()
	{
		yield return new WaitForSeconds(1.0f);
		
		s_GlassBreaking.PlaySound(0.0f, false);
		s_DunDunDun.PlaySound(0.6f, false);

		ropeEnd.GetComponent<Rigidbody>().mass = 100f;
		ropeEnd.GetComponent<Rigidbody>().drag = 1.0f;

		yield return new WaitForSeconds(0.5f);

		poul.GetComponent<Animator>().SetTrigger("nextClip");
		heidi.GetComponent<Animator>().SetTrigger("nextClip");
		ropeBaked.SetActive(true);
	}

	public void C02NextPos07()
	{
		cameraPos.GetComponent<Animator>().SetInteger("pos", 8);
		cameraPos.GetComponent<Animator>().Update(0.01f);

		s_ClimbDown.PlaySound(0.0f, false);

		devil.GetComponent<Animator>().SetTrigger("nextClip");
		ropeBaked.GetComponent<Animator>().SetTrigger("nextClip");

		StartCoroutine("C02NextPos07Delay");
	}

	/// <summary>
	/// Focus moves to devil one frame after the cut, on the new shot.
	/// </summary>
	IEnumerator C02NextPos07Delay()
	{
		yield return new WaitForEndOfFrame();
		StoryFunctions.SetDepthOfFieldTarget(devil.transform);
	}

	public void C02NextPos07_1()
	{
	}

	/// <summary>
	/// Camera pos 9 and character pos 7 are applied in the same frame here, unlike most steps,
	/// which defer the layout to a Delay coroutine.
	/// </summary>
	public void C02NextPos08()
	{
		s_ClimbDown.PlaySound(0.0f, false);
		s_DevilFeetKickAir.PlaySound(2.6f, false);
		jerome.GetComponent<Animator>().SetTrigger("nextClip");

		cameraPos.GetComponent<Animator>().SetInteger("pos", 9);
		cameraPos.GetComponent<Animator>().Update(0.01f);

		devil.GetComponent<Animator>().SetTrigger("nextClip");
		ropeBaked.GetComponent<Animator>().SetTrigger("nextClip");

		poul.GetComponent<Animator>().SetTrigger("nextClip");
		heidi.GetComponent<Animator>().SetTrigger("nextClip");

		characterPos.GetComponent<Animator>().SetInteger("pos", 7);
		characterPos.GetComponent<Animator>().Update(0.01f);
	}

	public void C02NextPos09()
	{
		s_ClimbDownFall.PlaySound(0.0f, false);
		StoryFunctions.CameraShake(0f,0.2f,0.02f);

		cameraPos.GetComponent<Animator>().SetInteger("pos", 10);
		cameraPos.GetComponent<Animator>().Update(0.01f);

		StartCoroutine("C02NextPos09Delay");
	}

	/// <summary>
	/// The oil pool appears one frame after the cut. One second later the baked rope is hidden and
	/// a second cut to pos 11 happens inside this coroutine, along with devil's upper-body layer,
	/// layout 8, and new faces for heidi and poul.
	/// </summary>
	IEnumerator C02NextPos09Delay()
	{
		yield return new WaitForEndOfFrame();
		
		ropeOilPool.SetActive(true);

		yield return new WaitForSeconds(1.0f);
		
		ropeBaked.SetActive(false);
		
		cameraPos.GetComponent<Animator>().SetInteger("pos", 11);
		cameraPos.GetComponent<Animator>().Update(0.01f);

		devil.GetComponent<Animator>().SetTrigger("nextClipUpperBody");
		// FadeInLayer runs on devil's StoryAnimator, so this component's StopAllCoroutines does
		// not stop it.
		devil.GetComponent<StoryAnimator>().StartCoroutine("FadeInLayer", 1);

		characterPos.GetComponent<Animator>().SetInteger("pos", 8);
		characterPos.GetComponent<Animator>().Update(0.01f);
		s_Woosh.PlaySound(0.0f, false);

		heidi.GetComponent<Animator>().SetTrigger("nextClip");
		poul.GetComponent<Animator>().SetTrigger("nextClip");
		devil.GetComponent<Animator>().SetTrigger("nextClip");

		heidi.GetComponent<StoryAnimator>().SetFacialExpression(BaseAnimator.FacialExpressions.Scared);
		poul.GetComponent<StoryAnimator>().SetFacialExpression(BaseAnimator.FacialExpressions.Shamed);
	}

	/// <summary>
	/// jerome turns surprised as the run sound starts, and the gym door closes 2.3 s later.
	/// </summary>
	public void C02NextPos10()
	{
		s_DevilRun.PlaySound(0.0f, false);
		jerome.GetComponent<StoryAnimator>().SetFacialExpression(BaseAnimator.FacialExpressions.Surprised);
		StartCoroutine("C02NextPos10Delay");
	}

	/// <summary>
	/// The current level is cast to Level_Gym; for any other level type the cast yields null and
	/// the door call throws.
	/// </summary>
	IEnumerator C02NextPos10Delay()
	{
		yield return new WaitForSeconds(2.3f);
		(GameManager.gameManager.currentLevel as Level_Gym).CloseDoor();
	}

	/// <summary>
	/// Dialog music restarts here after C02NextPos04 faded it out.
	/// </summary>
	public void C02NextPos11()
	{
		if (GameManager.gameManager.musicManager) GameManager.gameManager.musicManager.PlayDialogMusic(0, 0f);

		cameraPos.GetComponent<Animator>().SetInteger("pos", 12);
		cameraPos.GetComponent<Animator>().Update(0.01f);

		StartCoroutine("C02NextPos11Delay");
	}

	IEnumerator C02NextPos11Delay()
	{
		yield return new WaitForEndOfFrame();
	
		StoryFunctions.SetDepthOfFieldTarget(bjorn.transform);
		StoryFunctions.SetDepthOfFieldBlur(4.0f);

		characterPos.GetComponent<Animator>().SetInteger("pos", 9);
		characterPos.GetComponent<Animator>().Update(0.01f);
	}

	public void C02NextPos12()
	{
		cameraPos.GetComponent<Animator>().SetInteger("pos", 13);
		cameraPos.GetComponent<Animator>().Update(0.01f);

		StartCoroutine("C02NextPos12Delay");
	}

	/// <summary>
	/// Focus is set on coach with blur 2 first, then SetDepthOfFieldTargetFrom moves it from coach
	/// toward jerome; jerome's clip follows 2.3 s later.
	/// </summary>
	IEnumerator C02NextPos12Delay()
	{
		yield return new WaitForEndOfFrame();

		StoryFunctions.SetDepthOfFieldTarget(coach.transform);
		StoryFunctions.SetDepthOfFieldBlur(2.0f);
		StoryFunctions.SetDepthOfFieldTargetFrom(coach.transform, jerome.transform, 1.0f, 1.0f);

		characterPos.GetComponent<Animator>().SetInteger("pos", 10);
		characterPos.GetComponent<Animator>().Update(0.01f);
		coach.GetComponent<Animator>().SetTrigger("nextClip");
		
		yield return new WaitForSeconds(2.3f);
		jerome.GetComponent<Animator>().SetTrigger("nextClip");
	}

	public void C02NextPos13()
	{
		cameraPos.GetComponent<Animator>().SetInteger("pos", 14);
		cameraPos.GetComponent<Animator>().Update(0.01f);

		StartCoroutine("C02NextPos13Delay");
	}

	/// <summary>
	/// From here the coach alternates: hidden in 13, shown in 14, hidden in 15, shown in 16, hidden
	/// in 17 and shown in 18. Skipping a show step leaves the coach hidden until OnDisable, which
	/// restores the body and head but not accessory slot 1.
	/// </summary>
	IEnumerator C02NextPos13Delay()
	{
		yield return new WaitForEndOfFrame();

		characterPos.GetComponent<Animator>().SetInteger("pos", 11);
		characterPos.GetComponent<Animator>().Update(0.01f);

		// The same three parts are always toggled together: the HumanBody renderer, the head
		// object's parent and accessory slot 1.
		coach.transform.FindChild("HumanBody").GetComponent<SkinnedMeshRenderer>().enabled = false;
		coach.GetComponent<PlayerVisuals>().headObj.transform.parent.gameObject.SetActive(false);
		coach.GetComponent<PlayerVisuals>().currentAccessory[1].gameObject.SetActive(false);
	}

	public void C02NextPos14()
	{
		cameraPos.GetComponent<Animator>().SetInteger("pos", 15);
		cameraPos.GetComponent<Animator>().Update(0.01f);

		StartCoroutine("C02NextPos14Delay");
	}

	IEnumerator C02NextPos14Delay()
	{
		yield return new WaitForEndOfFrame();

		StoryFunctions.SetDepthOfFieldTarget(coach.transform);
		StoryFunctions.SetDepthOfFieldBlur(4f);

		characterPos.GetComponent<Animator>().SetInteger("pos", 12);
		characterPos.GetComponent<Animator>().Update(0.01f);

		coach.GetComponent<Animator>().SetTrigger("nextClip");
		jerome.GetComponent<Animator>().SetTrigger("nextClip");

		coach.transform.FindChild("HumanBody").GetComponent<SkinnedMeshRenderer>().enabled = true;
		coach.GetComponent<PlayerVisuals>().headObj.transform.parent.gameObject.SetActive(true);
		coach.GetComponent<PlayerVisuals>().currentAccessory[1].gameObject.SetActive(true);
	}

	public void C02NextPos15()
	{
		cameraPos.GetComponent<Animator>().SetInteger("pos", 16);
		cameraPos.GetComponent<Animator>().Update(0.01f);

		StartCoroutine("C02NextPos15Delay");
	}

	/// <summary>
	/// The wider 36.6 field of view holds for this shot only; C02NextPos16Delay returns to 26.3.
	/// </summary>
	IEnumerator C02NextPos15Delay()
	{
		yield return new WaitForEndOfFrame();

		crossfadeCam.GetComponent<Camera>().fieldOfView = 36.6f;
		CameraScript.cameraScript.SetCameraFieldOfView(36.6f);
		StoryFunctions.SetDepthOfFieldTarget(jerome.transform);
		StoryFunctions.SetDepthOfFieldBlur(4f);

		jerome.GetComponent<Animator>().SetTrigger("nextClip");

		coach.transform.FindChild("HumanBody").GetComponent<SkinnedMeshRenderer>().enabled = false;
		coach.GetComponent<PlayerVisuals>().headObj.transform.parent.gameObject.SetActive(false);
		coach.GetComponent<PlayerVisuals>().currentAccessory[1].gameObject.SetActive(false);
	}

	public void C02NextPos16()
	{
		cameraPos.GetComponent<Animator>().SetInteger("pos", 17);
		cameraPos.GetComponent<Animator>().Update(0.01f);
		StartCoroutine("C02NextPos16Delay");
	}

	
	IEnumerator C02NextPos16Delay()
	{
		yield return new WaitForEndOfFrame();

		StoryFunctions.SetDepthOfFieldTarget(coach.transform);
		StoryFunctions.SetDepthOfFieldBlur(4f);
		crossfadeCam.GetComponent<Camera>().fieldOfView = 26.3f;
		CameraScript.cameraScript.SetCameraFieldOfView(26.3f);
		
		coach.GetComponent<Animator>().SetTrigger("nextClip");

		coach.transform.FindChild("HumanBody").GetComponent<SkinnedMeshRenderer>().enabled = true;
		coach.GetComponent<PlayerVisuals>().headObj.transform.parent.gameObject.SetActive(true);
		coach.GetComponent<PlayerVisuals>().currentAccessory[1].gameObject.SetActive(true);
	}

	public void C02NextPos17()
	{
		cameraPos.GetComponent<Animator>().SetInteger("pos", 18);
		cameraPos.GetComponent<Animator>().Update(0.01f);

		StartCoroutine("C02NextPos17Delay");
	}

	/// <summary>
	/// The particles stop first, and the accessory itself is deactivated 0.2 s later.
	/// </summary>
	IEnumerator C02NextPos17Delay()
	{
		yield return new WaitForEndOfFrame();
		
		StoryFunctions.SetDepthOfFieldTarget(bjorn.transform);

		characterPos.GetComponent<Animator>().SetInteger("pos", 13);
		characterPos.GetComponent<Animator>().Update(0.01f);
		
		bjorn.GetComponent<Animator>().SetTrigger("nextClip");
		s_ShakeHead.PlaySound(0.0f, false);
		
		bjornLove.transform.GetChild(3).GetComponent<CustomParticles>().StopParticles();
		coach.transform.FindChild("HumanBody").GetComponent<SkinnedMeshRenderer>().enabled = false;
		coach.GetComponent<PlayerVisuals>().headObj.transform.parent.gameObject.SetActive(false);
		coach.GetComponent<PlayerVisuals>().currentAccessory[1].gameObject.SetActive(false);

		yield return new WaitForSeconds(0.2f);
		bjornLove.SetActive(false);
	}

	/// <summary>
	/// Both animators are triggered and updated at once so their new clips start this frame.
	/// GetComponentInParent searches each character and its ancestors for MoveFeet, and both get
	/// the same start distance of 21.6.
	/// </summary>
	public void C02NextPos18()
	{
		s_BJRunAway.PlaySound(0.0f, false);
		cameraPos.GetComponent<Animator>().SetInteger("pos", 19);
		cameraPos.GetComponent<Animator>().Update(0.01f);
		
		bjorn.GetComponent<Animator>().SetTrigger("nextClip");
		bjorn.GetComponent<Animator>().Update(0.01f);

		jerome.GetComponent<Animator>().SetTrigger("nextClip");
		jerome.GetComponent<Animator>().Update(0.01f);

		bjorn.GetComponentInParent<MoveFeet>().SetStartDistanceTravelled(21.6f);
		jerome.GetComponentInParent<MoveFeet>().SetStartDistanceTravelled(21.6f);

		StartCoroutine("C02NextPos18Delay");
	}

	/// <summary>
	/// The door opens 1.8 s after the frame end and closes 1.4 s after that, 3.2 s in total.
	/// </summary>
	IEnumerator C02NextPos18Delay()
	{
		yield return new WaitForEndOfFrame();
		
		characterPos.GetComponent<Animator>().SetInteger("pos", 14);
		characterPos.GetComponent<Animator>().Update(0.01f);

		coach.transform.FindChild("HumanBody").GetComponent<SkinnedMeshRenderer>().enabled = true;
		coach.GetComponent<PlayerVisuals>().headObj.transform.parent.gameObject.SetActive(true);
		coach.GetComponent<PlayerVisuals>().currentAccessory[1].gameObject.SetActive(true);

		StoryFunctions.SetDepthOfFieldTarget(coach.transform);
		StoryFunctions.SetDepthOfFieldBlurFrom(4f, 2f, 2f, 0f);

		yield return new WaitForSeconds(1.8f); //depending on when the jerome model starts to become visible. (in real time)
		(GameManager.gameManager.currentLevel as Level_Gym).OpenDoor();

		yield return new WaitForSeconds(1.4f);
		(GameManager.gameManager.currentLevel as Level_Gym).CloseDoor();
	}
}
