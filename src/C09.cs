/*
 * Drives an oil-rig cutscene as a chain of public steps, each moving a camera rig and characters
 * through Animator parameters. Start stages the scene: it sets up the camera and the five dialog
 * characters, hides the whale skeleton, fence, ocean and ships, and hands the captain and first
 * activist their props. Most steps set cameraPos's "pos" integer and force an immediate
 * Animator.Update so the rig jumps at once. Their coroutines then wait for the end of that frame
 * before changing field of view, focus and character clips. The characters, Bjorn's original
 * parent and the wall pieces' original position are kept in fields and restored by later steps or
 * by OnDisable.
 */
using UnityEngine;
using System.Collections;

public class C09 : MonoBehaviour 
{
	public GameObject crossfadeCam;
	public GameObject cameraPos;
	public GameObject characterPos;
	public GameObject oceanTop;
	public GameObject oceanOilTop;
	public GameObject oceanOil;
	public GameObject monocularHole;
	public GameObject whaleExplosion;
	public GameObject whaleVisual;
	public GameObject harpoon;
	public GameObject monocular;
	public GameObject harpoonStatic;
	public GameObject activistClimbPos;
	public GameObject wallPieces;
	public GameObject oilOnHands;
	public GameObject sign;
	public GameObject oilSplash;
	
	/// <summary>
	/// Saved in Start before the wall pieces are moved; restored in C09NextPos04Delay.
	/// </summary>
	private Vector3 wallPiecesOrgPos;
	
	public Transform bjornZero;
	
	public SoundScript s_Throw;
	public SoundScript s_Harpoon;
	public SoundScript s_Pop;
	public SoundScript s_Launch;
	public SoundScript s_FlyBy;
	
	public SoundScript s_DropSpyglass;
	
	public SoundScript s_OilSlide;
	public SoundScript s_OilSplash;
	public SoundScript s_OilRigLanding;
	public SoundScript s_Kick;
	public SoundScript s_Fall;
	
	public SoundScript s_Sailing;
	public SoundScript s_Sailing2;
	
	private float previousTime;
	/// <summary>
	/// Saved in Start; C09NextPos09Delay reparents Bjorn back to it after he has been attached to
	/// bjornZero.
	/// </summary>
	private Transform bjornOrgParent;
	private GameObject bjorn;
	private GameObject jerome;
	private GameObject miguel;
	private GameObject captain;
	private GameObject activist01;
	private GameObject activist02;
	private Level_OilRigPublic oilRigPublic;

	void Awake()
	{
		crossfadeCam = CameraScript.cameraScript.crossfadeCamera.gameObject;
	}
	
	void Start ()
	{
		oilRigPublic = GameManager.gameManager.currentLevel.GetComponent<Level_OilRigPublic>();
		
		previousTime = Time.time;
		
		crossfadeCam.transform.position = cameraPos.transform.position;
		crossfadeCam.transform.rotation = cameraPos.transform.rotation;
		// The camera is placed directly on cameraPos here; later shots move it through cameraPos's
		// Animator.
		crossfadeCam.GetComponent<Camera>().fieldOfView = 24.8f;
		crossfadeCam.GetComponent<Camera>().farClipPlane = 380;
		
		StoryFunctions.SetDepthOfFieldActive(false);
		// A 999999-second pan in effect never ends within the cutscene.
		StoryFunctions.CamPan(crossfadeCam, cameraPos, 999999f, 0.15f, 0.3f);
		
		bjorn = GameManager.gameManager.dialogManager.GetCharacterByIndex(0);
		jerome = GameManager.gameManager.dialogManager.GetCharacterByIndex(1);
		captain = GameManager.gameManager.dialogManager.GetCharacterByIndex(2);
		activist01 = GameManager.gameManager.dialogManager.GetCharacterByIndex(3);
		activist02 = GameManager.gameManager.dialogManager.GetCharacterByIndex(4);
		
		bjorn.GetComponent<Animator>().SetInteger("cutscene", 9);
		jerome.GetComponent<Animator>().SetInteger("cutscene", 9);
		captain.GetComponent<Animator>().SetInteger("cutscene", 9);
		activist01.GetComponent<Animator>().SetInteger("cutscene", 9);
		activist02.GetComponent<Animator>().SetInteger("cutscene", 9);
		
		bjorn.GetComponent<Animator>().SetInteger("character", 1);
		jerome.GetComponent<Animator>().SetInteger("character", 2);
		captain.GetComponent<Animator>().SetInteger("character", 3);
		activist01.GetComponent<Animator>().SetInteger("character", 4);
		activist02.GetComponent<Animator>().SetInteger("character", 5);
		
		// The captain gets cutscene and character values but no trigger here; his first nextClip
		// comes in C09NextPos05Delay.
		bjorn.GetComponent<Animator>().SetTrigger("nextClip");
		jerome.GetComponent<Animator>().SetTrigger("nextClip");
		activist01.GetComponent<Animator>().SetTrigger("nextClip");
		activist02.GetComponent<Animator>().SetTrigger("nextClip");
		
		jerome.GetComponent<StoryAnimator>().SetFacialExpression(BaseAnimator.FacialExpressions.Default);
		bjorn.GetComponent<StoryAnimator>().SetFacialExpression(BaseAnimator.FacialExpressions.Default);
		
		(GameManager.gameManager.currentLevel as Level_OilRig).SetDay(true);
		(GameManager.gameManager.currentLevel as Level_OilRig).ships.transform.gameObject.SetActive(false);
		
		oilRigPublic.whaleSkeleton.SetActive(false);
		
		oilRigPublic.oilrigFence.SetActive(false);
		
		bjornOrgParent = bjorn.transform.parent;
		
		oilRigPublic.ocean.SetActive(false);
		// The ocean's z scale is set to 50 while it is hidden; C09NextPos01Delay shows it again.
		oilRigPublic.ocean.transform.localScale = new Vector3 (oilRigPublic.ocean.transform.localScale.x, oilRigPublic.ocean.transform.localScale.y, 50);
		
		
		StoryFunctions.SetDepthOfFieldTarget(bjorn.transform);
		
		// The captain holds the monocular from the start; C09NextPos05Delay releases it into
		// physics.
		DialogCharacters.dialogCharacters.GiveObject(captain, monocular, true, true);
		
		activist01.GetComponent<PlayerVisuals>().currentAccessory[0].transform.localEulerAngles = Vector3.zero;
		
		wallPiecesOrgPos = wallPieces.transform.localPosition;
		// The wall pieces wait at this fixed local offset until the spyglass shot in
		// C09NextPos04Delay puts them back.
		wallPieces.transform.localPosition = new Vector3(0.27f, 1.77f, 1.18f);
		
		oceanTop.SetActive(true);
		oceanOilTop.SetActive(true);
		
		DialogCharacters.dialogCharacters.GiveObject(activist01, sign, true, true);
	}
	
	void OnDisable()
	{
		// Pending step coroutines are stopped so none of their timed changes run after the cleanup
		// below.
		StopAllCoroutines();
		oilRigPublic.oilrigFence.SetActive(true);
		crossfadeCam.GetComponent<Camera>().farClipPlane = 310;
		
		oilRigPublic.whaleSkeleton.SetActive(false);
		
		bjorn.transform.FindChild("HumanBody").GetComponent<SkinnedMeshRenderer>().enabled = true;
		bjorn.GetComponent<PlayerVisuals>().headObj.transform.parent.gameObject.SetActive(true);
		bjorn.GetComponent<PlayerVisuals>().currentNoneFaceAccesory[0].SetActive(true);
		
		jerome.transform.FindChild("HumanBody").GetComponent<SkinnedMeshRenderer>().enabled = true;
		jerome.GetComponent<PlayerVisuals>().headObj.transform.parent.gameObject.SetActive(true);
		
		oilRigPublic.ocean.SetActive(true);
		// The ocean's z scale is set equal to its y scale, not to the value it had before Start.
		oilRigPublic.ocean.transform.localScale = new Vector3 (oilRigPublic.ocean.transform.localScale.x, oilRigPublic.ocean.transform.localScale.y, oilRigPublic.ocean.transform.localScale.y);
		
		(GameManager.gameManager.currentLevel as Level_OilRig).SetDay(true);
		(GameManager.gameManager.currentLevel as Level_OilRig).ships.transform.gameObject.SetActive(true);
		
		// Props handed to characters or thrown during the cutscene are reparented back under this
		// object, so they don't stay attached to characters or loose in the level.
		monocular.transform.parent = transform;
		harpoon.transform.parent = transform;
		sign.transform.parent = transform;
	}
	
	public void C09Start()
	{
		previousTime = Time.time;
	}
	
	public void C09NextPos01()
	{
		StartCoroutine("C09NextPos01Delay");
		previousTime = Time.time;
	}
	
	/// <summary>
	/// The camera rig is switched to pose 15 and evaluated at once; the rest waits until the end of
	/// the frame, so the changes land with the new camera pose.
	/// </summary>
	IEnumerator C09NextPos01Delay()
	{
		cameraPos.GetComponent<Animator>().SetInteger("pos", 15);
		cameraPos.GetComponent<Animator>().Update(0.01f);
		crossfadeCam.GetComponent<Camera>().fieldOfView = 34;
		
		yield return new WaitForEndOfFrame();
		s_Sailing.PlaySound(0, false);
		StoryFunctions.SetDepthOfFieldTarget(captain.transform);
		
		// The plain ocean surface is swapped for its oily version.
		oilRigPublic.ocean.SetActive(true);
		oceanTop.SetActive(false);
		oceanOil.SetActive(true);
		oceanOilTop.SetActive(false);
		
		bjorn.GetComponent<Animator>().SetTrigger("nextClip");
		// Bjorn's Animator is stepped twice right after the trigger and Jerome's once; this
		// changes how far each has moved when the frame renders.
		bjorn.GetComponent<Animator>().Update(0.01f);
		bjorn.GetComponent<Animator>().Update(0.01f);
		jerome.GetComponent<Animator>().SetTrigger("nextClip");
		jerome.GetComponent<Animator>().Update(0.01f);
	
		yield return new WaitForSeconds(1.5f);
		
		jerome.GetComponent<StoryAnimator>().SetFacialExpression(BaseAnimator.FacialExpressions.Surprised);

		yield return new WaitForSeconds(1.8f);
		
		// About 3.3 seconds in (1.5 + 1.8), the camera rig moves to pose 1 and the characters move
		// to their next position.
		cameraPos.GetComponent<Animator>().SetInteger("pos", 1);
		cameraPos.GetComponent<Animator>().Update(0.01f);
		
		yield return new WaitForEndOfFrame();
		
		crossfadeCam.GetComponent<Camera>().fieldOfView = 38;
		characterPos.GetComponent<Animator>().SetTrigger("nextPos");
		characterPos.GetComponent<Animator>().Update(0.01f);
		bjorn.GetComponent<Animator>().SetTrigger("nextClip");
		jerome.GetComponent<Animator>().SetTrigger("nextClip");
	}
	
	public void C09NextPos02()
	{
		StartCoroutine("C09NextPos02Delay");
		previousTime = Time.time;
	}
	
	IEnumerator C09NextPos02Delay()
	{
		cameraPos.GetComponent<Animator>().SetInteger("pos", 2);
		cameraPos.GetComponent<Animator>().Update(0.01f);
		
		yield return new WaitForEndOfFrame();
		s_Sailing2.PlaySound(0, false);
		crossfadeCam.GetComponent<Camera>().fieldOfView = 34;
		characterPos.GetComponent<Animator>().SetTrigger("nextPos");
		characterPos.GetComponent<Animator>().Update(0.01f);
		StoryFunctions.SetDepthOfFieldTarget(bjorn.transform);
		
		bjorn.GetComponent<Animator>().SetTrigger("nextClip");
		jerome.GetComponent<Animator>().SetTrigger("nextClip");
		
		// Bjorn holds the oil-on-hands object for 3.6 seconds before it is hidden again.
		DialogCharacters.dialogCharacters.GiveObject(bjorn, oilOnHands, true, true);
		oilOnHands.SetActive(true);
		
		yield return new WaitForSeconds(3.6f);
		
		oilOnHands.SetActive(false);
	}
	
	public void C09NextPos03()
	{
	}
	
	public void C09NextPos04()
	{
		// The second sailing loop from C09NextPos02Delay stops when the spyglass view starts.
		s_Sailing2.StopSound();
		
		cameraPos.GetComponent<Animator>().SetInteger("pos", 3);
		cameraPos.GetComponent<Animator>().Update(0.01f);
		
		StartCoroutine("C09NextPos04Delay");
	}
	
	IEnumerator C09NextPos04Delay()
	{
		yield return new WaitForEndOfFrame();
		monocularHole.SetActive(true);
		characterPos.GetComponent<Animator>().SetTrigger("nextPos");
		characterPos.GetComponent<Animator>().Update(0.01f);
		// The narrow 13.5 field of view and the monocular hole frame the shot; it is set on both
		// the crossfade camera and CameraScript.
		crossfadeCam.GetComponent<Camera>().fieldOfView = 13.5f;
		CameraScript.cameraScript.SetCameraFieldOfView(13.5f);
		bjorn.GetComponent<Animator>().SetTrigger("nextClip");
		jerome.GetComponent<Animator>().SetTrigger("nextClip");
		
		// The wall pieces go back to the position saved in Start.
		wallPieces.transform.localPosition = wallPiecesOrgPos;
	}
	
	public void C09NextPos05()
	{
		cameraPos.GetComponent<Animator>().SetInteger("pos", 4);
		cameraPos.GetComponent<Animator>().Update(0.01f);
		
		StartCoroutine("C09NextPos05Delay");
	}
	
	IEnumerator C09NextPos05Delay()
	{
		yield return new WaitForEndOfFrame();
		captain.GetComponent<Animator>().SetTrigger("nextClip");
		StoryFunctions.SetDepthOfFieldTarget(captain.transform);
		// The hole overlay is turned off together with the wider 26.6 field of view, ending the
		// spyglass view.
		monocularHole.SetActive(false);
		
		crossfadeCam.GetComponent<Camera>().fieldOfView = 26.6f;
		CameraScript.cameraScript.SetCameraFieldOfView(26.6f);
		
		yield return new WaitForSeconds(1.23f);
		s_DropSpyglass.PlaySound(0, false);
		// After 1.23 seconds the monocular is reparented off the captain and made non-kinematic,
		// so the force and torque throw it loose.
		monocular.transform.parent = transform;
		monocular.GetComponent<Rigidbody>().isKinematic = false;
		monocular.GetComponent<Rigidbody>().AddForce(new Vector3(80, 200, 6));
		monocular.GetComponent<Rigidbody>().AddTorque(new Vector3(100, -48, 38));
	}
	
	public void C09NextPos06()
	{
		cameraPos.GetComponent<Animator>().SetInteger("pos", 5);
		cameraPos.GetComponent<Animator>().Update(0.01f);
		
		StartCoroutine("C09NextPos06Delay");
	}
	
	IEnumerator C09NextPos06Delay()
	{
		yield return new WaitForEndOfFrame();
		captain.GetComponent<Animator>().SetTrigger("nextClip");
		// Focus is handed from the captain to the first activist; the 1.0 and 0.5 arguments go to
		// StoryFunctions unchanged.
		StoryFunctions.SetDepthOfFieldTargetFrom(captain.transform, activist01.transform, 1.0f, 0.5f);
	}
	
	public void C09NextPos07()
	{
		// Camera pose 4 is reused from C09NextPos05.
		cameraPos.GetComponent<Animator>().SetInteger("pos", 4);
		cameraPos.GetComponent<Animator>().Update(0.01f);
		StartCoroutine("C09NextPos07Delay");
		previousTime = Time.time;
	}
	
	IEnumerator C09NextPos07Delay()
	{
		yield return new WaitForEndOfFrame();
		captain.GetComponent<Animator>().SetTrigger("nextClip");
		StoryFunctions.SetDepthOfFieldTarget(captain.transform);
		
		// The scenery harpoon is swapped for the live one, which goes into the captain's hands.
		harpoonStatic.SetActive(false);
		harpoon.SetActive(true);
		DialogCharacters.dialogCharacters.GiveObject(captain, harpoon, true, false);
	}
	
	public void C09NextPos08()
	{
		StartCoroutine("C09NextPos08Delay");
		previousTime = Time.time;
	}
	
	/// <summary>
	/// Runs the whole harpoon shot in one timeline, about 7.2 seconds in all plus frame waits: the
	/// throw at 1.45 s, a cut to camera pose 7 at 1.85 s, a relaunch at 2.1 s, the whale explosion
	/// at 2.45 s, then the oil-rig landing and the splash.
	/// </summary>
	IEnumerator C09NextPos08Delay()
	{
		characterPos.GetComponent<Animator>().SetTrigger("nextPos");
		characterPos.GetComponent<Animator>().Update(0.01f);
		
		captain.GetComponent<Animator>().SetTrigger("nextClip");
		
		s_Throw.PlaySound(1.65f, false);	
		s_Harpoon.PlaySound(1.8f, false);
		
		yield return new WaitForSeconds(1.45f);
		
		harpoon.GetComponent<Rigidbody>().isKinematic = false;
		// Reparenting to this object's parent frees the harpoon from the captain's hand before
		// physics moves it.
		harpoon.transform.parent = transform.parent;
		harpoon.GetComponent<Rigidbody>().AddRelativeForce(Vector3.forward * 3000);
		
		yield return new WaitForSeconds(0.4f);
		
		cameraPos.GetComponent<Animator>().SetInteger("pos", 7);
		cameraPos.GetComponent<Animator>().Update(0.01f);
		
		yield return new WaitForEndOfFrame();
		
		StoryFunctions.SetDepthOfFieldTarget(bjorn.transform);
		
		characterPos.GetComponent<Animator>().SetTrigger("nextPos");
		characterPos.GetComponent<Animator>().Update(0.01f);
		
		// The harpoon is made kinematic before it is repositioned, so physics doesn't move it
		// during the teleport to the new camera angle. It is then relaunched harder, with 4000
		// instead of 3000.
		harpoon.GetComponent<Rigidbody>().isKinematic = true;
		harpoon.transform.GetChild(0).transform.localEulerAngles = new Vector3(0, 0, 0);
		harpoon.transform.localPosition = new Vector3(-1.16f, -15.76f, -70.87f);
		harpoon.transform.localEulerAngles = new Vector3(29.46598f, 172.2685f, 153.811f);
		
		yield return new WaitForSeconds(0.25f);
		
		harpoon.GetComponent<Rigidbody>().isKinematic = false;
		harpoon.GetComponent<Rigidbody>().AddRelativeForce(Vector3.forward * 4000);
		
		yield return new WaitForSeconds(0.35f);
		
		whaleExplosion.SetActive(true);
		s_Pop.PlaySound(0, false);
		s_Launch.PlaySound(0, false);
		s_FlyBy.PlaySound(0.3f, false);
		
		yield return new WaitForSeconds(0.1f);
		
		// The whale model is hidden 0.1 seconds after the explosion effect starts.
		whaleVisual.SetActive(false);
		
		characterPos.GetComponent<Animator>().SetTrigger("nextPos");
		characterPos.GetComponent<Animator>().Update(0.01f);
		
		bjorn.GetComponent<Animator>().SetTrigger("nextClip");
		jerome.GetComponent<Animator>().SetTrigger("nextClip");
		
		jerome.GetComponent<StoryAnimator>().SetFacialExpression(BaseAnimator.FacialExpressions.Surprised);
		bjorn.GetComponent<StoryAnimator>().SetFacialExpression(BaseAnimator.FacialExpressions.Surprised);
		
		yield return new WaitForSeconds(1.0f);
		
		characterPos.GetComponent<Animator>().SetTrigger("nextPos");
		characterPos.GetComponent<Animator>().Update(0.01f);
		
		cameraPos.GetComponent<Animator>().SetInteger("pos", 8);
		cameraPos.GetComponent<Animator>().Update(0.01f);
		
		yield return new WaitForEndOfFrame();
		s_OilRigLanding.PlaySound(1.7f, false);
		bjorn.GetComponent<Animator>().SetTrigger("nextClip");
		jerome.GetComponent<Animator>().SetTrigger("nextClip");
		captain.GetComponent<Animator>().SetTrigger("nextClip");
		s_OilSlide.PlaySound(3.3f, false);
		s_OilSplash.PlaySound(4.3f, false);
		
		bjorn.GetComponent<StoryAnimator>().SetFacialExpression(BaseAnimator.FacialExpressions.Angry);
		captain.GetComponent<StoryAnimator>().SetFacialExpression(BaseAnimator.FacialExpressions.Confused2);
		
		// Bjorn is pinned to bjornZero at zero local offset for the oil-slide clip;
		// C09NextPos09Delay moves him back.
		bjorn.transform.parent = bjornZero;
		bjorn.transform.localPosition = Vector3.zero;
		bjorn.transform.localEulerAngles = Vector3.zero;
		
		yield return new WaitForSeconds(1.6f);

		// The splash effect is shown 1.6 seconds after the slide clips start and hidden 2 seconds
		// later.
		oilSplash.SetActive(true);

		yield return new WaitForSeconds(2f);
		
		oilSplash.SetActive(false);
	}
	
	public void C09NextPos09()
	{
		cameraPos.GetComponent<Animator>().SetInteger("pos", 12);
		cameraPos.GetComponent<Animator>().Update(0.01f);
		
		StartCoroutine("C09NextPos09Delay");
	}
	
	IEnumerator C09NextPos09Delay()
	{
		yield return new WaitForEndOfFrame();
		// Bjorn returns to the parent saved in Start, at zero local offset.
		bjorn.transform.parent = bjornOrgParent;
		bjorn.transform.localPosition = new Vector3(0, 0, 0);
		bjorn.transform.localEulerAngles = new Vector3(0, 0, 0);

		bjorn.GetComponent<Animator>().SetTrigger("nextClip");
		jerome.GetComponent<Animator>().SetTrigger("nextClip");
		
		activist01.GetComponent<Animator>().SetTrigger("nextClip");
		// The first activist is attached to activistClimbPos with zero local offset, so the climb
		// clip plays from that anchor.
		activist01.transform.parent = activistClimbPos.transform;
		activist01.transform.localEulerAngles = Vector3.zero;
		activist01.transform.localPosition = Vector3.zero;
		
		sign.SetActive(false);
	}
	
	public void C09NextPos10()
	{
		cameraPos.GetComponent<Animator>().SetInteger("pos", 13);
		cameraPos.GetComponent<Animator>().Update(0.01f);
		
		StartCoroutine("C09NextPos10Delay");
	}

	IEnumerator C09NextPos10Delay()
	{

		yield return new WaitForEndOfFrame();
		captain.GetComponent<Animator>().SetTrigger("nextClip");
		s_Kick.PlaySound(1.2f, false);
		s_Fall.PlaySound(1.4f, false);
		jerome.GetComponent<Animator>().SetTrigger("nextClip");
		activist01.GetComponent<Animator>().SetTrigger("nextClip");

		StoryFunctions.SetDepthOfFieldTarget(captain.transform);
	}
	
	public void C09End()
	{
		previousTime = Time.time;
		StartCoroutine("C09EndDelay");
	}
	
	IEnumerator C09EndDelay()
	{
		// After 1.6 seconds the fence, far clip plane and ocean are restored; OnDisable repeats
		// these in case the cutscene ends before this runs.
		yield return new WaitForSeconds(1.6f);

		oilRigPublic.oilrigFence.SetActive(true);
		
		crossfadeCam.GetComponent<Camera>().farClipPlane = 310;
		
		oilRigPublic.ocean.SetActive(true);
	}

}
