/*
 * Plays a scripted cutscene at the roundabout: a camera rig, a character-position rig and five
 * dialog characters are driven through a sequence of shots, expressions, prop swaps and sounds.
 * Start caches the characters and sets up the first shot, Update keeps one beehive aligned with
 * the level's tree field, and the public C03Start, C03NextPos and C03End members are entry points
 * called from outside this class. Most shot changes set an integer "pos" on the Animator that is
 * the parent of chapterThreeCam, then force that Animator to update so the cut lands at once.
 * OnDisable cancels this component's coroutines and restores the sign, the bus-driver window and
 * several sounds.
 */
using UnityEngine;
using System.Collections;

public class C03 : MonoBehaviour {

	public GameObject crossfadeCam;
	public GameObject chapterThreeCam;
	public GameObject chapterThreeCharacterPos;
	public GameObject chapterThreeCharacterPosOnce;
	public GameObject chapterThreeBus;
	public GameObject beehive;
	public GameObject honeyBarrel;
	public GameObject beeStick;
	public GameObject beeStickPhysics;
	public GameObject beehiveDrop;
	public GameObject bees;
	public GameObject beehiveThrow;

	public GameObject treeFieldBeehive;
	public GameObject guitar; //finn's
	public GameObject flyingGuitar;
	public GameObject busDriver;

	public SoundScript s_Footsteps;
    public SoundScript s_Bees;
	public SoundScript s_BeeHiveFall;
	public SoundScript s_Throw;
	public SoundScript s_IdleEngine;
	public SoundScript s_LocalBees;
	public SoundScript s_Hippie;
	public SoundScript s_FinnFloorsBjorn;
	public SoundScript s_HippiesJumpBjorn;

	Material guitarMaterial;

	float previousTime = 0;

	GameObject bjorn;
	GameObject jerome;
	GameObject hippie01;
	GameObject hippie02;
	GameObject finn;

	Level_RoundaboutPublic roundaboutPublic;

	void Awake(){

        // Replaces any value set in the inspector with the shared crossfade camera, so every later
        // use of crossfadeCam moves that camera.
        crossfadeCam = CameraScript.cameraScript.crossfadeCamera.gameObject;

	}

	// Use this for initialization
	void Start () {
	
		previousTime = Time.time;

		// Start needs the current level to carry Level_RoundaboutPublic, because Update and
		// OnDisable read its treeField and sign without a null check.
		roundaboutPublic = GameManager.gameManager.currentLevel.GetComponent<Level_RoundaboutPublic>();

		// Shot 1 of the camera rig; later steps select shots 2 to 10, and one step returns to shot
		// 6.
		chapterThreeCam.transform.parent.GetComponent<Animator>().SetInteger("pos", 1);

		// Snaps the crossfade camera onto the shot before the pan begins, so the pan does not
		// start from wherever the camera was.
		crossfadeCam.transform.position = chapterThreeCam.transform.position;
		crossfadeCam.transform.rotation = chapterThreeCam.transform.rotation;

		chapterThreeCharacterPos.GetComponent<Animator>().SetBool("approachRoundabout", true);
		chapterThreeCharacterPosOnce.GetComponent<Animator>().SetBool("approachRoundabout", true);
		
		// Starting the clip and then setting its speed to 0 holds the bus on its first frame until
		// C03End sets the speed back to 1.
		chapterThreeBus.GetComponent<Animation>().Play();
		chapterThreeBus.GetComponent<Animation>()["StoryChapterThree"].speed = 0;

		StoryFunctions.CamPan(crossfadeCam, chapterThreeCam, 999999, 0.15f, 0.3f);

		// Dialog indices 0 to 4 must match the dialog setup's character order, since every later
		// step addresses characters through these fields.
		bjorn = GameManager.gameManager.dialogManager.GetCharacterByIndex(0);
		jerome = GameManager.gameManager.dialogManager.GetCharacterByIndex(1);
		hippie01 = GameManager.gameManager.dialogManager.GetCharacterByIndex(2);
		hippie02 = GameManager.gameManager.dialogManager.GetCharacterByIndex(3);
		finn = GameManager.gameManager.dialogManager.GetCharacterByIndex(4);

		// All five share cutscene 3; the "character" value (bjorn 1, jerome 2, hippies 3 and 4,
		// finn 5) picks each one's branch.
		bjorn.GetComponent<Animator>().SetInteger("cutscene", 3);
		jerome.GetComponent<Animator>().SetInteger("cutscene", 3);
		hippie01.GetComponent<Animator>().SetInteger("cutscene", 3);
		hippie02.GetComponent<Animator>().SetInteger("cutscene", 3);
		finn.GetComponent<Animator>().SetInteger("cutscene", 3);

		jerome.GetComponent<Animator>().SetInteger("character", 2);
		bjorn.GetComponent<Animator>().SetInteger("character", 1);
		hippie01.GetComponent<Animator>().SetInteger("character", 3);
		hippie02.GetComponent<Animator>().SetInteger("character", 4);
		finn.GetComponent<Animator>().SetInteger("character", 5);

		// Only the hippies and finn advance their full-body clip here; bjorn and jerome advance
		// upper-body clips instead.
		hippie01.GetComponent<Animator>().SetTrigger("nextClip");
		hippie02.GetComponent<Animator>().SetTrigger("nextClip");
		finn.GetComponent<Animator>().SetTrigger("nextClip");

		// These coroutines run on the StoryAnimator components, so StopAllCoroutines in OnDisable
		// does not stop them.
		jerome.GetComponent<StoryAnimator>().StartCoroutine("FadeInLayer", 2);
		bjorn.GetComponent<StoryAnimator>().StartCoroutine("FadeInLayer", 2);

		bjorn.GetComponent<StoryAnimator>().SetFacialExpression(BaseAnimator.FacialExpressions.Normal);
		jerome.GetComponent<StoryAnimator>().SetFacialExpression(BaseAnimator.FacialExpressions.Jolly);

		DialogCharacters.dialogCharacters.GiveObject(hippie01, beeStick, true, false, string.Empty);
		DialogCharacters.dialogCharacters.GiveObject(hippie02, beehive, true, false, string.Empty);

		// Hides the accessory in slot 1 before the guitar is attached under the spine bone path.
		finn.GetComponent<PlayerVisuals>().currentAccessory[1].gameObject.SetActive(false);
		DialogCharacters.dialogCharacters.GiveObject(finn, guitar, true, true, "Human_Spine1/Human_Spine2");


		// Kept hidden until C03NextPos09 swaps it in for the held guitar.
		flyingGuitar.SetActive(false);

		// Hidden sign comes back in C03NextPos02, or in OnDisable if the scene ends early.
		roundaboutPublic.sign.SetActive(false);

		crossfadeCam.GetComponent<Camera>().fieldOfView = 36;

		bjorn.GetComponent<Animator>().SetTrigger("nextClipUpperBody");
		jerome.GetComponent<Animator>().SetTrigger("nextClipUpperBody");



		StoryFunctions.SetDepthOfFieldActive(true);
		StoryFunctions.SetDepthOfFieldBlur(3);

		StoryFunctions.SetDepthOfFieldTarget(bjorn.transform);

		// Walking is frozen with moveSpeed preset to 6.5; C03StartDelay turns MoveFeet back on 2
		// seconds after C03Start.
		bjorn.GetComponentInParent<MoveFeet>().enabled = false;
		jerome.GetComponentInParent<MoveFeet>().enabled = false;

		bjorn.GetComponent<Animator>().SetFloat("moveSpeed", 6.5f);
		jerome.GetComponent<Animator>().SetFloat("moveSpeed", 6.5f);
	}

	/// <summary>
	/// Copies the tree field's pose every frame, so treeFieldBeehive follows it even while it
	/// moves.
	/// </summary>
	public void Update(){
		treeFieldBeehive.transform.position = roundaboutPublic.treeField.transform.position;
		treeFieldBeehive.transform.rotation = roundaboutPublic.treeField.transform.rotation;
	}
	
	public void C03Start(){

		s_IdleEngine.PlaySound(0, false);
		s_LocalBees.PlaySound(0, false);
		s_Footsteps.PlaySound(0, false);

		StartCoroutine("C03StartDelay");
	}

	/// <summary>
	/// If the current level is not a Level_Roundabout, the "as" cast gives null and the call
	/// throws.
	/// </summary>
	IEnumerator C03StartDelay(){

		yield return new WaitForSeconds(0.5f);

		#pragma warning disable
		(GameManager.gameManager.currentLevel as Level_Roundabout).ActivateBeeHives(false);

		// With the first wait, walking resumes 0.5 + 1.5 = 2 seconds after C03Start.
		yield return new WaitForSeconds(1.5f);

		bjorn.GetComponentInParent<MoveFeet>().enabled = true;
		bjorn.GetComponentInParent<MoveFeet>().SetStartDistanceTravelled(6.5f);

		jerome.GetComponentInParent<MoveFeet>().enabled = true;
		jerome.GetComponentInParent<MoveFeet>().SetStartDistanceTravelled(6.5f);

	}

	/// <summary>
	/// StopAllCoroutines only cancels coroutines started on this component, such as the delays
	/// below.
	/// </summary>
	void OnDisable(){

		StopAllCoroutines();
		StoryFunctions.StopCamPan();

		roundaboutPublic.sign.SetActive(true);

		busDriver.GetComponent<BusDriverAnimator>().Window(true);

		s_Footsteps.StopSound();
		s_Bees.StopSound();
		s_IdleEngine.StopSound();
		s_Hippie.StopSound();
	}

	/// <summary>
	/// Swaps layer 2 for layer 1 on both walkers; bjorn's upper-body clip advances now and jerome's
	/// 0.7 seconds later.
	/// </summary>
	public void C03NextPos01(){

		jerome.GetComponent<StoryAnimator>().StartCoroutine("FadeOutLayer", 2);
		bjorn.GetComponent<StoryAnimator>().StartCoroutine("FadeOutLayer", 2);

		jerome.GetComponent<StoryAnimator>().StartCoroutine("FadeInLayer", 1);
		bjorn.GetComponent<StoryAnimator>().StartCoroutine("FadeInLayer", 1);


		bjorn.GetComponent<Animator>().SetTrigger("nextClipUpperBody");

		StartCoroutine("C03NextPos01Delay");
	}

	IEnumerator C03NextPos01Delay(){

		yield return new WaitForSeconds(0.7f);

		previousTime = Time.time;
		jerome.GetComponent<Animator>().SetTrigger("nextClipUpperBody");
		

	}

	public void C03NextPos02(){

		chapterThreeCam.transform.parent.GetComponent<Animator>().SetInteger("pos", 2);
		// Updating by 0.01 seconds makes the Animator evaluate the new "pos" now instead of on its
		// next regular update, so the camera cuts this frame.
		chapterThreeCam.transform.parent.GetComponent<Animator>().Update(0.01f);

		roundaboutPublic.sign.SetActive(true);

		bjorn.GetComponent<Animator>().SetTrigger("nextClipUpperBody");

		StartCoroutine("C03NextPos02Delay");
	}

	IEnumerator C03NextPos02Delay(){

		// Waiting until the end of the frame makes the blur, focus and field-of-view changes land
		// in the same frame as the cut to shot 2.
		yield return new WaitForEndOfFrame();

		StoryFunctions.SetDepthOfFieldBlur(4);
		StoryFunctions.SetDepthOfFieldTarget(hippie02.transform);

		crossfadeCam.GetComponent<Camera>().fieldOfView = 24;

		// Shot 3 comes 1.7 seconds after shot 2, and shot 4 another 1.46 seconds later, about 3.16
		// seconds in all.
		yield return new WaitForSeconds(1.7f);

		chapterThreeCam.transform.parent.GetComponent<Animator>().SetInteger("pos", 3);
		chapterThreeCam.transform.parent.GetComponent<Animator>().Update(0.01f);

		yield return new WaitForEndOfFrame();

		crossfadeCam.GetComponent<Camera>().fieldOfView = 16.8f;


		yield return new WaitForSeconds(1.46f);

		chapterThreeCam.transform.parent.GetComponent<Animator>().SetInteger("pos", 4);
		chapterThreeCam.transform.parent.GetComponent<Animator>().Update(0.01f);

		StoryFunctions.SetDepthOfFieldTarget(hippie01.transform);
		StoryFunctions.SetDepthOfFieldTargetFrom(hippie01.transform, hippie02.transform, 0.3f, 0.5f);

		previousTime = Time.time;

		yield return new WaitForEndOfFrame();

		// Returns to the default 36 used in Start after the narrower 24 and 16.8 of shots 2 and 3.
		crossfadeCam.GetComponent<Camera>().fieldOfView = 36;

	}

	public void C03NextPos03(){

		// Focus goes to finn first; the call below then moves it over from hippie02 while the blur
		// changes from 4 to 2.
		StoryFunctions.SetDepthOfFieldTarget(finn.transform);
		chapterThreeCam.transform.parent.GetComponent<Animator>().SetInteger("pos", 5);
		chapterThreeCam.transform.parent.GetComponent<Animator>().Update(0.01f);
		previousTime = Time.time;

		StartCoroutine("C03NextPos03Delay");

		StoryFunctions.SetDepthOfFieldTargetFrom(finn.transform, hippie02.transform, 0.5f, 1.3f);
		StoryFunctions.SetDepthOfFieldBlurFrom(4, 2, 0.5f, 1.3f);
	}

	/// <summary>
	/// Finn's clip advances 1 second after C03NextPos03 and both hippies' clips 3 seconds after
	/// that, 4 seconds in.
	/// </summary>
	IEnumerator C03NextPos03Delay(){

		yield return new WaitForSeconds(1f);
		finn.GetComponent<Animator>().SetTrigger("nextClip");
		yield return new WaitForSeconds(3);
		hippie01.GetComponent<Animator>().SetTrigger("nextClip");
		hippie02.GetComponent<Animator>().SetTrigger("nextClip");
	}

	public void C03NextPos04(){

		// Each "nextPos" moves the character rig one stage on; this file fires it in C03NextPos04,
		// C03NextPos06Delay and three times in C03NextPos09Delay.
		chapterThreeCharacterPos.GetComponent<Animator>().SetTrigger("nextPos");
		chapterThreeCharacterPos.GetComponent<Animator>().Update(0.01f);
	}

	public void C03NextPos05(){

		StoryFunctions.SetDepthOfFieldBlur(4);
		StoryFunctions.SetDepthOfFieldTarget(bjorn.transform);

		bjorn.GetComponent<Animator>().SetTrigger("nextClipUpperBody");

		chapterThreeCam.transform.parent.GetComponent<Animator>().SetInteger("pos", 6);
		chapterThreeCam.transform.parent.GetComponent<Animator>().Update(0.01f);

		previousTime = Time.time;
	}

	public void C03NextPos06(){

		// Through the chained coroutines, the rig moves after 1.6 seconds and bjorn shouts 1
		// second later, 2.6 seconds after this call.
		StartCoroutine("C03NextPos06Delay");

	}

	IEnumerator C03NextPos06Delay(){

		yield return new WaitForSeconds(1.6f);

		chapterThreeCharacterPos.GetComponent<Animator>().SetTrigger("nextPos");
		chapterThreeCharacterPos.GetComponent<Animator>().Update(0.01f);

		bjorn.GetComponent<Animator>().SetTrigger("nextClipUpperBody");

		StartCoroutine("C03NextPos07Delay");
	}


	public void C03NextPos07(){

	}

	IEnumerator C03NextPos07Delay(){
		
		yield return new WaitForSeconds(1f);
		bjorn.GetComponent<StoryAnimator>().SetFacialExpression(BaseAnimator.FacialExpressions.Shouting2);

	}

	public void C03NextPos08(){

		StoryFunctions.SetDepthOfFieldTarget(finn.transform);
		chapterThreeCam.transform.parent.GetComponent<Animator>().SetInteger("pos", 7);
		chapterThreeCam.transform.parent.GetComponent<Animator>().Update(0.01f);

		// Finn and hippie02 advance their clips as the guitar is handed over with different
		// GiveObject flags from Start.
		finn.GetComponent<Animator>().SetTrigger("nextClip");
		hippie02.GetComponent<Animator>().SetTrigger("nextClip");

		DialogCharacters.dialogCharacters.GiveObject(finn, guitar, false, false, string.Empty);

	}

	public void C03NextPos09(){

		// Swaps props: the flying guitar appears while the stick, hive and barrel held earlier are
		// hidden.
		flyingGuitar.SetActive(true);
		beeStick.SetActive(false);
		beehive.SetActive(false);
		honeyBarrel.SetActive(false);


		s_FinnFloorsBjorn.PlaySound(0.2f, false);

		StartCoroutine("C03NextPos09Delay");
	}

	/// <summary>
	/// Timeline from the call: 0.6 s reactions, 1.0 s guitar fade, 4.25 s back to shot 6, 5.45 s
	/// hive drop, 5.8 s and 6.8 s jerome reacts, 8.3 s shot 9 and the throw, 9.3 s bees, 9.5 s
	/// flailing, 9.8 s focus shift and hippie sound.
	/// </summary>
	IEnumerator C03NextPos09Delay(){

		chapterThreeCharacterPos.GetComponent<Animator>().SetTrigger("nextPos");
		chapterThreeCharacterPos.GetComponent<Animator>().Update(0.01f);

		chapterThreeCam.transform.parent.GetComponent<Animator>().SetInteger("pos", 8);
		chapterThreeCam.transform.parent.GetComponent<Animator>().Update(0.01f);
		previousTime = Time.time;

		StoryFunctions.SetDepthOfFieldTarget(bjorn.transform);


		yield return new WaitForEndOfFrame();

		crossfadeCam.GetComponent<Camera>().fieldOfView = 30;

		// The held guitar is hidden at the end of the frame in which the flying one is on screen.
		guitar.SetActive(false);

		yield return new WaitForSeconds(0.6f);

		bjorn.GetComponent<StoryAnimator>().SetFacialExpression(BaseAnimator.FacialExpressions.Shamed);
		bjorn.GetComponent<Animator>().SetTrigger("nextClip");
		bjorn.GetComponent<StoryAnimator>().StartCoroutine("FadeOutLayer", 1);
		jerome.GetComponent<StoryAnimator>().StartCoroutine("FadeOutLayer", 1);

		finn.GetComponent<Animator>().SetTrigger("nextClip");
		hippie01.GetComponent<Animator>().SetTrigger("nextClip");
		hippie02.GetComponent<Animator>().SetTrigger("nextClip");

		yield return new WaitForSeconds(0.4f);

		// The fade takes about 0.18 seconds, well inside the 3.25-second wait before flyingGuitar
		// is turned off.
		StartCoroutine("FadeGuitar");

		yield return new WaitForSeconds(3.25f);

		flyingGuitar.SetActive(false);

		chapterThreeCam.transform.parent.GetComponent<Animator>().SetInteger("pos", 6);
		chapterThreeCam.transform.parent.GetComponent<Animator>().Update(0.01f);
		previousTime = Time.time;

		jerome.GetComponent<Animator>().SetTrigger("nextClip");

		jerome.GetComponent<StoryAnimator>().SetFacialExpression(BaseAnimator.FacialExpressions.Sigh);
		finn.GetComponent<StoryAnimator>().SetFacialExpression(BaseAnimator.FacialExpressions.Angry);

		StoryFunctions.SetDepthOfFieldTarget(jerome.transform);
		  
		yield return new WaitForEndOfFrame();

		crossfadeCam.GetComponent<Camera>().fieldOfView = 36;

		yield return new WaitForSeconds(1.2f);

		beehiveDrop.GetComponent<Animation>().Play();
		s_BeeHiveFall.PlaySound(0, false);

		yield return new WaitForSeconds(0.35f);

		jerome.GetComponent<StoryAnimator>().SetFacialExpression(BaseAnimator.FacialExpressions.Confused2);
		jerome.GetComponent<Animator>().SetTrigger("nextClip");

		yield return new WaitForSeconds(1f);

		jerome.GetComponent<Animator>().SetTrigger("nextClip");
		StoryFunctions.SetExpression(jerome.GetComponent<BaseAnimator>(), BaseAnimator.FacialExpressions.Supercilious, 1);

		yield return new WaitForSeconds(1.5f);

		chapterThreeCam.transform.parent.GetComponent<Animator>().SetInteger("pos", 9);
		chapterThreeCam.transform.parent.GetComponent<Animator>().Update(0.01f);

		chapterThreeCharacterPos.GetComponent<Animator>().SetTrigger("nextPos");
		chapterThreeCharacterPos.GetComponent<Animator>().Update(0.01f);

		StoryFunctions.SetDepthOfFieldTarget(bjorn.transform);

		beehiveThrow.SetActive(true);
		beehiveThrow.GetComponent<Animation>().Play();
		s_Throw.PlaySound(0, false);

		yield return new WaitForEndOfFrame();

		crossfadeCam.GetComponent<Camera>().fieldOfView = 30;

		yield return new WaitForSeconds(0.5f);
		s_BeeHiveFall.PlaySound(0, false);

		yield return new WaitForSeconds(0.5f);

		bees.SetActive(true);
		// Bees start at a tenth of their size and grow to local scale 1 over 0.5 seconds with a
		// cubic ease-out.
		bees.transform.localScale = new Vector3(0.1f, 0.1f, 0.1f);
		s_Bees.PlaySound(0, false);
		iTween.ScaleTo(bees, iTween.Hash("scale", Vector3.one, "time", 0.5f, "islocal", true, "easetype", iTween.EaseType.easeOutCubic));
		beeStick.SetActive(false);
		// The stick is swapped for its physics copy as the bees appear.
		beeStickPhysics.SetActive(true);

		yield return new WaitForSeconds(0.2f);

		chapterThreeCharacterPos.GetComponent<Animator>().SetTrigger("nextPos");
		chapterThreeCharacterPos.GetComponent<Animator>().Update(0.01f);

		busDriver.GetComponent<BusDriverAnimator>().Window(true);


		// Each flailing character also fades in layer 1 and advances its clip.
		hippie01.GetComponent<Animator>().SetBool("flailing", true);
		hippie01.GetComponent<StoryAnimator>().StartCoroutine("FadeInLayer", 1);
		hippie02.GetComponent<Animator>().SetBool("flailing", true);
		hippie02.GetComponent<StoryAnimator>().StartCoroutine("FadeInLayer", 1);

		finn.GetComponent<Animator>().SetBool("flailing", true);
		finn.GetComponent<StoryAnimator>().StartCoroutine("FadeInLayer", 1);

		hippie01.GetComponent<Animator>().SetTrigger("nextClip");
		hippie02.GetComponent<Animator>().SetTrigger("nextClip");
		finn.GetComponent<Animator>().SetTrigger("nextClip");

		bjorn.GetComponent<Animator>().SetTrigger("nextClip");

		StoryFunctions.SetExpression(bjorn.GetComponent<BaseAnimator>(), BaseAnimator.FacialExpressions.Confused2, 1.5f);

		yield return new WaitForSeconds(0.3f);

		StoryFunctions.SetDepthOfFieldTargetFrom(bjorn.transform, finn.transform, 0.3f, 0f);
		StoryFunctions.SetDepthOfFieldBlurFrom(2, 4, 0.3f, 0f);


		s_Hippie.PlaySound(0, false);

	}

	IEnumerator FadeGuitar()
	{
		// Renderer.material gives a per-renderer instance in Unity; caching it means only the
		// first call looks it up.
		if (guitarMaterial == null)
		{
			guitarMaterial = flyingGuitar.GetComponent<Renderer>().material;
			flyingGuitar.GetComponent<Renderer>().material = guitarMaterial;
		}
		
		float time = 0f;

		// Each frame sets the blend shape to time*555 and alpha to 1 - time/0.18; at 0.09 seconds
		// that is weight 49.95 and alpha 0.5, reaching about 100 and 0 as time nears 0.18.
		while (time < 0.18)
		{
			flyingGuitar.GetComponent<SkinnedMeshRenderer>().SetBlendShapeWeight(0, time*555);
			float alpha = 1 - Mathf.Clamp01(time / 0.18f);
			Color newColor = guitarMaterial.color;
			newColor.a = alpha;
			guitarMaterial.color = newColor;
			yield return 0;
			time += Time.deltaTime;
		}
	}

	public void C03NextPos10(){

		chapterThreeCam.transform.parent.GetComponent<Animator>().SetInteger("pos", 10);
		chapterThreeCam.transform.parent.GetComponent<Animator>().Update(0.01f);

		finn.GetComponent<Animator>().SetBool("flailing", false);

		// Hides the barrel's first child and shows the second, then moves the second under the
		// character rig so it follows that rig.
		honeyBarrel.transform.GetChild(0).gameObject.SetActive(false);
		honeyBarrel.transform.GetChild(1).gameObject.SetActive(true);
		// Once it has a new parent, GetChild(1) on honeyBarrel names a different object, so this
		// step works as written only the first time.
		honeyBarrel.transform.GetChild(1).transform.parent = chapterThreeCharacterPos.transform;
	}

	/// <summary>
	/// As a public iterator it does nothing when simply called; the caller must pass it to
	/// StartCoroutine.
	/// </summary>
	public IEnumerator C03End(){

		yield return new WaitForSeconds(8f);
		// Resumes the bus clip held at speed 0 since Start, 8 seconds after the coroutine starts.
		chapterThreeBus.GetComponent<Animation>()["StoryChapterThree"].speed = 1;
	}

}
