/*
 * Stages a scripted scene on the oil rig level by driving the crossfade camera, five dialog
 * characters, a whale boss and weather effects through a fixed series of shots. Start captures the
 * characters and the original scene state, then sets up the first shot. Each public C10NextPos
 * method switches a shot, usually by setting the "pos" integer on the cameraPos Animator and
 * starting a coroutine that finishes the change one frame later. Later steps depend on earlier
 * ones: for example, C10NextPos01 hides bjorn and jerome and C10NextPos02 shows them again.
 * OnDisable and C10EndDelay restore the level's rain, fence, clip plane and lighting.
 */
using UnityEngine;
using System.Collections;
using Rewired.Dev;

public class C10 : MonoBehaviour {
	/// <summary>
	/// Awake overwrites this with the CameraScript crossfade camera, so any inspector value is
	/// replaced before Start uses it.
	/// </summary>
	public GameObject crossfadeCam;
	public GameObject cameraPos;
	public GameObject characterPos;
	public GameObject whaleBoss;
	public GameObject whaleSuck;
	public GameObject rainParticleCutScene;
	public GameObject whaleClouds;
	public GameObject whaleSkin;
	public GameObject sign;
	public GameObject lightning1;
	public GameObject lightning2;
	public GameObject eyePatchCutScene;
	/// <summary>
	/// The captain's first accessory, captured in Start. C10NextPos01Delay hides it in favour of
	/// eyePatchCutScene, and C10NextPos03Delay swaps them back.
	/// </summary>
	private GameObject eyePatchDefault;
	
	public Material oceanTopView;
	/// <summary>
	/// Holds the oceanNight material from before the scene so OnDisable can put it back after
	/// C10NextPos08 assigns oceanTopView.
	/// </summary>
	private Material orgOceanMtl;
	/// <summary>
	/// This object's position before Start moves it to (0, -0.64, 0). C10NextPos03Delay restores
	/// it.
	/// </summary>
	private Vector3 orgPosition;
	
	public SpriteRenderer whaleSprite;
	
	private GameObject bjorn;
	private GameObject jerome;
	private GameObject captain;
	private GameObject activist1, activist2;
	private Level_OilRigPublic oilRigPublic;
	/// <summary>
	/// Parent the sign had just before C10NextPos08_1Delay briefly moves it under this transform;
	/// it is used to hand the sign back 0.55 seconds later.
	/// </summary>
	private Transform orgSignParent;
	
	public SoundScript s_WhaleJump, s_WhaleLand, s_WhaleInhale, s_WhaleWoosh, s_Wind, s_Creak, s_WhaleCall;
	
	void Awake () {
		crossfadeCam = CameraScript.cameraScript.crossfadeCamera.gameObject;
	}
	
	void Start () {
		oilRigPublic = GameManager.gameManager.currentLevel.GetComponent<Level_OilRigPublic>();
		
		// Starts the whale sprite fully transparent so it shows only during FlashWhale's brief
		// flicker.
		var c = Color.white;
		c.a = 0.0f;
		whaleSprite.color = c;
		
		// Puts the camera on the cameraPos marker before any shot starts, so the first frame
		// already uses the scene's framing.
		crossfadeCam.transform.position = cameraPos.transform.position;
		crossfadeCam.transform.rotation = cameraPos.transform.rotation;
		crossfadeCam.GetComponent<Camera>().fieldOfView = 24.8f;
		crossfadeCam.GetComponent<Camera>().farClipPlane = 380.0f;
		StoryFunctions.CamPan(crossfadeCam, cameraPos, 999999.0f, .15f, 0.3f);
		
		// Characters
		bjorn = GameManager.gameManager.dialogManager.GetCharacterByIndex(0);
		jerome = GameManager.gameManager.dialogManager.GetCharacterByIndex(1);
		captain = GameManager.gameManager.dialogManager.GetCharacterByIndex(2);
		activist1 = GameManager.gameManager.dialogManager.GetCharacterByIndex(3);
		activist2 = GameManager.gameManager.dialogManager.GetCharacterByIndex(4);
		// Each character gets the same cutscene value and its own character index. The nextClip
		// trigger then moves every Animator into its first clip of the scene.
		bjorn.GetComponent<Animator>().SetInteger("cutscene", 10);
		jerome.GetComponent<Animator>().SetInteger("cutscene", 10);
		captain.GetComponent<Animator>().SetInteger("cutscene", 10);
		activist1.GetComponent<Animator>().SetInteger("cutscene", 10);
		activist2.GetComponent<Animator>().SetInteger("cutscene", 10);
		
		bjorn.GetComponent<Animator>().SetInteger("character", 1);
		jerome.GetComponent<Animator>().SetInteger("character", 2);
		captain.GetComponent<Animator>().SetInteger("character", 3);
		activist1.GetComponent<Animator>().SetInteger("character", 4);
		activist2.GetComponent<Animator>().SetInteger("character", 5);
		
		bjorn.GetComponent<Animator>().SetTrigger("nextClip");
		jerome.GetComponent<Animator>().SetTrigger("nextClip");
		captain.GetComponent<Animator>().SetTrigger("nextClip");
		activist1.GetComponent<Animator>().SetTrigger("nextClip");
		activist2.GetComponent<Animator>().SetTrigger("nextClip");
		captain.GetComponent<StoryAnimator>().SetFacialExpression(StoryAnimator.FacialExpressions.Worried);

		(GameManager.gameManager.currentLevel as Level_OilRig).SetDay(true);
		// Captured after SetDay(true) so OnDisable can reassign exactly this material.
		orgOceanMtl = oilRigPublic.oceanNight.GetComponent<Renderer>().material;

		
		(GameManager.gameManager.currentLevel as Level_OilRig).ships.transform.gameObject.SetActive(false);
		// Hides level objects for the scene; OnDisable and C10EndDelay turn the fence and rain
		// back on.
		oilRigPublic.whaleSkeleton.SetActive(false);
		oilRigPublic.oilrigFence.SetActive(false);
		oilRigPublic.rainParticle.SetActive(false);
		
		// Eye Patch
		whaleSkin.GetComponent<SkinnedMeshRenderer>().material.color = new Color(0.23f, 0.23f, 0.23f);
		// Hides activist2's first accessory and copies the captain's eye patch transform onto
		// eyePatchCutScene, so the swap in C10NextPos01Delay shows no visible jump.
		activist2.GetComponent<PlayerVisuals>().currentAccessory[0].gameObject.SetActive(false);
		eyePatchDefault = captain.GetComponent<PlayerVisuals>().currentAccessory[0].gameObject;
		eyePatchCutScene.transform.parent = eyePatchDefault.transform.parent;
		eyePatchCutScene.transform.position = eyePatchDefault.transform.position;
		eyePatchCutScene.transform.rotation = eyePatchDefault.transform.rotation;
		eyePatchCutScene.transform.localScale = eyePatchDefault.transform.localScale;
		
		captain.GetComponent<Animator>().SetFloat("moveSpeed", 6f);
		
		StoryFunctions.SetDepthOfFieldActive(true);
		StoryFunctions.SetDepthOfFieldBlur(6);
		StoryFunctions.SetDepthOfFieldTarget(captain.transform);
		
		// Character position
		orgPosition = transform.position;
		// The old position is saved first because C10NextPos03Delay needs it to return.
		transform.position = new Vector3(0, -0.64f, 0);
	}
	
	/// <summary>
	/// Stops all running coroutines first so no delayed step can hide characters or change lighting
	/// after the values below are restored. Most values are fixed constants rather than saved ones;
	/// only the ocean material comes from Start.
	/// </summary>
	void OnDisable () {
		StopAllCoroutines();
		
		bjorn.transform.FindChild("HumanBody").GetComponent<SkinnedMeshRenderer>().enabled = true;
		bjorn.GetComponent<PlayerVisuals>().headObj.transform.parent.gameObject.SetActive(true);
		bjorn.GetComponent<PlayerVisuals>().currentNoneFaceAccesory[0].SetActive(true);
		jerome.transform.FindChild("HumanBody").GetComponent<SkinnedMeshRenderer>().enabled = true;
		jerome.GetComponent<PlayerVisuals>().headObj.transform.parent.gameObject.SetActive(true);
		
		oilRigPublic.rainParticle.SetActive(true);
		rainParticleCutScene.SetActive(false);
		oilRigPublic.oilrigFence.SetActive(true);
		crossfadeCam.GetComponent<Camera>().farClipPlane = 310.0f;
		
		oilRigPublic.whaleSkeleton.SetActive(false);
		oilRigPublic.oceanNight.GetComponent<Renderer>().material = orgOceanMtl;
		(GameManager.gameManager.currentLevel as Level_OilRig).SetDay(false);
		(GameManager.gameManager.currentLevel as Level_OilRig).ships.transform.gameObject.SetActive(true);
		
		whaleSkin.GetComponent<SkinnedMeshRenderer>().material.color = new Color(1f, 1f, 1f);
		activist2.GetComponent<PlayerVisuals>().currentAccessory[0].gameObject.SetActive(true);
		
		StopCoroutine("C10NextPos03Delay");
		
		RenderSettings.ambientLight = new Color(1f, 1f, 1f, 1f);
		
		activist2.transform.FindChild("HumanBody").GetComponent<SkinnedMeshRenderer>().enabled = true;
		activist2.GetComponent<PlayerVisuals>().headObj.transform.parent.gameObject.SetActive(true);
		activist2.GetComponent<PlayerVisuals>().currentNoneFaceAccesory[0].SetActive(true);
		
		// Moves the cutscene eye patch back under this object so it does not stay attached to the
		// captain.
		eyePatchCutScene.transform.parent = transform;
	}
	
	public void C10Start () {
		// Sets the run speed on activist1's Animator; the captain was given 6 in Start.
		activist1.GetComponent<Animator>().SetFloat("moveSpeed", 16f);
	}
	
	public void C10NextPos01 () {
		// Update(0.01f) advances the Animator at once, so the camera marker takes the new pose
		// this frame. The coroutine then waits for the end of the frame before acting on that
		// pose.
		cameraPos.GetComponent<Animator>().SetInteger("pos", 2);
		cameraPos.GetComponent<Animator>().Update(0.01f);
	
		StartCoroutine("C10NextPos01Delay");
	}
	
	/// <summary>
	/// Hides bjorn's and jerome's bodies and heads for this shot. After 1.6 seconds in total it
	/// stops the captain and swaps in the cutscene eye patch.
	/// </summary>
	IEnumerator C10NextPos01Delay () {
		yield return(new WaitForEndOfFrame());
		crossfadeCam.GetComponent<Camera>().fieldOfView = 27.4f;
		
		// Fades in the captain's layer 1 before the upper-body trigger fires, so that clip is
		// visible.
		captain.GetComponent<StoryAnimator>().StartCoroutine("FadeInLayer", 1);
		captain.GetComponent<Animator>().SetTrigger("nextClipUpperBody");
		bjorn.transform.FindChild("HumanBody").GetComponent<SkinnedMeshRenderer>().enabled = false;
		bjorn.GetComponent<PlayerVisuals>().headObj.transform.parent.gameObject.SetActive(false);
		bjorn.GetComponent<PlayerVisuals>().currentNoneFaceAccesory[0].SetActive(false);
		jerome.transform.FindChild("HumanBody").GetComponent<SkinnedMeshRenderer>().enabled = false;
		jerome.GetComponent<PlayerVisuals>().headObj.transform.parent.gameObject.SetActive(false);
		
		yield return(new WaitForSeconds(1.5f));
		
		captain.GetComponent<Animator>().SetTrigger("nextClip");
		captain.GetComponent<Animator>().SetTrigger("nextClipUpperBody");
		captain.GetComponent<Animator>().SetFloat("moveSpeed", 0f);
		
		yield return(new WaitForSeconds(0.1f));
		
		eyePatchDefault.SetActive(false);
		eyePatchCutScene.SetActive(true);
	}
	
	public void C10NextPos02 () {
		cameraPos.GetComponent<Animator>().SetInteger("pos", 3);
		cameraPos.GetComponent<Animator>().Update(0.01f);
		
		StartCoroutine("C10NextPos02Delay");
	}
	
	/// <summary>
	/// Shows bjorn and jerome again and fades the captain's layer 1 back out. After 1.8 seconds it
	/// triggers "close" on the cutscene eye patch.
	/// </summary>
	IEnumerator C10NextPos02Delay () {
		yield return(new WaitForEndOfFrame());
		
		StoryFunctions.SetDepthOfFieldBlur(6);
		StoryFunctions.SetDepthOfFieldTarget(bjorn.transform);
		
		bjorn.transform.FindChild("HumanBody").GetComponent<SkinnedMeshRenderer>().enabled = true;
		bjorn.GetComponent<PlayerVisuals>().headObj.transform.parent.gameObject.SetActive(true);
		bjorn.GetComponent<PlayerVisuals>().currentNoneFaceAccesory[0].SetActive(true);
		jerome.transform.FindChild("HumanBody").GetComponent<SkinnedMeshRenderer>().enabled = true;
		jerome.GetComponent<PlayerVisuals>().headObj.transform.parent.gameObject.SetActive(true);
		
		captain.GetComponent<StoryAnimator>().StartCoroutine("FadeOutLayer", 1);
		captain.GetComponent<Animator>().SetTrigger("nextClip");
		
		yield return(new WaitForSeconds(1.8f));
		
		eyePatchCutScene.GetComponent<Animator>().SetTrigger("close");
	}

	public void C10NextPos03 () {
		cameraPos.GetComponent<Animator>().SetInteger("pos", 4);
		cameraPos.GetComponent<Animator>().Update(0.01f);
		
		// Both coroutines start by name, which lets OnDisable and C10NextPos07 stop them by the
		// same string.
		StartCoroutine("C10NextPos03Delay");
		
		// Fade down the ambient light
		StartCoroutine("FadeDownAmbient");
	}
	
	/// <summary>
	/// Returns this object to orgPosition and the default eye patch, then hides bjorn and jerome
	/// for the captain's shot.
	/// </summary>
	IEnumerator C10NextPos03Delay () {
		yield return(new WaitForEndOfFrame());
		
		StoryFunctions.SetDepthOfFieldTarget(captain.transform);
		transform.position = orgPosition;
		eyePatchDefault.SetActive(true);
		eyePatchCutScene.SetActive(false);
		
		captain.GetComponent<Animator>().SetTrigger("nextClip");
		bjorn.transform.FindChild("HumanBody").GetComponent<SkinnedMeshRenderer>().enabled = false;
		bjorn.GetComponent<PlayerVisuals>().headObj.transform.parent.gameObject.SetActive(false);
		bjorn.GetComponent<PlayerVisuals>().currentNoneFaceAccesory[0].SetActive(false);
		jerome.transform.FindChild("HumanBody").GetComponent<SkinnedMeshRenderer>().enabled = false;
		jerome.GetComponent<PlayerVisuals>().headObj.transform.parent.gameObject.SetActive(false);
	}
	
	/// <summary>
	/// After 1.2 seconds this dims the ambient light in two timed ramps. In the first one-second
	/// ramp, alpha is 1 until f passes 0.4 and then falls to 0.4; at f = 0.5, alpha is 0.9 and the
	/// colour is 0.81. The result ends near 0.4 × 0.9 = 0.36.
	/// </summary>
	IEnumerator FadeDownAmbient () {
		yield return(new WaitForSeconds(1.2f));
		
		for (float f = 0.0f; f < 1.0f; f += Time.deltaTime) {
			float alpha = Mathf.Clamp01((1.0f - f / 1.0f) + 0.4f);
			RenderSettings.ambientLight = new Color(alpha * 0.9f, alpha * 0.9f, alpha * 0.9f, 1.0f);
			yield return(0);
		}
		
		// The second ramp starts at 1 × 0.36 = 0.36, so the brightness carries on without a jump.
		// Alpha stays clamped at 1 until f reaches 4.9, because 1.7 − 4.9/7 = 1. It then falls to
		// 0.7 at f = 7, which gives about 0.25.
		for (float f = 0.0f; f < 7.0f; f += Time.deltaTime) {
			float alpha = Mathf.Clamp01((1.0f - f / 7.0f) + 0.7f);
			RenderSettings.ambientLight = new Color(alpha * 0.36f, alpha * 0.36f, alpha * 0.36f, 1.0f);
			yield return(0);
		}
	}
	
	public void C10NextPos04 () {
		cameraPos.GetComponent<Animator>().SetInteger("pos", 5);
		cameraPos.GetComponent<Animator>().Update(0.01f);
		
		StartCoroutine("C10NextPos04Delay");
	}
	
	/// <summary>
	/// Shows bjorn and jerome again and moves the blur focus to jerome for the two-shot.
	/// </summary>
	IEnumerator C10NextPos04Delay () {
		yield return(new WaitForEndOfFrame());
		
		StoryFunctions.SetDepthOfFieldBlur(4);
		StoryFunctions.SetDepthOfFieldTarget(jerome.transform);
		
		bjorn.transform.FindChild("HumanBody").GetComponent<SkinnedMeshRenderer>().enabled = true;
		bjorn.GetComponent<PlayerVisuals>().headObj.transform.parent.gameObject.SetActive(true);
		bjorn.GetComponent<PlayerVisuals>().currentNoneFaceAccesory[0].SetActive(true);
		jerome.transform.FindChild("HumanBody").GetComponent<SkinnedMeshRenderer>().enabled = true;
		jerome.GetComponent<PlayerVisuals>().headObj.transform.parent.gameObject.SetActive(true);
		
		jerome.GetComponent<Animator>().SetTrigger("nextClip");
		bjorn.GetComponent<Animator>().SetTrigger("nextClip");
	}
	
	public void C10NextPos04_1 () {
		jerome.GetComponent<Animator>().SetTrigger("nextClip");
		bjorn.GetComponent<Animator>().SetTrigger("nextClip");
	}
	
	public void C10NextPos05 () {
		jerome.GetComponent<Animator>().SetTrigger("nextClip");
		bjorn.GetComponent<Animator>().SetTrigger("nextClip");
		bjorn.GetComponent<StoryAnimator>().SetFacialExpression(StoryAnimator.FacialExpressions.Confused2);
		jerome.GetComponent<StoryAnimator>().SetFacialExpression(StoryAnimator.FacialExpressions.Worried);
		
		StartCoroutine("C10NextPos05Delay");

		// Plays with a 1.2 argument, while the creak in C10NextPos05Delay plays 2.2 seconds after
		// this step.
		s_WhaleCall.PlaySound(1.2f);
	}
	
	IEnumerator C10NextPos05Delay () {
		yield return(new WaitForSeconds(2.2f));

		s_Creak.PlaySound();
		StoryFunctions.CameraShake(0f, 12f, 0.01f);
		
		jerome.GetComponent<Animator>().SetTrigger("nextClip");
		bjorn.GetComponent<Animator>().SetTrigger("nextClip");
	}
	
	public void C10NextPos06 () {
		StartCoroutine("C10NextPos06Delay");
	}
	
	IEnumerator C10NextPos06Delay () {
		yield return(new WaitForSeconds(0.01f));
		rainParticleCutScene.GetComponent<ParticleSystem>().enableEmission = true;
	}
	
	public void C10NextPos07 () {
		// Stopped first; otherwise its loop would overwrite the 0.9 ambient that C10NextPos07Delay
		// sets on later frames.
		StopCoroutine("FadeDownAmbient");
		
		cameraPos.GetComponent<Animator>().SetInteger("pos", 6);
		cameraPos.GetComponent<Animator>().Update(0.01f);
		
		StartCoroutine("C10NextPos07Delay");
	}
	
	/// <summary>
	/// Lights the whale clouds and switches the level to night. It fires lightning1 and lightning2
	/// one second apart, each with a whale flash, and turns both off four seconds after the second.
	/// </summary>
	IEnumerator C10NextPos07Delay () {
		yield return(new WaitForEndOfFrame());
		
		StoryFunctions.SetDepthOfFieldBlur(2);
		StoryFunctions.SetDepthOfFieldTarget(whaleClouds.transform);
		
		RenderSettings.ambientLight = new Color(0.9f, 0.9f, 0.9f, 1.0f);
		whaleClouds.SetActive(true);
		(GameManager.gameManager.currentLevel as Level_OilRig).SetDay(false);

		yield return(new WaitForSeconds(2f));
		lightning1.SetActive(true);
		StartCoroutine(FlashWhale());
		yield return(new WaitForSeconds(1.0f));
		lightning2.SetActive(true);
		StartCoroutine(FlashWhale());
		
		yield return(new WaitForSeconds(4.0f));
		// Unity's object checks skip a lightning object that was destroyed during the four-second
		// wait.
		if (lightning1) lightning1.SetActive(false);
		if (lightning2) lightning2.SetActive(false);
	}
	
	/// <summary>
	/// Resets the sprite to transparent, waits 0.5 seconds, then sets a random alpha between 0.1
	/// and 0.2 each frame for about 0.1 seconds. It ends transparent, so two overlapping calls both
	/// finish at zero alpha.
	/// </summary>
	IEnumerator FlashWhale () {
		var c = Color.white;
		c.a = 0.0f;
		whaleSprite.color = c;
		
		yield return(new WaitForSeconds(0.5f));
		for (float f = 0.0f; f < 0.1f; f += Time.deltaTime) {
			c.a = Random.Range(0.1f, 0.2f);
			whaleSprite.color = c;
			yield return(0);
		}
		c.a = 0.0f;
		whaleSprite.color = c;
	}
	
	public void C10NextPos08 () {
		// Swaps the ocean to the top-view material; the night one saved in Start returns only in
		// OnDisable.
		oilRigPublic.oceanNight.GetComponent<Renderer>().material = oceanTopView;
		
		// Uses pos 10 here, while C10NextPos08_1 uses pos 7, so the pos values do not follow the
		// step order.
		cameraPos.GetComponent<Animator>().SetInteger("pos", 10);
		cameraPos.GetComponent<Animator>().Update(0.01f);
		
		characterPos.GetComponent<Animator>().SetTrigger("nextPos");
		characterPos.GetComponent<Animator>().Update(0.01f);
		
		activist1.GetComponent<Animator>().SetTrigger("nextClip");
		activist2.GetComponent<Animator>().SetTrigger("nextClip");
		
		StartCoroutine("C10NextPos08Delay");
	}
	
	IEnumerator C10NextPos08Delay () {
		yield return(new WaitForEndOfFrame());
		
		StoryFunctions.SetDepthOfFieldBlur(4);
		StoryFunctions.SetDepthOfFieldTarget(activist1.transform);

		whaleClouds.SetActive(false);
	}
	
	public void C10NextPos08_1 () {
		cameraPos.GetComponent<Animator>().SetInteger("pos", 7);
		cameraPos.GetComponent<Animator>().Update(0.01f);
		
		StartCoroutine("C10NextPos08_1Delay");
	}
	
	/// <summary>
	/// Moves the characters on, gives activist1 the sign and sets the whale skin back to white
	/// after Start darkened it. It then parents the sign to this object from 4.95 seconds to 5.5
	/// seconds.
	/// </summary>
	IEnumerator C10NextPos08_1Delay () {
		yield return(new WaitForEndOfFrame());

		characterPos.GetComponent<Animator>().SetTrigger("nextPos");
		characterPos.GetComponent<Animator>().Update(0.01f);
		
		activist1.GetComponent<Animator>().SetTrigger("nextClip");
		activist2.GetComponent<Animator>().SetTrigger("nextClip");
		activist2.GetComponent<Animator>().SetTrigger("nextClipUpperBody");
		
		// Layer 1 is set to full weight directly, so the upper-body trigger on activist2 shows
		// without a fade.
		activist2.GetComponent<Animator>().SetLayerWeight(1, 1f);
		
		DialogCharacters.dialogCharacters.GiveObject(activist1, sign);
		
		whaleSkin.GetComponent<SkinnedMeshRenderer>().material.color = new Color(1f, 1f, 1f);

		yield return(new WaitForSeconds(4.95f));
		orgSignParent = sign.transform.parent;
		sign.transform.parent = transform;
		
		yield return(new WaitForSeconds(0.55f));

		sign.transform.parent = orgSignParent;
	}

	public void C10NextPos09 () {
		s_WhaleWoosh.PlaySound(1.6f);
		s_WhaleJump.PlaySound();
		
		whaleBoss.GetComponent<Animator>().SetBool("onPlatform", true);
		StartCoroutine("C10NextPos09Delay");
	}
	
	/// <summary>
	/// The whale first rises 12 units over 4.7 seconds at half Animator speed. At 3.6 seconds it is
	/// snapped 24 units higher and then eased 36 units down over one second, ending 12 units below
	/// where it was when snapped.
	/// </summary>
	IEnumerator C10NextPos09Delay () {
		whaleBoss.transform.localEulerAngles = new Vector3(0, 340.32f, 0);
		iTween.MoveTo(whaleBoss, whaleBoss.transform.position + (Vector3.up * 12.0f), 4.7f);
		whaleBoss.GetComponent<Animator>().speed = 0.5f;
		
		yield return(new WaitForSeconds(3.6f));
		whaleBoss.transform.localEulerAngles = new Vector3(0, 15.04f, 0);
		whaleBoss.transform.position = whaleBoss.transform.position + (Vector3.up * 24.0f);

		characterPos.GetComponent<Animator>().SetTrigger("nextPos");
		characterPos.GetComponent<Animator>().Update(0.01f);
		
		crossfadeCam.GetComponent<Camera>().fieldOfView = 30.1f;
		
		// Zeroes the sign's local pose under whatever parent it was returned to in
		// C10NextPos08_1Delay.
		sign.transform.localPosition = Vector3.zero;
		sign.transform.localEulerAngles = Vector3.zero;
		
		cameraPos.GetComponent<Animator>().SetInteger("pos", 8);
		cameraPos.GetComponent<Animator>().Update(0.01f);
		
		iTween.MoveTo(whaleBoss, iTween.Hash(
			"position", whaleBoss.transform.position - (Vector3.up * 36.0f),
			"time", 1f,
			"easetype", iTween.EaseType.easeInCubic
		));
		whaleBoss.GetComponent<Animator>().speed = 0.6f;
		
		yield return(new WaitForEndOfFrame());
		
		StoryFunctions.SetDepthOfFieldBlur(2);
		StoryFunctions.SetDepthOfFieldTarget(whaleBoss.transform);

		yield return(new WaitForSeconds(1f));

		s_WhaleLand.PlaySound();
		s_Creak.PlaySound(0.4f);

		// Hides activist2's body, head and first non-face accessory once the whale lands;
		// OnDisable shows them again.
		activist2.transform.FindChild("HumanBody").GetComponent<SkinnedMeshRenderer>().enabled = false;
		activist2.GetComponent<PlayerVisuals>().headObj.transform.parent.gameObject.SetActive(false);
		activist2.GetComponent<PlayerVisuals>().currentNoneFaceAccesory[0].SetActive(false);
		
		whaleBoss.GetComponent<Animator>().speed = 1f;
		StoryFunctions.CameraShake(0f, 0.8f, 0.3f);
		
		yield return(new WaitForSeconds(0.63f));

		activist1.GetComponent<Animator>().SetTrigger("nextClip");

		yield return(new WaitForSeconds(1.27f));

		// Suction, inhale and wind start together about 1.9 seconds after landing. The wind keeps
		// going until C10EndDelay stops it.
		whaleBoss.GetComponent<WhaleBossAnimator>().ForceSuction(true);

		s_WhaleInhale.PlaySound();
		s_Wind.PlaySound(0.2f);

		StoryFunctions.CameraShake(0f, 2.5f, 0.02f);
		whaleSuck.SetActive(true);

		yield return(new WaitForSeconds(2.5f));
	}

	public void C10NextPos10 () {
		crossfadeCam.GetComponent<Camera>().fieldOfView = 27.4f;
		cameraPos.GetComponent<Animator>().SetInteger("pos", 9);
		cameraPos.GetComponent<Animator>().Update(0.01f);

		StartCoroutine("C10NextPos10Delay");
	}
	
	/// <summary>
	/// Refocuses on the captain and moves the captain, bjorn, jerome and the character marker on,
	/// all in the same frame.
	/// </summary>
	IEnumerator C10NextPos10Delay () {
		yield return(new WaitForEndOfFrame());

		StoryFunctions.SetDepthOfFieldBlur(6);
		StoryFunctions.SetDepthOfFieldTarget(captain.transform);
		
		captain.GetComponent<Animator>().SetTrigger("nextClip");
		bjorn.GetComponent<Animator>().SetTrigger("nextClip");
		jerome.GetComponent<Animator>().SetTrigger("nextClip");
		characterPos.GetComponent<Animator>().SetTrigger("nextPos");
		characterPos.GetComponent<Animator>().Update(0.01f);
	}
	
	public void C10End () {
		StartCoroutine("C10EndDelay");
	}
	
	/// <summary>
	/// After 1.6 seconds this stops the wind and restores the rain, fence and clip plane. These are
	/// the same values OnDisable sets, so the level looks right before this component is disabled.
	/// </summary>
	IEnumerator C10EndDelay () {
		yield return(new WaitForSeconds(1.6f));

		s_Wind.StopSound();

		oilRigPublic.rainParticle.SetActive(true);
		rainParticleCutScene.SetActive(false);
		oilRigPublic.oilrigFence.SetActive(true);
		crossfadeCam.GetComponent<Camera>().farClipPlane = 310.0f;
	}
}
