/*
 * Drives a timed cutscene in the hell level with five characters. Start takes the shared crossfade
 * camera, the characters and the level objects. It hides the level backdrop and swaps the coach's
 * texture and body visibility, and OnDisable puts those back. The public entry points C15Start and
 * C15NextPos01 to 04 each advance the scene, mostly by starting a coroutine that times sounds,
 * smoke clouds, camera positions, animator triggers and depth-of-field targets with fixed waits.
 * Camera and character framing go through the pos integer and nextPos trigger on the cameraPos and
 * characterPos animators. Start has to run before the coroutines and OnDisable, since they use the
 * characters and the state it fills in.
 */
using UnityEngine;
using System.Collections;

public class C15 : MonoBehaviour {
	
	/// <summary>
	/// Replaced in Awake by the shared crossfade camera, so any value set in the inspector is
	/// overwritten before Start uses it.
	/// </summary>
	public GameObject crossfadeCam;
	public GameObject cameraPosBoss;
	public GameObject cameraPos;
	public GameObject characterPos;
	
	public GameObject coachCloud;
	public GameObject whistleFly;
	public GameObject whistleCloud;
	public GameObject lArmBandCloud;
	public GameObject rArmBandCloud;
	
	public GameObject poulPos2;
	public GameObject heidiPos2;
	
	public GameObject cageG1;
	public GameObject cageG2;
	
	public GameObject cagesProps;
	public GameObject finalbossCutscene;
	
	public GameObject tridentEar;
	public GameObject tridentAir;
	
	public GameObject superCoachCloud;
	
	public GameObject cageCloud1;
	public GameObject cageCloud2;
	
	public GameObject dofHead;
	
	public Texture coachDevil;
	public Texture coachNoWristBand;
	/// <summary>
	/// The coach's main texture as found in Start, before it is swapped for coachDevil; OnDisable
	/// writes it back, so it has to be captured before any swap.
	/// </summary>
	private Texture coachOrgTexture;
	
	private float previousTime;
	
	/// <summary>
	/// Filled in Start from the dialog manager by index: 0 bjorn, 1 jerome, 2 coach, 3 heidi, 4
	/// poul.
	/// </summary>
	private GameObject bjorn;
	private GameObject jerome;
	private GameObject devil;
	private GameObject coach;
	private GameObject heidi;
	private GameObject poul;
	
	private Level_HellPublic hellPublic;

	//SoundScripts
	public SoundScript	s_PoofSmall;
	public SoundScript	s_CoachLand;
	public SoundScript	s_PoofBig;
	public SoundScript	s_HeidiLand;
	public SoundScript	s_PoofHuge;
	public SoundScript	s_LoseTrident;

	void Awake(){
		crossfadeCam = CameraScript.cameraScript.crossfadeCamera.gameObject;
	}
	
	// Use this for initialization
	void Start () {
		this.previousTime = Time.time;	
		// The current level must carry a Level_HellPublic; its background, cages and sky objects
		// are hidden below and shown again in OnDisable.
		this.hellPublic = GameManager.gameManager.currentLevel.GetComponent<Level_HellPublic>();
		// Opens on the boss framing; C15StartDelay later stops this pan and starts one on
		// cameraPos.
		StoryFunctions.CamPan(this.crossfadeCam, this.cameraPosBoss, 8.0f, .15f, .3f);
		this.crossfadeCam.GetComponent<Camera>().fieldOfView = 40.0f;
		this.crossfadeCam.GetComponent<Camera>().farClipPlane = 380.0f;
		
		//Get Players
		this.bjorn = GameManager.gameManager.dialogManager.GetCharacterByIndex(0);
		this.jerome = GameManager.gameManager.dialogManager.GetCharacterByIndex(1);
		this.coach = GameManager.gameManager.dialogManager.GetCharacterByIndex(2);
		this.heidi = GameManager.gameManager.dialogManager.GetCharacterByIndex(3);
		this.poul = GameManager.gameManager.dialogManager.GetCharacterByIndex(4);
		
		//Change Animator and Set Dialog
		this.bjorn.GetComponent<Animator>().SetInteger("cutscene", 15);
		this.jerome.GetComponent<Animator>().SetInteger("cutscene", 15);
		this.coach.GetComponent<Animator>().SetInteger("cutscene", 15);
		this.heidi.GetComponent<Animator>().SetInteger("cutscene", 15);
		this.poul.GetComponent<Animator>().SetInteger("cutscene", 15);
		
		this.bjorn.GetComponent<Animator>().SetInteger("character", 1);
		this.jerome.GetComponent<Animator>().SetInteger("character", 2);
		this.coach.GetComponent<Animator>().SetInteger("character", 3);
		this.heidi.GetComponent<Animator>().SetInteger("character", 4);
		this.poul.GetComponent<Animator>().SetInteger("character", 5);
		
		this.hellPublic.GetComponent<Level_Hell>().SetFinalLevel(false);
		
		this.coach.GetComponent<Animator>().SetTrigger("nextClip");
		
		this.hellPublic.hellBgOrg.SetActive(false);
		this.hellPublic.cages.SetActive(false);
		this.hellPublic.overworldSky.SetActive(false);
		
		// Relies on the coach's child at index 3 having a SkinnedMeshRenderer; the same child
		// takes the wristband texture and blend shape in C15NextPos02Delay.
		this.coachOrgTexture = coach.transform.GetChild(3).GetComponent<SkinnedMeshRenderer>().material.mainTexture;
		this.coach.transform.GetChild(3).GetComponent<SkinnedMeshRenderer>().material.mainTexture = this.coachDevil;
		
		DialogCharacters.dialogCharacters.GiveObject(this.coach, this.lArmBandCloud, true, true, string.Empty);
		DialogCharacters.dialogCharacters.GiveObject(this.coach, this.rArmBandCloud, true, false, string.Empty);
		
		this.finalbossCutscene.GetComponent<Animator>().SetTrigger("C15");
		
		StoryFunctions.SetDepthOfFieldActive(true);
		StoryFunctions.SetDepthOfFieldBlur(4.0f);
		StoryFunctions.SetDepthOfFieldTarget(this.tridentEar.transform);
		
		// The coach's human body mesh and head stay hidden until C15StartDelay shows them behind
		// the super coach cloud.
		this.coach.transform.FindChild("HumanBody").GetComponent<SkinnedMeshRenderer>().enabled = false;
		this.coach.GetComponent<PlayerVisuals>().headObj.transform.parent.gameObject.SetActive(false);
		
		// Accessory slot 1, whose second child later flies off with whistleFly, stays hidden until
		// the coach lands in C15StartDelay.
		this.coach.GetComponent<PlayerVisuals>().currentAccessory[1].gameObject.SetActive(false);
	}
	
	/// <summary>
	/// Undoes Start whenever the component is disabled. It stops every coroutine and the camera
	/// pan, then restores the clip distance, the level objects, the clouds, the texture and the
	/// coach's body. It reads coach and coachOrgTexture from Start, so it assumes Start has run.
	/// </summary>
	void OnDisable(){
		StopAllCoroutines();
		StoryFunctions.StopCamPan();
		
		this.crossfadeCam.GetComponent<Camera>().farClipPlane = 310.0f;
		// Unity's object truth test skips this restore when no Level_HellPublic was found or it
		// has been destroyed.
		if(this.hellPublic){
			this.hellPublic.hellBgOrg.SetActive(true);
			this.hellPublic.cages.SetActive(true);
			this.hellPublic.overworldSky.SetActive(true);
		}
		
		this.coachCloud.SetActive(false);
		this.coach.transform.GetChild(3).GetComponent<SkinnedMeshRenderer>().material.mainTexture = this.coachOrgTexture;
		this.whistleCloud.SetActive(false);
		
		this.lArmBandCloud.SetActive(false);
		this.rArmBandCloud.SetActive(false);
		
		this.coach.transform.FindChild("HumanBody").GetComponent<SkinnedMeshRenderer>().enabled = true;
		this.coach.GetComponent<PlayerVisuals>().headObj.transform.parent.gameObject.SetActive(true);
	}
	
	public void C15Start(){
		StartCoroutine("C15StartDelay");
		// Plays the cage props' Default clip at 93% of normal speed.
		this.cagesProps.GetComponent<Animation>().GetComponent<Animation>()["Default"].speed = 0.93f;
		this.previousTime = Time.time;
	}
	
	/// <summary>
	/// Timeline from C15Start, in cumulative seconds: 2.6 the trident leaves the ear, 5.6 camera
	/// cut to cameraPos, 6.6 big cloud, 6.8 boss model swapped for the coach, 8.1 coach clip, 9.0
	/// landing and camera pos 2, then the character move at frame end, 10.0 camera pos 3.
	/// </summary>
	private IEnumerator C15StartDelay(){
		this.s_LoseTrident.PlaySound(2.0f);
		yield return new WaitForSeconds(2.6f);
		// Reparenting the ear trident to the air trident's parent means it no longer moves with
		// its former parent.
		this.tridentEar.transform.parent = this.tridentAir.transform.parent;
		StoryFunctions.SetDepthOfFieldTargetFrom(this.tridentEar.transform, this.dofHead.transform, 1.0f, 1.0f);
		yield return new WaitForSeconds(3.0f);
		this.tridentEar.SetActive(false);
		StoryFunctions.StopCamPan();
		// Replaces the boss framing pan with one on cameraPos; from here on, shots come from the
		// pos values set on cameraPos's animator.
		StoryFunctions.CamPan(this.crossfadeCam, this.cameraPos, 999999.0f, .15f, .3f);
		this.crossfadeCam.GetComponent<Camera>().fieldOfView = 32f;
		this.finalbossCutscene.transform.localPosition = new Vector3(8.85f, -7.57f, 0.28f);
		yield return new WaitForSeconds(1.0f);
		// The cloud appears 0.2 s before the boss model is deactivated and the coach body is
		// shown, so the swap happens behind it.
		this.superCoachCloud.SetActive(true);
		s_PoofHuge.PlaySound();
		yield return new WaitForSeconds(.2f);
		this.finalbossCutscene.SetActive(false);
		this.coach.transform.FindChild("HumanBody").GetComponent<SkinnedMeshRenderer>().enabled = true;
		this.coach.GetComponent<PlayerVisuals>().headObj.transform.parent.gameObject.SetActive(true);
		StoryFunctions.SetDepthOfFieldTarget(this.coach.transform);
		yield return new WaitForSeconds(1.3f);
		this.coach.GetComponent<Animator>().SetTrigger("nextClip");
		yield return new WaitForSeconds(.9f);
		s_CoachLand.PlaySound(.3f);
		// Animator.Update(.01f) steps the camera animator at once, so the new pos applies without
		// waiting for the next animation update; the same pair recurs through both cutscenes.
		this.cameraPos.GetComponent<Animator>().SetInteger("pos", 2);
		this.cameraPos.GetComponent<Animator>().Update(.01f);
		this.superCoachCloud.SetActive(false);
		
		// Accessory slot 1 returns once the coach has landed; C15NextPos02Delay hides it again.
		this.coach.GetComponent<PlayerVisuals>().currentAccessory[1].gameObject.SetActive(true);
		
		// The coach's next clip and the character move wait until the end of this frame, after the
		// camera change above.
		yield return new WaitForEndOfFrame();
		this.coach.GetComponent<Animator>().SetTrigger("nextClip");
		this.characterPos.GetComponent<Animator>().SetTrigger("nextPos");
		this.characterPos.GetComponent<Animator>().Update(.01f);
		
		yield return new WaitForSeconds(1.0f);
		this.cameraPos.GetComponent<Animator>().SetInteger("pos", 3);
		this.cameraPos.GetComponent<Animator>().Update(.01f);
	}
	
	public void C15NextPos01(){
		this.previousTime = Time.time;
	}
	
	public void C15NextPos02(){
		StartCoroutine("C15NextPos02Delay");
		this.previousTime = Time.time;
	}
	
	/// <summary>
	/// Timeline from C15NextPos02, in cumulative seconds: 0.95 arm band clouds, 1.25 wristbands
	/// removed, 2.85 whistle flight starts, 3.65 whistle handed to whistleFly, 5.85 arm clouds off,
	/// 7.35 whistle cloud, 7.55 whistle gone, 12.55 whistle cloud off.
	/// </summary>
	private IEnumerator C15NextPos02Delay(){
		yield return new WaitForSeconds(.95f);
		this.lArmBandCloud.SetActive(true);
		this.rArmBandCloud.SetActive(true);
		s_PoofSmall.PlaySound();
		yield return new WaitForSeconds(0.3f);
		// Blend shape 10 at full weight (100), together with the coachNoWristBand texture, changes
		// the coach's arms while the arm band clouds cover them.
		this.coach.transform.GetChild(3).GetComponent<SkinnedMeshRenderer>().SetBlendShapeWeight(10, 100.0f);
		this.coach.transform.GetChild(3).GetComponent<SkinnedMeshRenderer>().material.mainTexture = this.coachNoWristBand;
		s_PoofSmall.PlaySound();
		yield return new WaitForSeconds(1.6f);
		this.whistleFly.GetComponent<Animation>().Play();
		yield return new WaitForSeconds(0.8f);
		// The whistle piece, child 1 of accessory slot 1, gets its FollowTransform target cleared
		// and is reparented under whistleFly, whose animation started 0.8 s earlier.
		this.coach.GetComponent<PlayerVisuals>().currentAccessory[1].transform.GetChild(1).GetComponent<FollowTransform>().target = null;
		this.coach.GetComponent<PlayerVisuals>().currentAccessory[1].transform.GetChild(1).transform.parent = this.whistleFly.transform;
		yield return new WaitForSeconds(2.2f);
		this.lArmBandCloud.SetActive(false);
		this.rArmBandCloud.SetActive(false);
		yield return new WaitForSeconds(1.5f);
		s_PoofSmall.PlaySound();
		this.whistleCloud.SetActive(true);
		// Under this object, the cloud is not deactivated along with whistleFly 0.2 s later.
		this.whistleCloud.transform.parent = this.transform;
		yield return new WaitForSeconds(0.2f);
		this.whistleFly.SetActive(false);
		this.coach.GetComponent<PlayerVisuals>().currentAccessory[1].gameObject.SetActive(false);
		yield return new WaitForSeconds(5.0f);
		this.whistleCloud.SetActive(false);
	}
	
	/// <summary>
	/// Immediate beat: camera pos 4, next clips for bjorn and jerome, and focus on bjorn.
	/// </summary>
	public void C15NextPos03(){
		this.cameraPos.GetComponent<Animator>().SetInteger("pos", 4);
		this.cameraPos.GetComponent<Animator>().Update(.01f);
		this.bjorn.GetComponent<Animator>().SetTrigger("nextClip");
		this.jerome.GetComponent<Animator>().SetTrigger("nextClip");
		StoryFunctions.SetDepthOfFieldTarget(this.bjorn.transform);
		this.previousTime = Time.time;
	}
	
	public void C15NextPos04(){
		StartCoroutine("C15NextPos04Delay");
		this.previousTime = Time.time;
	}
	
	/// <summary>
	/// Timeline from C15NextPos04, in cumulative seconds: 2.8 coach cloud, 3.0 coach hidden, 5.8
	/// cloud off with camera pos 6 and the group's next clips, 6.6 cage clouds, 6.8 cages gone, 9.3
	/// camera pos 7, 10.3 poul attached to poulPos2, 13.03 camera pos 8 on heidi, 15.03 heidi
	/// attached to heidiPos2, 16.03 focus pulls to bjorn.
	/// </summary>
	private IEnumerator C15NextPos04Delay(){
		this.cameraPos.GetComponent<Animator>().SetInteger("pos", 5);
		this.cameraPos.GetComponent<Animator>().Update(.01f);
		this.coach.GetComponent<Animator>().SetTrigger("nextClip");
		StoryFunctions.SetDepthOfFieldTarget(this.coach.transform);
		yield return new WaitForSeconds(2.8f);
		this.coachCloud.SetActive(true);
		s_PoofBig.PlaySound();
		yield return new WaitForSeconds(.2f);
		this.coach.transform.FindChild("HumanBody").GetComponent<SkinnedMeshRenderer>().enabled = false;
		this.coach.GetComponent<PlayerVisuals>().headObj.transform.parent.gameObject.SetActive(false);
		yield return new WaitForSeconds(2.8f);
		this.coachCloud.SetActive(false);
		
		this.characterPos.GetComponent<Animator>().SetTrigger("nextPos");
		this.characterPos.GetComponent<Animator>().Update(.01f);
		
		this.cameraPos.GetComponent<Animator>().SetInteger("pos", 6);
		this.cameraPos.GetComponent<Animator>().Update(.01f);
		
		this.heidi.GetComponent<Animator>().SetTrigger("nextClip");
		this.poul.GetComponent<Animator>().SetTrigger("nextClip");
		
		this.bjorn.GetComponent<Animator>().SetTrigger("nextClip");
		this.jerome.GetComponent<Animator>().SetTrigger("nextClip");
		
		// moveSpeed 16 is fed to bjorn's and jerome's animators along with the next clip triggered
		// just above.
		this.bjorn.GetComponent<Animator>().SetFloat("moveSpeed", 16.0f);
		this.jerome.GetComponent<Animator>().SetFloat("moveSpeed", 16.0f);
		StoryFunctions.SetDepthOfFieldTarget(this.poul.transform);
		yield return new WaitForSeconds(0.8f);
		this.cageCloud1.SetActive(true);
		this.cageCloud2.SetActive(true);
		s_PoofBig.PlaySound();
		yield return new WaitForSeconds(.2f);
		this.cageG1.SetActive(false);
		this.cageG2.SetActive(false);
		yield return new WaitForSeconds(2.5f);
		this.cageCloud1.SetActive(false);
		this.cageCloud2.SetActive(false);
		
		this.cameraPos.GetComponent<Animator>().SetInteger("pos", 7);
		this.cameraPos.GetComponent<Animator>().Update(.01f);
		yield return new WaitForEndOfFrame();
		
		this.jerome.GetComponent<Animator>().SetTrigger("nextClip");
		this.bjorn.GetComponent<Animator>().SetTrigger("nextClip");
		this.poul.GetComponent<Animator>().SetTrigger("nextClip");
		
		yield return new WaitForSeconds(1.0f);
		
		// poul is parented first, so the islocal tween targets are relative to poulPos2. Over 0.5
		// s he eases to (-0.11, -0.041, -0.016) with zero local rotation.
		this.poul.transform.parent = this.poulPos2.transform;
		iTween.MoveTo(this.poul, iTween.Hash("x", -.11f, "y",  -.041f, "z", -.016f, "easeType", "easeInOutSine", "time", .5f, "islocal", true));
		iTween.RotateTo(this.poul, iTween.Hash("x", 0, "y",  0, "z", 0, "easeType", "easeInOutSine", "time", .5f, "islocal", true));
		
		yield return new WaitForSeconds(2.73f);
		StoryFunctions.SetDepthOfFieldTarget(this.heidi.transform);
		this.cameraPos.GetComponent<Animator>().SetInteger("pos", 8);
		this.cameraPos.GetComponent<Animator>().Update(.01f);
		this.heidi.GetComponent<Animator>().SetTrigger("nextClip");		
		
		yield return new WaitForEndOfFrame();
		this.characterPos.GetComponent<Animator>().SetTrigger("nextPos");
		this.characterPos.GetComponent<Animator>().Update(.01f);
		
		s_HeidiLand.PlaySound(2.7f);
		
		yield return new WaitForSeconds(2.0f);
		
		// Same pattern for heidi under heidiPos2, but over 0.2 s to (0, -0.064, 0).
		this.heidi.transform.parent = this.heidiPos2.transform;
		iTween.MoveTo(this.heidi, iTween.Hash("x", 0, "y",  -.064f, "z", 0f, "easeType", "easeInOutSine", "time", .2f, "islocal", true));
		iTween.RotateTo(this.heidi, iTween.Hash("x", 0, "y",  0, "z", 0, "easeType", "easeInOutSine", "time", .2f, "islocal", true));
		
		yield return new WaitForSeconds(1.0f);
		
		StoryFunctions.SetDepthOfFieldTargetFrom(this.heidi.transform, this.bjorn.transform, 1.0f, 0.0f);
	}
}
