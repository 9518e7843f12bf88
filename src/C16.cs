/*
 * Drives a cutscene for three characters, indices 0 to 2 of the dialog manager, advanced from
 * outside through C16Start, C16NextPos01 to 05 and C16End. Start takes the shared crossfade camera
 * and the characters, and sets their animator cutscene and character numbers, facial expressions
 * and depth of field. OnDisable stops everything and restores the clip distance and miguel's
 * animator layer, body, head and accessories. Each entry point either acts at once or starts a
 * named coroutine that times camera positions, animator triggers, expressions and focus changes
 * with fixed waits. When cigaret is set, a mouth piece is attached to miguel, later thrown off
 * with physics, and returned under this object on disable.
 */
using UnityEngine;
using System.Collections;

public class C16 : MonoBehaviour {
	
	/// <summary>
	/// Overwritten in Awake with the shared crossfade camera.
	/// </summary>
	public GameObject crossfadeCam;
	public GameObject cameraPos;
	public GameObject characterPos;
	public GameObject lockerDoorDynamic;
	public GameObject miguelMouthPiece;
	
	public GameObject highFivePosB;
	public GameObject highFivePosJ;
	public GameObject highFivePosM;
	
	public GameObject dofTarget01;
	public GameObject dofTarget02;
	
	private float previousTime;
	
	private GameObject bjorn;
	private GameObject jerome;
	private GameObject devil;
	private GameObject miguel;
	private GameObject heidi;
	private GameObject poul;

	//SoundScripts
	public SoundScript	s_HighFive;
	public SoundScript	s_CrowdAmbience;

	/// <summary>
	/// Gates every mouth piece step in Start, C16NextPos03Delay and OnDisable.
	/// </summary>
	private bool cigaret;
	
	void Awake(){
		crossfadeCam = CameraScript.cameraScript.crossfadeCamera.gameObject;
	}
	
	// Use this for initialization
	void Start () {
		// Crowd ambience starts here and is stopped by C16StartDelay 1.678 s after C16Start.
		s_CrowdAmbience.PlaySound();
		
		this.previousTime = Time.time;
		StoryFunctions.CamPan(this.crossfadeCam, this.cameraPos, 999999.0f, .1f, .1f);
		this.crossfadeCam.GetComponent<Camera>().farClipPlane = 380.0f;
		
		//Get Players
		this.bjorn = GameManager.gameManager.dialogManager.GetCharacterByIndex(0);
		this.jerome = GameManager.gameManager.dialogManager.GetCharacterByIndex(1);
		this.miguel = GameManager.gameManager.dialogManager.GetCharacterByIndex(2);

		//Change Animator and Set Dialog
		this.bjorn.GetComponent<Animator>().SetInteger("cutscene", 16);
		this.jerome.GetComponent<Animator>().SetInteger("cutscene", 16);
		this.miguel.GetComponent<Animator>().SetInteger("cutscene", 16);

		this.bjorn.GetComponent<Animator>().SetInteger("character", 1);
		this.jerome.GetComponent<Animator>().SetInteger("character", 2);
		this.miguel.GetComponent<Animator>().SetInteger("character", 3);

		this.bjorn.GetComponent<StoryAnimator>().SetFacialExpression(BaseAnimator.FacialExpressions.Normal);
		this.jerome.GetComponent<StoryAnimator>().SetFacialExpression(BaseAnimator.FacialExpressions.Jolly);
		
		if(this.cigaret){
			// The mouth piece goes under the parent of miguel's accessory slot 0 with a fixed
			// local position, rotation (270, 90, 0) and uniform scale, and slot 0 is hidden so the
			// piece takes its place.
			this.miguelMouthPiece.transform.parent = this.miguel.GetComponent<PlayerVisuals>().currentAccessory[0].transform.parent;
			this.miguelMouthPiece.transform.localPosition = new Vector3(-0.06894393f, -0.01555302f, 0.0f);
			this.miguelMouthPiece.transform.localEulerAngles = new Vector3(270.0f, 90.0f, 0.0f);
			this.miguelMouthPiece.transform.localScale = new Vector3(0.4513644f, 0.4513644f, 0.4513644f);
			this.miguel.GetComponent<PlayerVisuals>().currentAccessory[0].gameObject.SetActive(false);
		}
		
		StoryFunctions.SetDepthOfFieldActive(true);
		StoryFunctions.SetDepthOfFieldBlur(2.0f);
		StoryFunctions.SetDepthOfFieldTarget(this.dofTarget01.transform);
	}
	
	/// <summary>
	/// Assumes Start ran, since it uses miguel; it shows both accessory slots and the body whether
	/// or not C16End did.
	/// </summary>
	void OnDisable(){
		StopAllCoroutines();
		StoryFunctions.StopCamPan();
		this.crossfadeCam.GetComponent<Camera>().farClipPlane = 310.0f;
		// Drops the upper-body layer that C16NextPos03Delay set to full weight.
		this.miguel.GetComponent<Animator>().SetLayerWeight(1, 0.0f);
		this.miguel.transform.FindChild("HumanBody").GetComponent<SkinnedMeshRenderer>().enabled = true;
		this.miguel.GetComponent<PlayerVisuals>().headObj.transform.parent.gameObject.SetActive(true);
		this.miguel.GetComponent<PlayerVisuals>().currentAccessory[0].gameObject.SetActive(true);
		this.miguel.GetComponent<PlayerVisuals>().currentAccessory[1].gameObject.SetActive(true);
		
		if(this.cigaret){
			this.miguelMouthPiece.transform.parent = this.transform;
		}
	}
	
	public void C16Start(){
		StartCoroutine("C16StartDelay");
	}
	
	/// <summary>
	/// Timeline from C16Start: at 1.678 s the crowd stops and the camera goes to pos 2. At frame
	/// end, focus pulls from dofTarget02 to bjorn and the locker door closes. At 5.178 s the camera
	/// goes to pos 3 and both faces turn jolly.
	/// </summary>
	private IEnumerator C16StartDelay(){
		yield return new WaitForSeconds(1.678f);
		s_CrowdAmbience.StopSound();
		this.cameraPos.GetComponent<Animator>().SetInteger("pos", 2);
		this.cameraPos.GetComponent<Animator>().Update(.01f);
		yield return new WaitForEndOfFrame();
		
		StoryFunctions.SetDepthOfFieldBlur(6.0f);
		StoryFunctions.SetDepthOfFieldTarget(this.dofTarget02.transform);
		// The plain target call just above makes dofTarget02 the starting focus for this pull to
		// bjorn.
		StoryFunctions.SetDepthOfFieldTargetFrom(this.dofTarget02.transform, this.bjorn.transform, 1.5f, 0.6f);
		
		this.previousTime = Time.time;
		
		this.bjorn.GetComponent<Animator>().SetTrigger("nextClip");
		this.jerome.GetComponent<Animator>().SetTrigger("nextClip");
		this.lockerDoorDynamic.SetActive(true);
		// The closeDoor clip runs at 1.8 times normal speed.
		this.lockerDoorDynamic.GetComponent<Animation>()["closeDoor"].speed = 1.8f;
		yield return new WaitForSeconds(3.5f);
		this.previousTime = Time.time;
		
		this.cameraPos.GetComponent<Animator>().SetInteger("pos", 3);
		this.cameraPos.GetComponent<Animator>().Update(.01f);
		yield return new WaitForEndOfFrame();
		
		this.bjorn.GetComponent<StoryAnimator>().SetFacialExpression(BaseAnimator.FacialExpressions.Jolly);
		this.jerome.GetComponent<StoryAnimator>().SetFacialExpression(BaseAnimator.FacialExpressions.Jolly);
	}
	
	public void C16NextPos01(){
		StartCoroutine("C16NextPos01Delay");
	}
	
	private IEnumerator C16NextPos01Delay(){
		yield return new WaitForSeconds(1.0f);
		this.bjorn.GetComponent<StoryAnimator>().SetFacialExpression(BaseAnimator.FacialExpressions.Worried);
	}
	
	/// <summary>
	/// The camera cut happens at once; the characters' triggers wait until the end of the frame in
	/// C16NextPos02Delay.
	/// </summary>
	public void C16NextPos02(){
		this.cameraPos.GetComponent<Animator>().SetInteger("pos", 4);
		this.cameraPos.GetComponent<Animator>().Update(.01f);
		StartCoroutine("C16NextPos02Delay");
	}
	
	private IEnumerator C16NextPos02Delay(){
		yield return new WaitForEndOfFrame();
		this.jerome.GetComponent<Animator>().SetTrigger("nextClip");
		this.bjorn.GetComponent<Animator>().SetTrigger("nextClip");
	}
	
	public void C16NextPos03(){
		StartCoroutine("C16NextPos03Delay");
	}
	
	/// <summary>
	/// Timeline from C16NextPos03: at 1 s, bjorn's clip and surprised faces. At 2 s, camera pos 5,
	/// and at frame end miguel's clips start. At 3.5 s, camera pos 9. At 4.5 s, the mouth piece is
	/// given to miguel, and at 5.2 s it is thrown.
	/// </summary>
	private IEnumerator C16NextPos03Delay(){
		yield return new WaitForSeconds(1.0f);
		this.bjorn.GetComponent<Animator>().SetTrigger("nextClip");
		this.bjorn.GetComponent<StoryAnimator>().SetFacialExpression(BaseAnimator.FacialExpressions.Surprised);
		this.jerome.GetComponent<StoryAnimator>().SetFacialExpression(BaseAnimator.FacialExpressions.Surprised);
		yield return new WaitForSeconds(1.0f);
		
		this.cameraPos.GetComponent<Animator>().SetInteger("pos", 5);
		this.cameraPos.GetComponent<Animator>().Update(.01f);
		yield return new WaitForEndOfFrame();
		StoryFunctions.SetDepthOfFieldTargetFrom(this.bjorn.transform, this.miguel.transform, 0.5f, 0.0f);

		
		this.miguel.GetComponent<Animator>().SetTrigger("nextClip");
		this.miguel.GetComponent<Animator>().SetTrigger("nextClipUpperBody");
		// Layer 1 at weight 1 lets the upper-body clip triggered above show; C16End and OnDisable
		// set it back to 0.
		this.miguel.GetComponent<Animator>().SetLayerWeight(1, 1.0f);
		this.jerome.GetComponent<Animator>().SetTrigger("nextClip");
		this.characterPos.GetComponent<Animator>().SetTrigger("nextPos");
		this.characterPos.GetComponent<Animator>().Update(.01f);
		
		yield return new WaitForSeconds(1.5f);
		
		this.cameraPos.GetComponent<Animator>().SetInteger("pos", 9);
		this.cameraPos.GetComponent<Animator>().Update(.01f);

		yield return new WaitForSeconds(1.0f);
		
		if(this.cigaret){
			DialogCharacters.dialogCharacters.GiveObject(this.miguel, this.miguelMouthPiece, false, true, string.Empty);
		}
		
		yield return new WaitForSeconds(0.7f);
		
		if(this.cigaret){
			// Moving the piece under this object's parent frees it from miguel. Turning off
			// isKinematic then hands it to physics, so the force and torque throw it.
			this.miguelMouthPiece.transform.parent = this.transform.parent;
			this.miguelMouthPiece.GetComponent<Rigidbody>().isKinematic = false;
			this.miguelMouthPiece.GetComponent<Rigidbody>().AddForce(new Vector3(-200.0f, 100.0f, -60.0f));
			this.miguelMouthPiece.GetComponent<Rigidbody>().AddTorque(new Vector3(100.0f, -48.0f, 38.0f));
		}
	}
	
	public void C16NextPos04(){
		StartCoroutine("C16NextPos04Delay");
	}
	
	private IEnumerator C16NextPos04Delay(){
		yield return new WaitForSeconds(0.1f);
	}
	
	/// <summary>
	/// Fires only miguel's upper-body trigger.
	/// </summary>
	public void C16NextPos05(){
		this.miguel.GetComponent<Animator>().SetTrigger("nextClipUpperBody");
	}
	
	public void C16End(){
		StartCoroutine("C16EndDelay");
	}
	
	/// <summary>
	/// Timeline from C16End: camera pos 6, focus on jerome, and miguel's body, head and accessory
	/// slot 1 hidden. At 1.5 s, camera pos 8, field of view 40, everyone's next clip, and miguel
	/// shown again with layer 1 off; the three characters are also snapped to the high-five
	/// anchors.
	/// </summary>
	private IEnumerator C16EndDelay(){
		this.cameraPos.GetComponent<Animator>().SetInteger("pos", 6);
		this.cameraPos.GetComponent<Animator>().Update(.01f);
		yield return new WaitForEndOfFrame();
		StoryFunctions.SetDepthOfFieldBlur(4.0f);
		StoryFunctions.SetDepthOfFieldTarget(this.jerome.transform);

		this.jerome.GetComponent<Animator>().SetTrigger("nextClip");
		this.bjorn.GetComponent<Animator>().SetTrigger("nextClip");
		
		this.miguel.transform.FindChild("HumanBody").GetComponent<SkinnedMeshRenderer>().enabled = false;
		this.miguel.GetComponent<PlayerVisuals>().headObj.transform.parent.gameObject.SetActive(false);
		
		this.miguel.GetComponent<PlayerVisuals>().currentAccessory[1].gameObject.SetActive(false);
		
		yield return new WaitForSeconds(1.5f);
		s_HighFive.PlaySound(1.5f);
		
		this.cameraPos.GetComponent<Animator>().SetInteger("pos", 8);
		this.cameraPos.GetComponent<Animator>().Update(.01f);
		
		yield return new WaitForEndOfFrame();
		this.crossfadeCam.GetComponent<Camera>().fieldOfView = 40.0f;
		
		this.jerome.GetComponent<Animator>().SetTrigger("nextClip");
		this.bjorn.GetComponent<Animator>().SetTrigger("nextClip");
		
		this.miguel.GetComponent<Animator>().SetLayerWeight(1, 0.0f);
		this.miguel.GetComponent<Animator>().SetTrigger("nextClip");
		
		this.miguel.transform.FindChild("HumanBody").GetComponent<SkinnedMeshRenderer>().enabled = true;
		this.miguel.GetComponent<PlayerVisuals>().headObj.transform.parent.gameObject.SetActive(true);
		
		this.miguel.GetComponent<PlayerVisuals>().currentAccessory[1].gameObject.SetActive(true);
		
		// Each character is parented to its anchor with zero local position and rotation, an
		// instant snap rather than a tween.
		this.bjorn.transform.parent = this.highFivePosB.transform;
		this.bjorn.transform.localPosition = Vector3.zero;
		this.bjorn.transform.localEulerAngles = Vector3.zero;
		
		this.jerome.transform.parent = this.highFivePosJ.transform;
		this.jerome.transform.localPosition = Vector3.zero;
		this.jerome.transform.localEulerAngles = Vector3.zero;
		
		this.miguel.transform.parent = this.highFivePosM.transform;
		this.miguel.transform.localPosition = Vector3.zero;
		this.miguel.transform.localEulerAngles = Vector3.zero;
	}
}
