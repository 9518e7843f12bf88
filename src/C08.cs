/*
 * Stages and plays a short beach cutscene on the shared crossfade camera. Start stages everything:
 * it places the camera, sets up the six dialog characters, hides the ice cream van and bus, and
 * sets depth of field. C08NextPos01 then cuts to a second camera angle and runs Miguel's timed
 * facial blend. C08End brings the level props back after a short delay. OnDisable undoes the
 * blend-shape and prop changes, so the level is restored even when the cutscene is cut short.
 */
using UnityEngine;
using System.Collections;

public class C08 : MonoBehaviour 
{
	public GameObject crossfadeCam;
	public GameObject cameraPos;
	public GameObject cameraPos2;
	public GameObject characterPos;
	private GameObject bjorn;
	private GameObject jerome;
	private GameObject miguel;
	private GameObject lifeguard01;
	private GameObject lifeguard02;
	private GameObject lifeguard03;
	private Level_BeachPublic beachPublic;
	public SoundScript s_Sailing;

	void Awake()
	{
		// Awake runs before Start, so the camera reference is ready when Start places it.
		crossfadeCam = CameraScript.cameraScript.crossfadeCamera.gameObject;
	}
	
	void Start ()
	{
		s_Sailing.PlaySound(0, false);
		
		beachPublic = GameManager.gameManager.currentLevel.GetComponent<Level_BeachPublic>();
		
		// The camera is snapped to cameraPos before CamPan starts, so the pan starts from that
		// pose rather than the camera's previous one.
		crossfadeCam.transform.position = cameraPos.transform.position;
		crossfadeCam.transform.rotation = cameraPos.transform.rotation;
		StoryFunctions.CamPan(crossfadeCam, cameraPos, 5.0f, 0.15f, 0.3f);
		crossfadeCam.GetComponent<Camera>().fieldOfView = 37.6f;
		crossfadeCam.GetComponent<Camera>().farClipPlane = 350;
		
		// Characters come from the dialog manager by slot order; a slot with no character makes
		// the Animator calls below fail.
		bjorn = GameManager.gameManager.dialogManager.GetCharacterByIndex(0);
		jerome = GameManager.gameManager.dialogManager.GetCharacterByIndex(1);
		miguel = GameManager.gameManager.dialogManager.GetCharacterByIndex(2);
		lifeguard01 = GameManager.gameManager.dialogManager.GetCharacterByIndex(3);
		lifeguard02 = GameManager.gameManager.dialogManager.GetCharacterByIndex(4);
		lifeguard03 = GameManager.gameManager.dialogManager.GetCharacterByIndex(5);
		
		// The cutscene and character integers are set before the nextClip trigger, so the
		// transition fired by the trigger can depend on them; Miguel and all three lifeguards
		// share character value 3.
		bjorn.GetComponent<Animator>().SetInteger("cutscene", 8);
		jerome.GetComponent<Animator>().SetInteger("cutscene", 8);
		miguel.GetComponent<Animator>().SetInteger("cutscene", 8);
		lifeguard01.GetComponent<Animator>().SetInteger("cutscene", 8);
		lifeguard02.GetComponent<Animator>().SetInteger("cutscene", 8);
		lifeguard03.GetComponent<Animator>().SetInteger("cutscene", 8);
		
		bjorn.GetComponent<Animator>().SetInteger("character", 1);
		jerome.GetComponent<Animator>().SetInteger("character", 2);
		miguel.GetComponent<Animator>().SetInteger("character", 3);
		lifeguard01.GetComponent<Animator>().SetInteger("character", 3);
		lifeguard02.GetComponent<Animator>().SetInteger("character", 3);
		lifeguard03.GetComponent<Animator>().SetInteger("character", 3);
		
		bjorn.GetComponent<Animator>().SetTrigger("nextClip");
		jerome.GetComponent<Animator>().SetTrigger("nextClip");
		miguel.GetComponent<Animator>().SetTrigger("nextClip");
		lifeguard01.GetComponent<Animator>().SetTrigger("nextClip");
		lifeguard02.GetComponent<Animator>().SetTrigger("nextClip");
		lifeguard03.GetComponent<Animator>().SetTrigger("nextClip");

		bjorn.GetComponent<PlayerVisuals>().ForceExpression(BaseAnimator.FacialExpressions.Jolly, false);
		jerome.GetComponent<PlayerVisuals>().ForceExpression(BaseAnimator.FacialExpressions.Default, false);
		miguel.GetComponent<PlayerVisuals>().ForceExpression(BaseAnimator.FacialExpressions.Default, false);
		
		bjorn.GetComponent<PlayerVisuals>().SetSwimSuit(true, -1);
		jerome.GetComponent<PlayerVisuals>().SetSwimSuit(true, 0);
		miguel.GetComponent<PlayerVisuals>().SetSwimSuit(true, -1);
		
		// Unity's object test makes each step skip when the level has no van or bus assigned.
		if(beachPublic.iceCreamVan)
		{
			beachPublic.iceCreamVan.SetActive(false);
		}
		if(beachPublic.beachBus)
		{
			beachPublic.beachBus.SetActive(false);
		}
		
		StoryFunctions.SetDepthOfFieldActive(true);
		StoryFunctions.SetDepthOfFieldBlur(3.0f);
		StoryFunctions.SetDepthOfFieldTarget(bjorn.transform);
		
		//Start to move ship forward a little bit.
		iTween.MoveBy(cameraPos, iTween.Hash("x", 5, "easeType", "linear", "speed", 0.7f, "islocal", true)); 
		
		//Hide Miguels Snorkel
		miguel.GetComponent<PlayerVisuals>().currentAccessory[1].transform.GetChild(1).GetChild(0).gameObject.SetActive(false);
	}
	
	void OnDisable()
	{
		// This halts a pending C08NextPos01Delay so it can't write blend shapes after the reset
		// below.
		StopAllCoroutines();
		StoryFunctions.StopCamPan();
		
		// These zero every blend shape that C08NextPos01 and its coroutine set on Miguel's face
		// and head.
		miguel.GetComponent<PlayerVisuals>().face.GetComponent<SkinnedMeshRenderer>().SetBlendShapeWeight(20, 0);
		miguel.GetComponent<PlayerVisuals>().face.GetComponent<SkinnedMeshRenderer>().SetBlendShapeWeight(0,0);
		miguel.GetComponent<PlayerVisuals>().face.GetComponent<SkinnedMeshRenderer>().SetBlendShapeWeight(13,0);
		miguel.GetComponent<PlayerVisuals>().head.GetComponent<SkinnedMeshRenderer>().SetBlendShapeWeight(0,0);
		
		// This repeats the restore in C08EndDelay, so the van and bus come back even if the
		// cutscene is disabled before that delay ends.
		if(beachPublic.iceCreamVan)
		{
			beachPublic.iceCreamVan.SetActive(true);
			beachPublic.GetComponent<Level_Beach>().icecreamGuy.SetBool("walking", false);
		}
		if(beachPublic.beachBus)
		{
			beachPublic.ActivateBusAfter();
		}
	}

	void Update()
	{
	}
	
	public void C08NextPos01()
	{
		// The running pan is stopped before the camera is snapped to cameraPos2, so the old pan
		// can't pull it back.
		StoryFunctions.StopCamPan();
		
		crossfadeCam.transform.position = cameraPos2.transform.position;
		crossfadeCam.transform.rotation = cameraPos2.transform.rotation;
		StoryFunctions.CamPan(crossfadeCam, cameraPos2, 10, 0.15f, 0.3f);
		
		crossfadeCam.GetComponent<Camera>().fieldOfView = 44.8f;
		
		StoryFunctions.SetDepthOfFieldTarget(miguel.transform);
		
		// These are the starting weights that C08NextPos01Delay later blends away from.
		miguel.GetComponent<PlayerVisuals>().face.GetComponent<SkinnedMeshRenderer>().SetBlendShapeWeight(20, 100);
		miguel.GetComponent<PlayerVisuals>().face.GetComponent<SkinnedMeshRenderer>().SetBlendShapeWeight(13,54);
		
		s_Sailing.StopSound();
		
		// The coroutine is started by name; StopAllCoroutines in OnDisable can still halt it.
		StartCoroutine("C08NextPos01Delay");
	}
	
	/// <summary>
	/// After 0.5 seconds it triggers Miguel's next clip, then after 2.5 more seconds it blends his
	/// face over 0.25 seconds.
	/// </summary>
	IEnumerator C08NextPos01Delay()
	{
		yield return new WaitForSeconds(0.5f);
		
		miguel.GetComponent<Animator>().SetTrigger("nextClip");
		
		yield return new WaitForSeconds(2.5f);
		
		float counter = 0;
		while(counter < 0.25f)
		{
			// Multiplying by 4 maps the 0.25-second window onto 0..1. For example, at counter
			// 0.125, alpha 0.5 gives shape 20 = 50, face shape 0 = 24, shape 13 = 60.5 and head
			// shape 0 = 27.
			float alpha = Mathf.Clamp01(counter * 4.0f);
			miguel.GetComponent<PlayerVisuals>().face.GetComponent<SkinnedMeshRenderer>().SetBlendShapeWeight(20, 100 - alpha * 100);
			miguel.GetComponent<PlayerVisuals>().face.GetComponent<SkinnedMeshRenderer>().SetBlendShapeWeight(0, alpha * 48);
			miguel.GetComponent<PlayerVisuals>().face.GetComponent<SkinnedMeshRenderer>().SetBlendShapeWeight(13,54 + alpha * 13);
			miguel.GetComponent<PlayerVisuals>().head.GetComponent<SkinnedMeshRenderer>().SetBlendShapeWeight(0, alpha * 54);
			
			yield return null;
			// Weights are written before counter advances, so the last write uses the last counter
			// below 0.25.
			counter += Time.deltaTime;
		}
		
	}
	
	public void C08End()
	{
		StartCoroutine("C08EndDelay");
	}
	
	IEnumerator C08EndDelay()
	{
		// The wait delays the far-clip change and the prop restore by 0.9 seconds after C08End is
		// called.
		yield return new WaitForSeconds(0.9f);

		crossfadeCam.GetComponent<Camera>().farClipPlane = 310;
		
		if(beachPublic.iceCreamVan)
		{
			beachPublic.iceCreamVan.SetActive(true);
			beachPublic.GetComponent<Level_Beach>().icecreamGuy.SetBool("walking", false);
		}
		
		if(beachPublic.beachBus)
		{
			beachPublic.ActivateBusAfter();
		}
	}
}
