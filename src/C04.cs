/*
 * Plays the cutscene in which the characters run for the bus and it pulls away: Start frames the
 * first shot, caches five dialog characters, puts them in cutscene 4 and starts the hippies
 * getting up one after another. RunToBus and DriveBus are public steps called from outside this
 * class; each advances the characterPos Animator and starts wheel animations, smoke, sounds and
 * depth-of-field moves. OnDisable stops this component's coroutines, the camera pan and the bus
 * and wheel sounds.
 */
using UnityEngine;
using System.Collections;

public class C04 : MonoBehaviour {

	public GameObject crossfadeCam;
	public GameObject chapterFiveCam;
	public GameObject characterPos;
	public GameObject rWheelSmoke;
	public GameObject lWheelSmoke;
	public GameObject mushroom;
	public GameObject camPos2;
	public GameObject fovTargetBjorn;
	public GameObject wheelFL;
	public GameObject wheelFR;
	public GameObject wheelRL;
	public GameObject wheelRR;

	GameObject bjorn;
	GameObject jerome;
	GameObject hippie01;
	GameObject hippie02;
	GameObject hippie03;
	GameObject hippie04;

	public SoundScript s_Bus;
	public SoundScript s_Wheels1;
	public SoundScript s_Wheels2;
	public SoundScript s_JeromeScream;
	public SoundScript s_BjornScream;
	public SoundScript s_MiscStart;
	public SoundScript s_Mushroom;

	public Transform DOV_Bus;

	void Awake(){

        // Replaces any value set in the inspector with the shared crossfade camera, as every later
        // camera move uses it.
        crossfadeCam = CameraScript.cameraScript.crossfadeCamera.gameObject;

	}

	// Use this for initialization
	void Start () {

		StoryFunctions.CamPan(crossfadeCam, chapterFiveCam, 1, 0.15f, 0.3f);
		// Snaps the crossfade camera onto the opening shot.
		crossfadeCam.transform.position = chapterFiveCam.transform.position;
		crossfadeCam.transform.rotation = chapterFiveCam.transform.rotation;



		// Dialog indices 0 to 4 must match the dialog setup; index 4 is held as hippie03.
		bjorn = GameManager.gameManager.dialogManager.GetCharacterByIndex(0);
		jerome = GameManager.gameManager.dialogManager.GetCharacterByIndex(1);
		hippie01 = GameManager.gameManager.dialogManager.GetCharacterByIndex(2);
		hippie02 = GameManager.gameManager.dialogManager.GetCharacterByIndex(3);
		hippie03 = GameManager.gameManager.dialogManager.GetCharacterByIndex(4);

		crossfadeCam.GetComponent<Camera>().fieldOfView = 28.8f;
		
		bjorn.GetComponent<Animator>().SetInteger("cutscene", 4);
		jerome.GetComponent<Animator>().SetInteger("cutscene", 4);
		hippie01.GetComponent<Animator>().SetInteger("cutscene", 4);
		hippie02.GetComponent<Animator>().SetInteger("cutscene", 4);
		hippie03.GetComponent<Animator>().SetInteger("cutscene", 4);

		// Bjorn 1, jerome 2 and the hippies 3 to 5 select each character's branch in cutscene 4.
		bjorn.GetComponent<Animator>().SetInteger("character", 1);
		jerome.GetComponent<Animator>().SetInteger("character", 2);
		hippie01.GetComponent<Animator>().SetInteger("character", 3);
		hippie02.GetComponent<Animator>().SetInteger("character", 4);
		hippie03.GetComponent<Animator>().SetInteger("character", 5);

		bjorn.GetComponent<Animator>().SetTrigger("nextClip");
		jerome.GetComponent<Animator>().SetTrigger("nextClip");
		hippie01.GetComponent<Animator>().SetTrigger("nextClip");
		hippie02.GetComponent<Animator>().SetTrigger("nextClip");
		hippie03.GetComponent<Animator>().SetTrigger("nextClip");
		
		// Hippies get up 1.6, 1.7 and 1.8 seconds after Start, each on its own trigger.
		StartCoroutine("HippiesGetUp");

		StoryFunctions.SetDepthOfFieldActive(true);
		StoryFunctions.SetDepthOfFieldBlur(2);

		StoryFunctions.SetDepthOfFieldTarget(hippie01.transform);

		s_MiscStart.PlaySound(0, false);
	}

	void OnDisable(){
		// Cancels HippiesGetUp or WheelieBus if the scene ends while they are still waiting.
		StopAllCoroutines();
		StoryFunctions.StopCamPan();

		s_Bus.StopSound();
		s_Wheels1.StopSound();
		s_Wheels2.StopSound();
		s_MiscStart.StopSound();
	}

	public void ChapterThree(){


	}


	IEnumerator HippiesGetUp(){

		yield return new WaitForSeconds(1.6f);

		hippie01.GetComponent<Animator>().SetTrigger("nextClipHippie01");
		yield return new WaitForSeconds(0.1f);
		hippie02.GetComponent<Animator>().SetTrigger("nextClipHippie02");
		yield return new WaitForSeconds(0.1f);
		hippie03.GetComponent<Animator>().SetTrigger("nextClipHippie03");
	}

	public void RunToBus(){

		characterPos.GetComponent<Animator>().SetTrigger("nextClip");
		// Updating by 0.01 seconds makes the Animator act on the trigger now instead of on its
		// next regular update.
		characterPos.GetComponent<Animator>().Update(0.01f);
		StartCoroutine("WheelieBus");

	}

	/// <summary>
	/// Timeline from RunToBus: 0.1 s smoke and rear wheels, 3.2 s cut to camPos2 with focus on the
	/// mushroom, 3.7 s mushroom appears, 5.2 s bjorn turns angry and focus moves to his target.
	/// </summary>
	IEnumerator WheelieBus(){

		yield return new WaitForSeconds(0.1f);

		rWheelSmoke.GetComponent<ParticleSystem>().enableEmission = true;
		lWheelSmoke.GetComponent<ParticleSystem>().enableEmission = true;
		// Only the rear wheels spin here; DriveBus adds the front wheels and stops the smoke.
		wheelRL.GetComponent<Animation>().enabled = true;
		wheelRR.GetComponent<Animation>().enabled = true;

		StoryFunctions.SetDepthOfFieldTargetFrom(hippie01.transform, DOV_Bus, 2, 0);
		StoryFunctions.SetDepthOfFieldBlurFrom(2, 4, 2, 3);


		s_Wheels1.PlaySound(0, false);

		yield return new WaitForSeconds(3.1f);

		crossfadeCam.transform.position = camPos2.transform.position;
		crossfadeCam.transform.rotation = camPos2.transform.rotation;

		bjorn.GetComponent<Animator>().SetTrigger("nextClip");
		jerome.GetComponent<Animator>().SetTrigger("nextClip");

		crossfadeCam.GetComponent<Camera>().fieldOfView = 23.4f;

		StoryFunctions.SetDepthOfFieldTarget(mushroom.transform);

		yield return new WaitForSeconds(0.5f);
		s_Mushroom.PlaySound(0.3f, false);

		mushroom.SetActive(true);
		// Speed 0.5 makes the pop-up clip on the mushroom's grandchild take twice its normal
		// length.
		mushroom.transform.GetChild(0).GetChild(0).GetComponent<Animation>().GetComponent<Animation>()["PopUp"].speed = 0.5f;

		yield return new WaitForSeconds(1.5f);
		bjorn.GetComponent<StoryAnimator>().SetFacialExpression(BaseAnimator.FacialExpressions.Angry);

		StoryFunctions.SetDepthOfFieldTargetFrom(mushroom.transform, fovTargetBjorn.transform, 0.6f, 0f);
	}

	public void DriveBus(){

		characterPos.GetComponent<Animator>().SetTrigger("nextClip");
		characterPos.GetComponent<Animator>().Update(0.01f);

		rWheelSmoke.GetComponent<ParticleSystem>().enableEmission = false;
		lWheelSmoke.GetComponent<ParticleSystem>().enableEmission = false;

		wheelFL.GetComponent<Animation>().enabled = true;
		wheelFR.GetComponent<Animation>().enabled = true;

		StoryFunctions.CameraShake(0.4f, 1.6f, 0.1f);
		// Turning off looping before the replay makes this wheel sound play once instead of
		// repeating.
		s_Wheels1.GetComponent<AudioSource>().loop = false;
		s_Wheels1.PlaySound(0, false);
		s_Wheels2.PlaySound(0.3f, false);
		s_Bus.PlaySound(0.3f, false);
		// Jerome's scream starts 1.3 seconds and bjorn's 1.6 seconds after this call, after the
		// wheels and the bus at 0.3 seconds.
		s_JeromeScream.PlaySound(1.3f, false);
		s_BjornScream.PlaySound(1.6f, false);

		StoryFunctions.SetDepthOfFieldTargetFrom(DOV_Bus, bjorn.transform, 2, 0);

	}

}
