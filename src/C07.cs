/*
 * Runs one scripted cutscene. Start moves the shared crossfade camera onto a marker, pulls nine
 * characters from the dialog manager by index and sets their animators, outfits, props and opening
 * sounds. The public C07Start, C07NextPosNN and C07End methods are step handlers that this class
 * never calls itself. Each step pushes the cameraPos animator's "pos" integer or the characterPos
 * "nextPos" trigger, fires character clip triggers and often starts a named coroutine that waits a
 * frame or some seconds. Every step reads the character fields that Start fills, so Start must run
 * first. OnDisable stops pending coroutines and puts back what the cutscene changed.
 */
using UnityEngine;
using System.Collections;

public class C07 : MonoBehaviour {
	/// <summary>
	/// Any inspector value is replaced in Awake by the camera script's crossfade camera.
	/// </summary>
	public GameObject crossfadeCam;
	/// <summary>
	/// Its transform gives the starting camera pose, and its Animator's "pos" integer selects the
	/// shot for each step.
	/// </summary>
	public GameObject cameraPos;
	public GameObject characterPos;
	public GameObject beachToy;
	/// <summary>
	/// Turned on for five seconds by the SandBlast coroutine.
	/// </summary>
	public GameObject sandBlast;
	/// <summary>
	/// Given to miguel in Start; its first child later becomes the follow target in
	/// C07NextPos12Delay.
	/// </summary>
	public GameObject whistleInHandOffset;
	/// <summary>
	/// Given to miguel in Start, then detached and thrown with physics in C07NextPos04Delay.
	/// </summary>
	public GameObject rescueCan;

	public SoundScript s_HighFives;
	public SoundScript s_MiguelJump;
	public SoundScript s_HogWhale;
	public SoundScript s_HogWhale2;
	public SoundScript s_Whistle;
	public SoundScript s_LifeGuardPopIn;
	public SoundScript s_Bjorn_Start;
	public SoundScript s_Jerome_Start;
	public SoundScript s_Misc_Start;
	public SoundScript s_ThrowShield;

	/// <summary>
	/// Filled in Start from dialog manager indices 0 to 8 and used by every later step.
	/// </summary>
	private GameObject bjorn;
	private GameObject jerome;
	private GameObject miguel;
	private GameObject kid;
	private GameObject lifeGuard01;
	private GameObject lifeGuard02;
	private GameObject lifeGuard03;
	private GameObject biker01;
	private GameObject sandy;

	/// <summary>
	/// The kid's original head-parent scale, saved before Start shrinks it and restored in
	/// OnDisable.
	/// </summary>
	private Vector3 kidHead;
	/// <summary>
	/// Null-checked in OnDisable and C07End before the beach bus is turned back on.
	/// </summary>
	private Level_BeachPublic beachPublic;
	
	/// <summary>
	/// Awake runs before Start on this object, so the camera reference is already set when Start
	/// positions it.
	/// </summary>
	void Awake()
	{
		crossfadeCam = CameraScript.cameraScript.crossfadeCamera.gameObject;
	}

	// Use this for initialization
	void Start ()
	{
		beachPublic = GameManager.gameManager.currentLevel.GetComponent<Level_BeachPublic>();

		// The camera snaps to the marker before the pan begins, so the pan starts from the
		// marker's pose instead of wherever the camera last was.
		crossfadeCam.transform.position = cameraPos.transform.position;
		crossfadeCam.transform.rotation = cameraPos.transform.rotation;
		crossfadeCam.GetComponent<Camera>().fieldOfView = 25.7f;
		// The pan keeps running until StopCamPan is called in OnDisable.
		StoryFunctions.CamPan(crossfadeCam, cameraPos, 999999.0f, 0.15f, 0.3f);

		// The indices must match the cast order loaded into the dialog manager; a different order
		// gives every field the wrong character.
		bjorn = GameManager.gameManager.dialogManager.GetCharacterByIndex(0);
		jerome = GameManager.gameManager.dialogManager.GetCharacterByIndex(1);
		miguel = GameManager.gameManager.dialogManager.GetCharacterByIndex(2);
		kid = GameManager.gameManager.dialogManager.GetCharacterByIndex(3);
		lifeGuard01 = GameManager.gameManager.dialogManager.GetCharacterByIndex(4);
		lifeGuard02 = GameManager.gameManager.dialogManager.GetCharacterByIndex(5);
		lifeGuard03 = GameManager.gameManager.dialogManager.GetCharacterByIndex(6);
		biker01 = GameManager.gameManager.dialogManager.GetCharacterByIndex(7);
		sandy = GameManager.gameManager.dialogManager.GetCharacterByIndex(8);

		// Every animator gets cutscene 7 and then its own character id from 1 to 9 before
		// "nextClip" fires, so the transition taken on the trigger can already see both integers.
		bjorn.GetComponent<Animator>().SetInteger("cutscene",7);
		jerome.GetComponent<Animator>().SetInteger("cutscene",7);
		miguel.GetComponent<Animator>().SetInteger("cutscene",7);
		kid.GetComponent<Animator>().SetInteger("cutscene",7);
		lifeGuard01.GetComponent<Animator>().SetInteger("cutscene",7);
		lifeGuard02.GetComponent<Animator>().SetInteger("cutscene",7);
		lifeGuard03.GetComponent<Animator>().SetInteger("cutscene",7);
		biker01.GetComponent<Animator>().SetInteger("cutscene",7);
		sandy.GetComponent<Animator>().SetInteger("cutscene",7);
		
		bjorn.GetComponent<Animator>().SetInteger("character",1);
		jerome.GetComponent<Animator>().SetInteger("character",2);
		miguel.GetComponent<Animator>().SetInteger("character",3);
		kid.GetComponent<Animator>().SetInteger("character",4);
		lifeGuard01.GetComponent<Animator>().SetInteger("character",5);
		lifeGuard02.GetComponent<Animator>().SetInteger("character",6);
		lifeGuard03.GetComponent<Animator>().SetInteger("character",7);
		biker01.GetComponent<Animator>().SetInteger("character",8);
		sandy.GetComponent<Animator>().SetInteger("character",9);
		
		bjorn.GetComponent<Animator>().SetTrigger("nextClip");
		jerome.GetComponent<Animator>().SetTrigger("nextClip");
		miguel.GetComponent<Animator>().SetTrigger("nextClip");
		kid.GetComponent<Animator>().SetTrigger("nextClip");
		lifeGuard01.GetComponent<Animator>().SetTrigger("nextClip");
		lifeGuard02.GetComponent<Animator>().SetTrigger("nextClip");
		lifeGuard03.GetComponent<Animator>().SetTrigger("nextClip");
		biker01.GetComponent<Animator>().SetTrigger("nextClip");
		sandy.GetComponent<Animator>().SetTrigger("nextClip");

		kid.GetComponent<PlayerVisuals>().SetSwimSuit(true,-1);
		// The scale is saved before it is overwritten with a uniform 0.55, so OnDisable can
		// restore the true value.
		kidHead = kid.GetComponent<PlayerVisuals>().head.transform.parent.localScale;
		kid.GetComponent<PlayerVisuals>().head.transform.parent.localScale = new Vector3(.55f,.55f,.55f);

		bjorn.GetComponent<PlayerVisuals>().SetSwimSuit(true,0);
		bjorn.GetComponent<PlayerVisuals>().ForceDeactivateNonFaceAccessory();
		jerome.GetComponent<PlayerVisuals>().SetSwimSuit(true,0);

		miguel.GetComponent<PlayerVisuals>().SetSwimSuit(true,-1);
		DialogCharacters.dialogCharacters.GiveObject( jerome, beachToy, true, true, string.Empty );

		bjorn.GetComponent<StoryAnimator>().SetFacialExpression(BaseAnimator.FacialExpressions.Jolly);
		jerome.GetComponent<StoryAnimator>().SetFacialExpression(BaseAnimator.FacialExpressions.Jolly);

		// Setting layer 1 to full weight lets the upper-body trigger play on that layer while the
		// base layer moves at moveSpeed. The same setup is used for sandy below.
		biker01.GetComponent<Animator>().SetLayerWeight(1, 1);
		biker01.GetComponent<Animator>().SetTrigger("nextClipUpperBody");
		biker01.GetComponent<Animator>().SetFloat("moveSpeed", 2.9f);

		sandy.GetComponent<Animator>().SetLayerWeight(1,1);
		sandy.GetComponent<Animator>().SetTrigger("nextClipUpperBody");
		sandy.GetComponent<Animator>().SetFloat("moveSpeed",2.3f);

		kid.GetComponent<Animator>().SetFloat("moveSpeed", 6.0f);

		// The bus stays hidden for the cutscene and is turned back on in C07End or OnDisable.
		beachPublic.beachBus.SetActive(false);

		// Depth of field starts on with blur 4, focused on bjorn. Later steps move the focus
		// between characters.
		StoryFunctions.SetDepthOfFieldActive(true);
		StoryFunctions.SetDepthOfFieldBlur(4.0f);
		StoryFunctions.SetDepthOfFieldTarget(bjorn.transform);

		// Both props go to miguel now because later steps use them: the can is thrown and the
		// offset's child becomes the whistle's target.
		DialogCharacters.dialogCharacters.GiveObject(miguel, whistleInHandOffset, true, false, string.Empty);
		DialogCharacters.dialogCharacters.GiveObject(miguel, rescueCan, true, false, string.Empty);

		s_Bjorn_Start.PlaySound(0.0f);
		s_Jerome_Start.PlaySound(0.0f);
		s_Misc_Start.PlaySound(0.0f);

		// Talking is tied to the same audio sources that were just started, so the two characters
		// talk along with their clips.
		bjorn.GetComponent<BaseAnimator>().SetTalk(true, s_Bjorn_Start.GetAudioSource());
		jerome.GetComponent<BaseAnimator>().SetTalk(true,s_Jerome_Start.GetAudioSource());
	}

	void OnDisable()
	{
		// Stopping the coroutines first means no pending step can hide characters or change props
		// after the restores below have run.
		StopAllCoroutines();
		
		StoryFunctions.StopCamPan();

		kid.GetComponent<PlayerVisuals>().head.transform.parent.localScale = kidHead;

		//recover bjorn
		bjorn.transform.FindChild("HumanBody").GetComponent<SkinnedMeshRenderer>().enabled = true;
		bjorn.GetComponent<PlayerVisuals>().headObj.transform.parent.gameObject.SetActive(true);
		
		//recover jerome
		jerome.transform.FindChild("HumanBody").GetComponent<SkinnedMeshRenderer>().enabled = true;
		jerome.GetComponent<PlayerVisuals>().headObj.transform.parent.gameObject.SetActive(true);

		if(beachPublic)
		{
			beachPublic.beachBus.SetActive(true);
		}

		s_MiguelJump.StopSound();
		s_Whistle.StopSound();
		s_Bjorn_Start.StopSound();
		s_Jerome_Start.StopSound();
		s_Misc_Start.StopSound();
	}

	public void C07Start()
	{
		s_HighFives.PlaySound(0.2f);
	}

	public void C07NextPos01()
	{
		// The coroutine is started by name, so it belongs to this component and StopAllCoroutines
		// in OnDisable ends it.
		StartCoroutine("C07NextPos01Delay");
	}

	IEnumerator C07NextPos01Delay()
	{
		cameraPos.GetComponent<Animator>().SetInteger("pos", 2);
		// Animator.Update forces the animator to take the new "pos" value at once instead of on
		// its next normal update. The end-of-frame wait then puts the character move after the
		// camera change.
		cameraPos.GetComponent<Animator>().Update(0.01f);

		yield return new WaitForEndOfFrame();

		characterPos.GetComponent<Animator>().SetTrigger("nextPos");
		characterPos.GetComponent<Animator>().Update(0.01f);

		bjorn.GetComponent<Animator>().SetTrigger("nextClip");
		jerome.GetComponent<Animator>().SetTrigger("nextClip");

		// Focus moves from bjorn to miguel.
		StoryFunctions.SetDepthOfFieldTargetFrom(bjorn.transform, miguel.transform, 1.0f, 0.0f);
	}

	/// <summary>
	/// Unlike most steps, characters and camera change in the same call, with no frame wait between
	/// them.
	/// </summary>
	public void C07NextPos01_1()
	{
		miguel.GetComponent<Animator>().SetTrigger("nextClip");
		characterPos.GetComponent<Animator>().SetTrigger("nextPos");
		characterPos.GetComponent<Animator>().Update(0.01f);

		cameraPos.GetComponent<Animator>().SetInteger("pos", 8);
		cameraPos.GetComponent<Animator>().Update(0.01f);
	}

	public void C07NextPos02()
	{
		s_MiguelJump.PlaySound(1.3f);

		miguel.GetComponent<Animator>().SetTrigger("nextClip");

		cameraPos.GetComponent<Animator>().SetInteger("pos", 3);
		// Besides pos 3, this step also fires the "once" trigger on the camera animator.
		cameraPos.GetComponent<Animator>().SetTrigger("once");
		cameraPos.GetComponent<Animator>().Update(0.01f);

		characterPos.GetComponent<Animator>().SetTrigger("nextPos");
		characterPos.GetComponent<Animator>().Update(0.01f);

		// Blur rises from 4 to 6 while miguel jumps.
		StoryFunctions.SetDepthOfFieldBlurFrom(4.0f,6.0f,1.0f,2.0f);


		// Runs alongside later steps: 2 s after this call the sand effect appears with a camera
		// shake and stays for 5 s, so it ends 7 s after the step.
		StartCoroutine("SandBlast");
	}

	IEnumerator SandBlast()
	{
		yield return new WaitForSeconds(2.0f);

		sandBlast.SetActive(true);
		StoryFunctions.CameraShake(0.0f,0.5f,0.1f);

		yield return new WaitForSeconds(5.0f);

		sandBlast.SetActive(false);
	}

	public void C07NextPos03()
	{
		cameraPos.GetComponent<Animator>().SetInteger("pos", 4);
		cameraPos.GetComponent<Animator>().Update(0.01f);
		// The camera switches now; focus, characters and clips follow at the end of the frame.
		StartCoroutine("C07NextPos03Delay");
	}

	IEnumerator C07NextPos03Delay()
	{
		yield return new WaitForEndOfFrame();

		StoryFunctions.SetDepthOfFieldBlur(4.0f);
		StoryFunctions.SetDepthOfFieldTarget(jerome.transform);
		
		characterPos.GetComponent<Animator>().SetTrigger("nextPos");
		characterPos.GetComponent<Animator>().Update(0.01f);

		miguel.GetComponent<Animator>().SetTrigger("nextClip");
		miguel.GetComponent<Animator>().SetTrigger("nextClipUpperBody");
		miguel.GetComponent<Animator>().SetFloat("moveSpeed", 4.0f);
		// FadeInLayer runs on miguel's StoryAnimator, so it belongs to that component and is not
		// stopped by this class's StopAllCoroutines. FadeOutLayer in C07NextPos06Delay reverses
		// it.
		miguel.GetComponent<StoryAnimator>().StartCoroutine("FadeInLayer", 1);

		bjorn.GetComponent<Animator>().SetTrigger("nextClip");
		jerome.GetComponent<Animator>().SetTrigger("nextClip");

	}

	public void C07NextPos04()
	{
		StoryFunctions.SetDepthOfFieldTargetFrom(jerome.transform,miguel.transform,1.0f,0.0f);

		// A moveSpeed of 0 stops miguel's walk while the upper-body layer plays the throw.
		miguel.GetComponent<Animator>().SetFloat("moveSpeed",0.0f);
		miguel.GetComponent<Animator>().SetTrigger("nextClipUpperBody");

		StartCoroutine("C07NextPos04Delay");
	}

	IEnumerator C07NextPos04Delay()
	{
		yield return new WaitForSeconds(0.5f);

		s_ThrowShield.PlaySound(0.0f);

		// Moving the can under this object frees it from miguel's hand; turning off isKinematic
		// lets the force and torque below move it through physics.
		rescueCan.transform.parent = this.transform;
		rescueCan.GetComponent<Rigidbody>().isKinematic = false;
		rescueCan.GetComponent<Rigidbody>().AddForce(new Vector3(-80.0f,200.0f,-600.0f));
		rescueCan.GetComponent<Rigidbody>().AddTorque(new Vector3(100.0f,-48.0f,38.0f));

		yield return new WaitForSeconds(0.5f);
		
		// The expression starts 1 s after C07NextPos04, half a second after the throw.
		StoryFunctions.SetExpression(miguel.GetComponent<BaseAnimator>(), BaseAnimator.FacialExpressions.Annoyed, 0.5f);


	}

	public void C07NextPos05()
	{
		StoryFunctions.SetDepthOfFieldTargetFrom(miguel.transform,bjorn.transform,1.0f,0.0f);

		bjorn.GetComponent<Animator>().SetTrigger("nextClip");
		
		cameraPos.GetComponent<Animator>().SetInteger("pos", 4);
		cameraPos.GetComponent<Animator>().Update(0.01f);

		StartCoroutine("C07NextPos05Delay");
	}

	/// <summary>
	/// One second into this step the can is made kinematic again, so physics stops moving it and it
	/// stays where it has landed.
	/// </summary>
	IEnumerator C07NextPos05Delay()
	{
		yield return new WaitForSeconds(1.0f);

		miguel.GetComponent<Animator>().SetTrigger("nextClipUpperBody");

		rescueCan.GetComponent<Rigidbody>().isKinematic = true;
	}

	/// <summary>
	/// Shot 6 with heavier blur, 6 instead of 4.
	/// </summary>
	public void C07NextPos05_1()
	{
		cameraPos.GetComponent<Animator>().SetInteger("pos", 6);
		cameraPos.GetComponent<Animator>().Update(0.01f);

		StoryFunctions.SetDepthOfFieldBlur(6.0f);
	}

	public void C07NextPos06()
	{
		cameraPos.GetComponent<Animator>().SetInteger("pos", 5);
		cameraPos.GetComponent<Animator>().Update(0.01f);

		StartCoroutine("C07NextPos06Delay");
	}

	/// <summary>
	/// Bjorn and jerome are hidden here and shown again in C07NextPos07Delay. The same pattern
	/// repeats: C07NextPos09 hides them, C07NextPos10 shows them, C07NextPos12 hides them, and
	/// OnDisable shows them.
	/// </summary>
	IEnumerator C07NextPos06Delay()
	{
		yield return new WaitForEndOfFrame();
		
		StoryFunctions.SetDepthOfFieldTarget(miguel.transform);

		bjorn.transform.FindChild("HumanBody").GetComponent<SkinnedMeshRenderer>().enabled = false;
		bjorn.GetComponent<PlayerVisuals>().headObj.transform.parent.gameObject.SetActive(false);
		jerome.transform.FindChild("HumanBody").GetComponent<SkinnedMeshRenderer>().enabled = false;
		jerome.GetComponent<PlayerVisuals>().headObj.transform.parent.gameObject.SetActive(false);

		yield return new WaitForSeconds(0.5f);

		miguel.GetComponent<Animator>().SetTrigger("nextClip");
		// Fades out the layer 1 that C07NextPos03Delay faded in.
		miguel.GetComponent<StoryAnimator>().StartCoroutine("FadeOutLayer", 1);
	}

	public void C07NextPos07()
	{
		cameraPos.GetComponent<Animator>().SetInteger("pos", 6);
		cameraPos.GetComponent<Animator>().Update(0.01f);

		StartCoroutine("C07NextPos07Delay");
	}

	IEnumerator C07NextPos07Delay()
	{
		yield return new WaitForEndOfFrame();

		bjorn.GetComponent<Animator>().SetTrigger("nextClip");
		StoryFunctions.SetDepthOfFieldTarget(bjorn.transform);

		bjorn.transform.FindChild("HumanBody").GetComponent<SkinnedMeshRenderer>().enabled = true;
		bjorn.GetComponent<PlayerVisuals>().headObj.transform.parent.gameObject.SetActive(true);
		jerome.transform.FindChild("HumanBody").GetComponent<SkinnedMeshRenderer>().enabled = true;
		jerome.GetComponent<PlayerVisuals>().headObj.transform.parent.gameObject.SetActive(true);

		// Jerome turns angry 3 s after the shot change.
		yield return new WaitForSeconds(3.0f);

		jerome.GetComponent<Animator>().SetTrigger("nextClip");
		StoryFunctions.SetExpression(jerome.GetComponent<BaseAnimator>(), BaseAnimator.FacialExpressions.Angry, 0.5f);
	}

	/// <summary>
	/// The body is empty, so calling this step changes nothing.
	/// </summary>
	public void C07NextPos08()
	{

	}

	/// <summary>
	/// Uses the same shot 9 as C07NextPos12.
	/// </summary>
	public void C07NextPos09()
	{
		cameraPos.GetComponent<Animator>().SetInteger("pos", 9);
		cameraPos.GetComponent<Animator>().Update(0.01f);

		StartCoroutine("C07NextPos09Delay");
	}

	IEnumerator C07NextPos09Delay()
	{
		yield return new WaitForEndOfFrame();
	
		StoryFunctions.SetDepthOfFieldTarget(miguel.transform);

		miguel.GetComponent<Animator>().SetTrigger("nextClip");

		bjorn.transform.FindChild("HumanBody").GetComponent<SkinnedMeshRenderer>().enabled = false;
		bjorn.GetComponent<PlayerVisuals>().headObj.transform.parent.gameObject.SetActive(false);
		jerome.transform.FindChild("HumanBody").GetComponent<SkinnedMeshRenderer>().enabled = false;
		jerome.GetComponent<PlayerVisuals>().headObj.transform.parent.gameObject.SetActive(false);
	}

	public void C07NextPos10()
	{
		cameraPos.GetComponent<Animator>().SetInteger("pos", 7);
		cameraPos.GetComponent<Animator>().Update(0.01f);

		StartCoroutine("C07NextPos10Delay");
	}

	/// <summary>
	/// After the frame wait, the sound, the reappearance of bjorn and jerome and the next character
	/// position all start in the same frame.
	/// </summary>
	IEnumerator C07NextPos10Delay()
	{
		yield return new WaitForEndOfFrame();

		s_HogWhale.PlaySound(0.0f);

		bjorn.transform.FindChild("HumanBody").GetComponent<SkinnedMeshRenderer>().enabled = true;
		bjorn.GetComponent<PlayerVisuals>().headObj.transform.parent.gameObject.SetActive(true);
		jerome.transform.FindChild("HumanBody").GetComponent<SkinnedMeshRenderer>().enabled = true;
		jerome.GetComponent<PlayerVisuals>().headObj.transform.parent.gameObject.SetActive(true);
		
		characterPos.GetComponent<Animator>().SetTrigger("nextPos");
		characterPos.GetComponent<Animator>().Update(0.01f);

		bjorn.GetComponent<Animator>().SetTrigger("nextClip");
		jerome.GetComponent<Animator>().SetTrigger("nextClip");
		miguel.GetComponent<Animator>().SetTrigger("nextClip");
	}

	public void C07NextPos11()
	{
		StartCoroutine("C07NextPos11Delay");
	}

	/// <summary>
	/// The 2.4 s wait puts the angry faces after the second sound has started.
	/// </summary>
	IEnumerator C07NextPos11Delay()
	{
		s_HogWhale2.PlaySound(1.0f);

		yield return new WaitForSeconds(2.4f);

		StoryFunctions.SetExpression(bjorn.GetComponent<BaseAnimator>(), BaseAnimator.FacialExpressions.Angry, 0.1f);
		StoryFunctions.SetExpression(jerome.GetComponent<BaseAnimator>(), BaseAnimator.FacialExpressions.Angry, 0.1f);

		// The 0.11 s wait is just longer than the 0.1 s given to SetExpression, so blend shape 14
		// is written after that duration has passed. Unity blend shape weights run from 0 to 100,
		// so 100 is full weight.
		yield return new WaitForSeconds(0.11f);

		bjorn.GetComponent<PlayerVisuals>().face.GetComponent<SkinnedMeshRenderer>().SetBlendShapeWeight(14,100.0f);
		jerome.GetComponent<PlayerVisuals>().face.GetComponent<SkinnedMeshRenderer>().SetBlendShapeWeight(14,100.0f);

	}

	public void C07NextPos12()
	{
		cameraPos.GetComponent<Animator>().SetInteger("pos", 9);
		cameraPos.GetComponent<Animator>().Update(0.01f);
		
		StartCoroutine("C07NextPos12Delay");
	}

	/// <summary>
	/// Timeline from the frame end: at 1.6 s miguel begins turning angry over 1.5 s, at 3.3 s the
	/// follow target changes, at 3.6 s the whistle sounds and the blur drops from 6 to 1, and at
	/// 4.2 s the pop-in sound plays with the next character position.
	/// </summary>
	IEnumerator C07NextPos12Delay()
	{
		yield return new WaitForEndOfFrame();

		miguel.GetComponent<Animator>().SetTrigger("nextClip");
		jerome.GetComponent<Animator>().SetTrigger("nextClip");

		bjorn.transform.FindChild("HumanBody").GetComponent<SkinnedMeshRenderer>().enabled = false;
		bjorn.GetComponent<PlayerVisuals>().headObj.transform.parent.gameObject.SetActive(false);
		jerome.transform.FindChild("HumanBody").GetComponent<SkinnedMeshRenderer>().enabled = false;
		jerome.GetComponent<PlayerVisuals>().headObj.transform.parent.gameObject.SetActive(false);

		yield return new WaitForSeconds(1.6f);

		StoryFunctions.SetExpression(miguel.GetComponent<BaseAnimator>(), BaseAnimator.FacialExpressions.Angry, 1.5f);

		yield return new WaitForSeconds(1.7f);

		// Depends on the accessory hierarchy: slot 1 must exist, with a FollowTransform on its
		// second child, and the offset object needs at least one child.
		miguel.GetComponent<PlayerVisuals>().currentAccessory[1].transform.GetChild(1).GetComponent<FollowTransform>().target = whistleInHandOffset.transform.GetChild(0);
		
		yield return new WaitForSeconds(0.3f);

		s_Whistle.PlaySound(0.0f);

		// Stays at full weight until C07EndDelay sets it back to 0.
		miguel.GetComponent<PlayerVisuals>().face.GetComponent<SkinnedMeshRenderer>().SetBlendShapeWeight(14,100.0f);

		StoryFunctions.SetDepthOfFieldBlurFrom(6.0f,1.0f,1.0f,0.0f);

		yield return new WaitForSeconds(0.6f);

		s_LifeGuardPopIn.PlaySound(0.0f);

		characterPos.GetComponent<Animator>().SetTrigger("nextPos");
		characterPos.GetComponent<Animator>().Update(0.01f);
	}

	public void C07End()
	{
		// The same re-enable is in OnDisable, so the bus returns whether or not this step runs.
		if(beachPublic)
		{
			beachPublic.beachBus.SetActive(true);
		}

		StartCoroutine("C07EndDelay");
	}

	IEnumerator C07EndDelay()
	{
		// Resets miguel's blend shape 14, which C07NextPos12Delay set, 1.6 s after the end step.
		yield return new WaitForSeconds(1.6f);

		miguel.GetComponent<PlayerVisuals>().face.GetComponent<SkinnedMeshRenderer>().SetBlendShapeWeight(14,0.0f);
	}
}
