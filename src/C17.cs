/*
 * Runs cutscene 17 in the public gym. Start points the shared crossfade camera at cameraPos,
 * fetches six characters from the dialog manager by index 0 to 5 and sets their Animator
 * parameters and faces. It also hides the gym crowd, hides miguel's body and head, and parks a
 * hidden trophy on him. Each non-empty public C17... method starts a named coroutine, which waits,
 * advances the cameraPos and characterPos Animators and swaps props. OnDisable stops every
 * coroutine and the camera pan and shows the crowd again.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Timers;
using Rewired;

public class C17 : MonoBehaviour {

	/// <summary>
	/// Awake overwrites any inspector value of crossfadeCam with the global crossfade camera.
	/// </summary>
	public GameObject crossfadeCam, cameraPos, characterPos, refCam, gymBackside, trophyOnPodium, trophyInHand, confetti, crowdRunIn;
	public List<GameObject> crowd;
	float previousTime;
	/// <summary>
	/// These are only set in Start, so the coroutines below need Start to have run first.
	/// </summary>
	GameObject bjorn, jerome, heidi, miguel, referee, poul;
	Level_GymPublic gymPublic;

	public SoundScript s_Whistle, s_Applause, s_CrowdAmbience;

	void Awake() {
		// Awake runs before Start, so the camera reference is in place when Start pans it and
		// changes its field of view.
		crossfadeCam	= CameraScript.cameraScript.crossfadeCamera.gameObject;
	}

	void Start(){
		s_CrowdAmbience.PlaySound(0);
		GameManager.gameManager.storyManager.GetGameCompleteAchievements();
		
		gymPublic 					= GameManager.gameManager.currentLevel.GetComponent<Level_GymPublic>();

		previousTime = Time.time;
		// The pan moves the crossfade camera onto cameraPos, and later "pos" changes on
		// cameraPos's Animator become camera cuts. OnDisable ends the pan with StopCamPan.
		StoryFunctions.CamPan(crossfadeCam, cameraPos, 999999f, 0.1f, 0.1f);
		crossfadeCam.GetComponent<Camera>().fieldOfView = 40;
		crossfadeCam.GetComponent<Camera>().farClipPlane = 380;
		bjorn = GameManager.gameManager.dialogManager.GetCharacterByIndex(0);
		jerome = GameManager.gameManager.dialogManager.GetCharacterByIndex(1);
		heidi = GameManager.gameManager.dialogManager.GetCharacterByIndex(2);
		miguel = GameManager.gameManager.dialogManager.GetCharacterByIndex(3);
		referee = GameManager.gameManager.dialogManager.GetCharacterByIndex(4);
		poul = GameManager.gameManager.dialogManager.GetCharacterByIndex(5);
		// The shared "cutscene" value 17 and the per-character "character" values 1 to 6 pick this
		// cutscene's clips in each Animator.
		bjorn.GetComponent<Animator>().SetInteger("cutscene", 17);
		jerome.GetComponent<Animator>().SetInteger("cutscene", 17);
		heidi.GetComponent<Animator>().SetInteger("cutscene", 17);
		miguel.GetComponent<Animator>().SetInteger("cutscene", 17);
		referee.GetComponent<Animator>().SetInteger("cutscene", 17);
		poul.GetComponent<Animator>().SetInteger("cutscene", 17);
		
		bjorn.GetComponent<Animator>().SetInteger("character", 1);
		jerome.GetComponent<Animator>().SetInteger("character", 2);
		heidi.GetComponent<Animator>().SetInteger("character", 3);
		miguel.GetComponent<Animator>().SetInteger("character", 4);
		referee.GetComponent<Animator>().SetInteger("character", 5);
		poul.GetComponent<Animator>().SetInteger("character", 6);
		
		// miguel gets no trigger here; his first nextClip comes in C17StartDelay, when he
		// reappears holding the trophy.
		bjorn.GetComponent<Animator>().SetTrigger("nextClip");
		jerome.GetComponent<Animator>().SetTrigger("nextClip");
		heidi.GetComponent<Animator>().SetTrigger("nextClip");
		referee.GetComponent<Animator>().SetTrigger("nextClip");
		poul.GetComponent<Animator>().SetTrigger("nextClip");
		bjorn.GetComponent<StoryAnimator>().SetFacialExpression(BaseAnimator.FacialExpressions.Normal);
		jerome.GetComponent<StoryAnimator>().SetFacialExpression(BaseAnimator.FacialExpressions.Jolly);
		// Stays hidden for the whole cutscene; OnDisable reactivates it.
		gymPublic.gymCrowd.SetActive(false);
		

		referee.GetComponent<Animator>().SetTrigger("nextClipUpperBody");
		// Gives layer 1 full weight so the nextClipUpperBody trigger above shows on the referee.
		referee.GetComponent<Animator>().SetLayerWeight(1, 1);
		referee.GetComponent<StoryAnimator>().SetFacialExpression(BaseAnimator.FacialExpressions.Shamed);

		//Miguel with trophy
		miguel.transform.FindChild("HumanBody").GetComponent<SkinnedMeshRenderer>().enabled = false;
		// The body renderer, the head's parent and trophyInHand are all hidden here, and
		// C17StartDelay shows all three again at the "pos" 3 cut.
		miguel.GetComponent<PlayerVisuals>().headObj.transform.parent.gameObject.SetActive(false);
		DialogCharacters.dialogCharacters.GiveObject(miguel, trophyInHand, true, true);
		trophyInHand.SetActive(false);
		
		StoryFunctions.SetDepthOfFieldActive(true);
		StoryFunctions.SetDepthOfFieldBlur(6);
		StoryFunctions.SetDepthOfFieldTarget(referee.transform);
		// Accessory slot 1 stays hidden until the same "pos" 3 cut.
		miguel.GetComponent<PlayerVisuals>().currentAccessory[1].gameObject.SetActive(false);
	}

	void OnDisable() {
		StopAllCoroutines();
		StoryFunctions.StopCamPan();
		// The null check covers a disable that happens before Start has assigned gymPublic.
		if (gymPublic) {
			gymPublic.gymCrowd.SetActive(true);
		}
	}

	public void C17Start() {
		StartCoroutine("C17StartDelay");

	}

	/// <summary>
	/// Timeline: whistle and applause, then 2 s later happy crowd, confetti and camera "pos" 2.
	/// After 4 s more comes "pos" 3 with the trophy swap. After 6 s more the trophy goes to jerome,
	/// and 1 s later bjorn turns jolly, about 13 s in all.
	/// </summary>
	IEnumerator C17StartDelay() {
		s_Whistle.PlaySound();
		s_Applause.PlaySound();
		yield return new WaitForSeconds(2f);
	
		for (int i = 0; i < crowd.Count; i++) {
			crowd[i].GetComponent<PlayerVisuals>().ForceExpression(BaseAnimator.FacialExpressions.Happy, false);
		}

		// The backside is hidden only for the "pos" 2 shot and set active again after the "pos" 3
		// cut.
		gymBackside.SetActive(false);
		confetti.SetActive(true);
		// Stepping the Animator by 0.01 s applies the new "pos" at once rather than at its next
		// update. The end-of-frame wait then lets the camera move before focus and field of view
		// change.
		cameraPos.GetComponent<Animator>().SetInteger("pos", 2);
		cameraPos.GetComponent<Animator>().Update(0.01f);
		yield return new WaitForEndOfFrame();
		StoryFunctions.SetDepthOfFieldTarget(bjorn.transform);
		crossfadeCam.GetComponent<Camera>().fieldOfView = 26;
		StoryFunctions.SetDepthOfFieldBlur(2);
		yield return new WaitForSeconds(4);
		cameraPos.GetComponent<Animator>().SetInteger("pos", 3);
		cameraPos.GetComponent<Animator>().Update(0.01f);
		yield return new WaitForEndOfFrame();
		
		miguel.GetComponent<PlayerVisuals>().currentAccessory[1].gameObject.SetActive(true);
		
		bjorn.GetComponent<Animator>().SetTrigger("nextClip");
		jerome.GetComponent<Animator>().SetTrigger("nextClip");
		miguel.GetComponent<Animator>().SetTrigger("nextClip");
		miguel.transform.FindChild("HumanBody").GetComponent<SkinnedMeshRenderer>().enabled = true;
		miguel.GetComponent<PlayerVisuals>().headObj.transform.parent.gameObject.SetActive(true);
		trophyInHand.SetActive(true);
		// Swaps the podium trophy for the one in miguel's hand so only one is visible.
		trophyOnPodium.SetActive(false);
		yield return new WaitForEndOfFrame();
		gymBackside.SetActive(true);
		// First of the two crowdRunIn triggers; C17EndDelay fires the second.
		crowdRunIn.GetComponent<Animator>().SetTrigger("nextPos");

		characterPos.GetComponent<Animator>().SetTrigger("nextPos");
		characterPos.GetComponent<Animator>().Update(0.01f);
		
		StoryFunctions.SetDepthOfFieldBlur(6);

		yield return new WaitForSeconds(6);
		// After 6 s, trophyInHand passes from miguel to jerome through GiveObject.
		DialogCharacters.dialogCharacters.GiveObject(jerome, trophyInHand, false, false);
		yield return new WaitForSeconds(1);
		StoryFunctions.SetExpression(bjorn.GetComponent<BaseAnimator>(), BaseAnimator.FacialExpressions.Jolly, 1.5f);
	}

	public void C17NextPos01() {
		StartCoroutine("C17NextPos01Delay");
	}

	/// <summary>
	/// The two waits add up to 7.5 s before bjorn sighs. The "pos" 4 cut follows at 11 s, heidi's
	/// run at 15 s and bjorn's last clip at 18 s.
	/// </summary>
	IEnumerator C17NextPos01Delay() {
		yield return new WaitForSeconds(6);
		yield return new WaitForSeconds(1.5f);
		StoryFunctions.SetExpression(bjorn.GetComponent<BaseAnimator>(), BaseAnimator.FacialExpressions.Sigh, 1.5f);			
		yield return new WaitForSeconds(3.5f);
		characterPos.GetComponent<Animator>().SetTrigger("nextPos");
		characterPos.GetComponent<Animator>().Update(0.01f);
		cameraPos.GetComponent<Animator>().SetInteger("pos", 4);
		cameraPos.GetComponent<Animator>().Update(0.01f);
		yield return new WaitForEndOfFrame();
		bjorn.GetComponent<Animator>().SetTrigger("nextClip");
		bjorn.GetComponent<StoryAnimator>().SetFacialExpression(BaseAnimator.FacialExpressions.Hurt, 0f, true);
		yield return new WaitForSeconds(4);
		characterPos.GetComponent<Animator>().SetTrigger("nextPos");
		characterPos.GetComponent<Animator>().Update(0.01f);
		
		heidi.GetComponent<Animator>().SetTrigger("nextClip");
		// Sets moveSpeed directly to 6.5; nothing here recomputes it from movement as MoveFeet
		// does.
		heidi.GetComponent<Animator>().SetFloat("moveSpeed", 6.5f);
		yield return new WaitForSeconds(2);
		heidi.GetComponent<Animator>().SetTrigger("nextClip");
		yield return new WaitForSeconds(1);
		bjorn.GetComponent<Animator>().SetTrigger("nextClip");
	}

	public void C17NextPos02() {
		StartCoroutine("C17NextPos02Delay");
	}

	IEnumerator C17NextPos02Delay() {
		yield return new WaitForSeconds(1);
		characterPos.GetComponent<Animator>().SetTrigger("nextPos");
		characterPos.GetComponent<Animator>().Update(0.01f);
		
	}

	public void C17NextPos03() {
		StartCoroutine("C17NextPos03Delay");
	}

	IEnumerator C17NextPos03Delay() {
		yield return new WaitForSeconds(3);
		// After 3 s, heidi's accessory slot 0 is passed to her through GiveObject.
		DialogCharacters.dialogCharacters.GiveObject(heidi, heidi.GetComponent<PlayerVisuals>().currentAccessory[0].gameObject, false, true);
	}

	public void C17NextPos04() {
	}
	
	public void C17NextPos05() {
	}
	
	public void C17NextPos06() {
	}

	public void C17NextPos07() {
		StartCoroutine("C17NextPos07Delay");
	}

	IEnumerator C17NextPos07Delay() {
		yield return new WaitForSeconds(0.5f);
		characterPos.GetComponent<Animator>().SetTrigger("nextPos");
		characterPos.GetComponent<Animator>().Update(0.01f);
	}

	public void C17End() {
		StartCoroutine("C17EndDelay");
	}

	/// <summary>
	/// Fires crowdRunIn's second trigger, then after 0.1 s advances characterPos and cuts to camera
	/// "pos" 6.
	/// </summary>
	IEnumerator C17EndDelay() {
		crowdRunIn.GetComponent<Animator>().SetTrigger("nextPos");
		yield return new WaitForSeconds(0.1f);
		characterPos.GetComponent<Animator>().SetTrigger("nextPos");
		characterPos.GetComponent<Animator>().Update(0.01f);
		cameraPos.GetComponent<Animator>().SetInteger("pos", 6);
		cameraPos.GetComponent<Animator>().Update(0.01f);
		yield return new WaitForEndOfFrame();
		
		bjorn.GetComponent<Animator>().SetTrigger("nextClip");
		// Enabling the MoveFeet found on bjorn or an ancestor lets his moveSpeed follow how far
		// that object moves from here on.
		bjorn.GetComponentInParent<MoveFeet>().enabled = true;
		jerome.GetComponent<Animator>().SetTrigger("nextClip");
		miguel.GetComponent<Animator>().SetTrigger("nextClip");
		// trophyInHand's local offset and rotation are set for jerome's pose after "pos" 6, and
		// set again 5.5 s later at "pos" 7.
		trophyInHand.transform.localPosition = new Vector3(-0.014f, -0.075f, -0.048f);
		trophyInHand.transform.localEulerAngles = new Vector3(330.0745f, 243.8298f, 245.2977f);
		

		yield return new WaitForSeconds(1);
		bjorn.GetComponent<Animator>().SetTrigger("nextClip");
		
		yield return new WaitForSeconds(4.5f);
		cameraPos.GetComponent<Animator>().SetInteger("pos", 7);
		cameraPos.GetComponent<Animator>().Update(0.01f);
		trophyInHand.transform.localPosition = new Vector3(0.03001212f, -0.2141222f, 0.0637141f);
		trophyInHand.transform.localEulerAngles = new Vector3(329.8898f, 213.9975f, 292.3561f);
	}
}
