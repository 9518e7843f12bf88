/*
 * Runs a scripted cutscene. Start takes six characters from the dialog manager, gives each
 * Animator cutscene 13 and its own character number, places the crossfade camera on its anchor and
 * hides level scenery. Each public C13NextPos step sets the camera-anchor Animator's "pos" and may
 * start a coroutine. After the end of that frame, the coroutine moves the character anchor, shifts
 * depth of field, fires clips and timed sounds, and turns the coach into a mutant through mesh,
 * texture, blend shape and accessory changes. OnDisable stops these coroutines, shows the scenery
 * again and puts back any mesh that was saved before a swap.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class C13 : MonoBehaviour 
{
	public GameObject crossfadeCam;
	public GameObject cameraPos;
	public GameObject characterPos;
	
	public GameObject trident;
	
	public Mesh mutantHair;
	public Mesh mutantFace;
	
	
	/// <summary>
	/// Holds the coach's hair mesh from just before the mutant swap. It stays null until step 06
	/// reaches that point, and OnDisable restores only when it is set.
	/// </summary>
	private Mesh orgHair;
	private Mesh orgFace;
	public Texture CoachMutant;
		
	//ANIMATION VARIABLES
	private float previousTime;
	
	//Characters
	private GameObject bjorn;
	private GameObject jerome;
	private GameObject devil;
	private GameObject coach;
	private GameObject heidi;
	private GameObject poul;
	
	/// <summary>
	/// Holds the accessory returned when item 36 is added in step 06. While it is null, Update does
	/// nothing.
	/// </summary>
	private GameObject teeth;
	
	private Level_HellPublic hellPublic;
	
	//SoundScripts
	public SoundScript s_Push;
	public SoundScript s_PushWoosh;
	public SoundScript s_GrowHorns;
	public SoundScript s_TearClothes;

	void Awake()
	{
		// Set in Awake so Start can place this camera. Any value from the Inspector is replaced
		// here.
		crossfadeCam = CameraScript.cameraScript.crossfadeCamera.gameObject;
	}
	
	void Start () 
	{
		// Kept so OnDisable can show the hidden scenery again. OnDisable checks that this is set
		// before using it.
		hellPublic = GameManager.gameManager.currentLevel.GetComponent<Level_HellPublic>();
		
		previousTime = Time.time;
		
		//Set start positions
		StoryFunctions.StopCamPan();
		
		// Puts the camera exactly on the anchor's pose before the pan starts.
		crossfadeCam.transform.position = cameraPos.transform.position;
		crossfadeCam.transform.rotation = cameraPos.transform.rotation;
		
		StoryFunctions.CamPan(crossfadeCam, cameraPos, 999999, 0.15f, 0.3f);
		
		crossfadeCam.GetComponent<Camera>().fieldOfView = 33;
		crossfadeCam.GetComponent<Camera>().farClipPlane = 380;
		
		
		//Get characters
		bjorn = GameManager.gameManager.dialogManager.GetCharacterByIndex(0);
		jerome = GameManager.gameManager.dialogManager.GetCharacterByIndex(1);
		devil = GameManager.gameManager.dialogManager.GetCharacterByIndex(2);
		coach = GameManager.gameManager.dialogManager.GetCharacterByIndex(3);
		heidi = GameManager.gameManager.dialogManager.GetCharacterByIndex(4);
		poul = GameManager.gameManager.dialogManager.GetCharacterByIndex(5);
		
		bjorn.GetComponent<Animator>().SetInteger("cutscene", 13);
		jerome.GetComponent<Animator>().SetInteger("cutscene", 13);
		devil.GetComponent<Animator>().SetInteger("cutscene", 13);
		coach.GetComponent<Animator>().SetInteger("cutscene", 13);
		heidi.GetComponent<Animator>().SetInteger("cutscene", 13);
		poul.GetComponent<Animator>().SetInteger("cutscene", 13);
		
		bjorn.GetComponent<Animator>().SetInteger("character", 1);
		jerome.GetComponent<Animator>().SetInteger("character", 2);
		devil.GetComponent<Animator>().SetInteger("character", 3);
		coach.GetComponent<Animator>().SetInteger("character", 4);
		heidi.GetComponent<Animator>().SetInteger("character", 5);
		poul.GetComponent<Animator>().SetInteger("character", 6);
		
		// Only these three get a first nextClip here, so their clip sequence starts one clip ahead
		// of the other characters.
		devil.GetComponent<Animator>().SetTrigger("nextClip");
		heidi.GetComponent<Animator>().SetTrigger("nextClip");
		poul.GetComponent<Animator>().SetTrigger("nextClip");
		
		StoryFunctions.SetDepthOfFieldActive(true);
		StoryFunctions.SetDepthOfFieldBlur(6f);
		StoryFunctions.SetDepthOfFieldTarget(devil.transform);
		
		
		
		// Hides the devil's accessory in slot 1 and the trident's first child. Step 04 shows that
		// child again after handing the trident to the coach.
		devil.GetComponent<PlayerVisuals>().currentAccessory[1].gameObject.SetActive(false);
		trident.transform.GetChild(0).gameObject.SetActive(false);
		
		// OnDisable sets both of these active again.
		hellPublic.hellBgOrg.SetActive(false);
		hellPublic.cages.SetActive(false);
	}
	
	
	void Update () 
	{
		if(teeth)
		{
			// Every frame, the teeth's shape 0 is set to the sum of the coach head's shapes 1 and
			// 2, so the teeth follow the mouth. For example, weights 30 and 40 give 70.
			teeth.transform.GetChild(0).GetComponent<SkinnedMeshRenderer>().SetBlendShapeWeight(0, coach.GetComponent<PlayerVisuals>().head.GetComponent<SkinnedMeshRenderer>().GetBlendShapeWeight(1) + coach.GetComponent<PlayerVisuals>().head.GetComponent<SkinnedMeshRenderer>().GetBlendShapeWeight(2));
			
		}
	}
	
	void OnDisable()
	{
		// Stops pending step coroutines so none of them changes the scene again after the restore
		// below.
		StopAllCoroutines();
		
		StoryFunctions.StopCamPan();
		// Sets the far clip to a fixed 310, not to the value it had before Start set 380.
		crossfadeCam.GetComponent<Camera>().farClipPlane = 310;
		if(hellPublic)
		{
			hellPublic.hellBgOrg.SetActive(true);
			hellPublic.cages.SetActive(true);
		}
		
		// Uses Unity's object check, so the hair goes back only if step 06 got as far as saving
		// it.
		if(orgHair)
			coach.GetComponent<PlayerVisuals>().hair.GetComponent<MeshFilter>().mesh = orgHair;
		if(orgFace)
			coach.GetComponent<PlayerVisuals>().face.GetComponent<SkinnedMeshRenderer>().sharedMesh = orgFace;
	}	
	
	public void C13NextPos01()
	{
	}
	
	public void C13NextPos02()
	{
		// Updating the Animator by 0.01 seconds applies the new "pos" now instead of on the
		// Animator's next update.
		cameraPos.GetComponent<Animator>().SetInteger("pos", 2);
		cameraPos.GetComponent<Animator>().Update(0.01f);
	}
		
	public void C13NextPos03()
	{
		cameraPos.GetComponent<Animator>().SetInteger("pos", 3);
		cameraPos.GetComponent<Animator>().Update(0.01f);
		
		// The coroutine is started by its name as a string. Renaming the method breaks this only
		// at run time.
		StartCoroutine("C13NextPos03Delay");
	}
	
	private IEnumerator C13NextPos03Delay()
	{
		// Holds the character-side changes until the end of the frame in which the camera anchor
		// was updated.
		yield return new WaitForEndOfFrame();
		
		characterPos.GetComponent<Animator>().SetTrigger("nextPos");
		characterPos.GetComponent<Animator>().Update(0.01f);
		
		crossfadeCam.GetComponent<Camera>().fieldOfView = 22.3f;
		
		devil.GetComponent<Animator>().SetTrigger("nextClip");
		coach.GetComponent<Animator>().SetFloat("moveSpeed", 5.2f);
		
		// The coach's clip comes 4.3 seconds after this point. The push sounds and the devil's
		// clip follow 0.5 seconds later, 4.8 seconds in all.
		yield return new WaitForSeconds(4.3f);
		
		coach.GetComponent<Animator>().SetTrigger("nextClip");
		StoryFunctions.SetDepthOfFieldTargetFrom(devil.transform, coach.transform, 1, 0);
		
		yield return new WaitForSeconds(0.5f);
		
		s_PushWoosh.PlaySound(0.1f);
		s_Push.PlaySound(0.3f);
		
		devil.GetComponent<Animator>().SetTrigger("nextClip");
	}
	
	
	
	
	
	public void C13NextPos04()
	{
		cameraPos.GetComponent<Animator>().SetInteger("pos", 4);
		cameraPos.GetComponent<Animator>().Update(0.01f);
		StartCoroutine("C13NextPos04Delay");
	}
		
	private IEnumerator C13NextPos04Delay()
	{
		yield return new WaitForEndOfFrame();
		
		characterPos.GetComponent<Animator>().SetTrigger("nextPos");
		characterPos.GetComponent<Animator>().Update(0.01f);
		
		crossfadeCam.GetComponent<Camera>().fieldOfView = 27f;
		
		// Moves the trident to where the coach picks it up. Step 05 sets it back to zero.
		trident.transform.localPosition = new Vector3(1.23f, 0, -1.72f);
		// Fades in layer 1 on the coach so the upper-body trigger below plays on that layer. Step
		// 05 fades it out.
		coach.GetComponent<StoryAnimator>().StartCoroutine("FadeInLayer", 1);
		
		
		coach.GetComponent<Animator>().SetTrigger("nextClipUpperBody");
		
		yield return new WaitForSeconds(3.8f);
		coach.GetComponent<Animator>().SetTrigger("nextClip");
		
		yield return new WaitForSeconds(0.55f);
		// The handoff comes 4.35 seconds after the camera moved (3.8 + 0.55). Only then is the
		// trident's first child shown.
		DialogCharacters.dialogCharacters.GiveObject(coach, trident, false, true);
		
		trident.transform.GetChild(0).gameObject.SetActive(true);
	}
	
	
	public void C13NextPos05()
	{
		cameraPos.GetComponent<Animator>().SetInteger("pos", 5);
		cameraPos.GetComponent<Animator>().Update(0.01f);
		StartCoroutine("C13NextPos05Delay");
	}
		
	private IEnumerator C13NextPos05Delay()
	{
		yield return new WaitForEndOfFrame();
		
		crossfadeCam.GetComponent<Camera>().fieldOfView = 25;
		StoryFunctions.SetDepthOfFieldTarget(bjorn.transform);
		
		characterPos.GetComponent<Animator>().SetTrigger("nextPos");
		characterPos.GetComponent<Animator>().Update(0.01f);
		
		bjorn.GetComponent<Animator>().SetTrigger("nextClip");
		jerome.GetComponent<Animator>().SetTrigger("nextClip");
		coach.GetComponent<StoryAnimator>().StartCoroutine("FadeOutLayer", 1);
		
		trident.transform.localPosition = new Vector3(0, 0, 0);
	}
	
	
	
	
	
	public void C13NextPos06()
	{
		cameraPos.GetComponent<Animator>().SetInteger("pos", 6);
		cameraPos.GetComponent<Animator>().Update(0.01f);
		StartCoroutine("C13NextPos06Delay");
	}
	
	private IEnumerator C13NextPos06Delay()
	{
		yield return new WaitForEndOfFrame();
		
		StoryFunctions.SetDepthOfFieldTarget(coach.transform);
		
		characterPos.GetComponent<Animator>().SetTrigger("nextPos");
		characterPos.GetComponent<Animator>().Update(0.01f);
		
		coach.GetComponent<Animator>().SetTrigger("nextClip");
		
		// The face mesh must be saved before the swap so OnDisable can put it back.
		orgFace = coach.GetComponent<PlayerVisuals>().face.GetComponent<SkinnedMeshRenderer>().sharedMesh;
		coach.GetComponent<PlayerVisuals>().face.GetComponent<SkinnedMeshRenderer>().sharedMesh = mutantFace;
		
		coach.GetComponent<PlayerVisuals>().glasses.SetActive(false);
		
		// Each material access here edits the renderer's own material instance, not the shared
		// asset.
		coach.GetComponent<PlayerVisuals>().face.GetComponent<SkinnedMeshRenderer>().material.mainTexture = CoachMutant;
		coach.GetComponent<PlayerVisuals>().head.GetComponent<SkinnedMeshRenderer>().material.mainTexture = CoachMutant;
		coach.GetComponent<PlayerVisuals>().hair.GetComponent<Renderer>().material.mainTexture = CoachMutant;
		
		// Runs alongside the waits below. The body morph takes about four seconds.
		StartCoroutine("CoachBlendBody");
		yield return new WaitForSeconds(0.5f);
		
		coach.GetComponent<PlayerVisuals>().AddAccessory(35, true, false);
		
		yield return new WaitForSeconds(1f);
		
		// Keeping this result turns on the teeth sync in Update.
		teeth = coach.GetComponent<PlayerVisuals>().AddAccessory(36, true, false);
		
		yield return new WaitForSeconds(1f);
		
		// Shrinks the hair to half size before the horns. The later scale by 2 brings it back: 0.5
		// × 2 = 1.
		iTween.ScaleBy(coach.GetComponent<PlayerVisuals>().hair.gameObject, iTween.Hash("amount", new Vector3(0.5f, 0.5f, 0.5f), "easeType", "easeInElastic", "time", 0.4f)); 
		
		yield return new WaitForSeconds(0.5f);
		
		s_GrowHorns.PlaySound(0);
		
		coach.GetComponent<PlayerVisuals>().AddAccessory(34, true, false);
		
		iTween.ScaleBy(coach.GetComponent<PlayerVisuals>().hair.gameObject, iTween.Hash("amount", new Vector3(2f, 2f, 2f), "easeType", "easeOutElastic", "time", 0.5f)); 
		
		orgHair = coach.GetComponent<PlayerVisuals>().hair.GetComponent<MeshFilter>().mesh;
		// The hair mesh is swapped only after the grow tween starts, and its original is saved
		// first.
		coach.GetComponent<PlayerVisuals>().hair.GetComponent<MeshFilter>().mesh = mutantHair;
	}
	
	private IEnumerator CoachBlendBody()
	{
		float i = 0;  
		
		// The weight rises by 24 per second, so it passes 100 after about 4.2 seconds. Each frame
		// writes the weight before raising it, so the last value written is below 100.
		while (i < 100)
		{
			coach.GetComponent<PlayerVisuals>().skinnedBody.SetBlendShapeWeight(9, i);
			coach.GetComponent<PlayerVisuals>().head.GetComponent<SkinnedMeshRenderer>().SetBlendShapeWeight(5, i);
			
			
			// Yields one frame between steps.
			yield return 0;
			
			i += Time.deltaTime*24;
		}
		
		// Only the body shape is set to exactly 100 at the end. The head keeps its last value,
		// which is just under 100.
		coach.GetComponent<PlayerVisuals>().skinnedBody.SetBlendShapeWeight(9, 100);
	}
	
	
	
	public void C13NextPos07()
	{
		cameraPos.GetComponent<Animator>().SetInteger("pos", 7);
		cameraPos.GetComponent<Animator>().Update(0.01f);
		StartCoroutine("C13NextPos07Delay");
	}
	
	private IEnumerator C13NextPos07Delay()
	{
		yield return new WaitForEndOfFrame();
		
		StoryFunctions.SetDepthOfFieldTarget(bjorn.transform);
		crossfadeCam.GetComponent<Camera>().fieldOfView = 39;
		
		bjorn.GetComponent<Animator>().SetTrigger("nextClip");
		jerome.GetComponent<Animator>().SetTrigger("nextClip");
		
		yield return new WaitForSeconds(1f);
		
		s_TearClothes.PlaySound(0);
		
		// The body texture changes together with the tearing sound, and the accessory in slot 1 is
		// hidden.
		coach.GetComponent<PlayerVisuals>().skinnedBody.material.mainTexture = CoachMutant;
		coach.GetComponent<PlayerVisuals>().currentAccessory[1].gameObject.SetActive(false);
	}
	
	
	public void C13NextPos08()
	{
	}
	
	public void C13NextPos09()
	{
	}
	
	public void C13NextPos10()
	{
	}
	
	public void C13NextPos11()
	{
		// Makes the coach 15 percent larger on every axis.
		coach.transform.localScale = new Vector3(1.15f, 1.15f, 1.15f);
	}
	
	public void C13NextPos12()
	{
		// Step 12 sets "pos" to 8 because steps 08 to 11 never set it.
		cameraPos.GetComponent<Animator>().SetInteger("pos", 8);
		cameraPos.GetComponent<Animator>().Update(0.01f);
		
		StartCoroutine("C13NextPos12Delay");
	}
	
	private IEnumerator C13NextPos12Delay()
	{
		yield return new WaitForEndOfFrame();
		
		crossfadeCam.GetComponent<Camera>().fieldOfView = 27f;
		StoryFunctions.SetDepthOfFieldTarget(coach.transform);
		coach.GetComponent<Animator>().SetTrigger("nextClip");
	}
}
