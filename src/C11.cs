/*
 * Plays a scripted cutscene. Start snaps the shared crossfade camera to the cameraPos anchor and
 * fetches three characters by dialog index. It sets each one's Animator "cutscene" and "character"
 * integers, calls Die on the whale boss, and hides level props along with two characters' bodies
 * and heads. The public C11 step methods are called from outside; they advance the cameraPos and
 * characterPos Animators, fire "nextClip" triggers and reveal the hidden characters, partly
 * through coroutines. OnDisable stops those coroutines and shows everything Start hid.
 */
using System.Collections.Generic;
using System.Collections;
using RootMotion.FinalIK;
using UnityEngine.UI;
using Rewired.Integration.UnityUI;
using UnityEngine;
using UnityEngine.SceneManagement;

public class C11 : MonoBehaviour {

	/// <summary>
	/// Whatever is assigned in the inspector is replaced in Awake by the camera script's crossfade
	/// camera.
	/// </summary>
	public GameObject crossfadeCam;
	public GameObject cameraPos, characterPos;
	public GameObject whaleBoss;
    public GameObject fire;

    float previousTime;
	GameObject centerCap;
	GameObject bjorn, jerome, captain;
    Level_OilRigPublic oilRigPublic;

	public SoundScript s_Flame, s_Jump;
 

	void Awake () {
		crossfadeCam = CameraScript.cameraScript.crossfadeCamera.gameObject;
	}

	void Start () {
        oilRigPublic = GameManager.gameManager.currentLevel.GetComponent<Level_OilRigPublic>();

        previousTime = Time.time;

        //						CAMERA
        crossfadeCam.transform.position = cameraPos.transform.position;
        crossfadeCam.transform.rotation = cameraPos.transform.rotation;
        // Start sets the far clip to 380; OnDisable writes 310, a fixed value rather than whatever
        // the camera had before.
        crossfadeCam.GetComponent<Camera>().fieldOfView = 35.1f;
        crossfadeCam.GetComponent<Camera>().farClipPlane = 380f;
        // The camera is snapped to the anchor's position and rotation before the pan is started on
        // that same anchor.
        StoryFunctions.CamPan(crossfadeCam, cameraPos, 999999, 0.15f, 0.3f);

        //				CHARACTERS
        bjorn = GameManager.gameManager.dialogManager.GetCharacterByIndex(0);
        // Indices 0, 1 and 2 (Bjorn above, Jerome here, the captain next) must match the order in
        // which the dialog manager holds this scene's characters, or the roles get swapped.
        jerome = GameManager.gameManager.dialogManager.GetCharacterByIndex(1);
        captain = GameManager.gameManager.dialogManager.GetCharacterByIndex(2);

        //			CUTSCENENUMBER OUR CHARACTER ANIMATIONS
        bjorn.GetComponent<Animator>().SetInteger("cutscene", 11);
        jerome.GetComponent<Animator>().SetInteger("cutscene", 11);
        captain.GetComponent<Animator>().SetInteger("cutscene", 11);

        //			CHARACTERS INTEGER OUR CHARACTER ANIMATIONS
        bjorn.GetComponent<Animator>().SetInteger("character", 1);
        jerome.GetComponent<Animator>().SetInteger("character", 2);
        captain.GetComponent<Animator>().SetInteger("character", 3);

        // The triggers come after both integers are set, so any transition they fire can already
        // read cutscene 11 and the character's number.
        bjorn.GetComponent<Animator>().SetTrigger("nextClip");
        jerome.GetComponent<Animator>().SetTrigger("nextClip");
        captain.GetComponent<Animator>().SetTrigger("nextClip");

        //			HIDE RECONSTRUCTED MAP BITS
        oilRigPublic.whaleSkeleton.SetActive(false);
        // Both props are shown again in OnDisable, but only when oilRigPublic was found.
        oilRigPublic.oilrigFence.SetActive(false);

        //boss body dies
        whaleBoss.GetComponent<WhaleBossAnimator>().Die();
		// The as cast yields null unless the current level is a Level_OilRig, so this line
		// requires that level type.
		centerCap = (GameManager.gameManager.currentLevel as Level_OilRig).centerCap;
		centerCap.SetActive(false);

		//hide bodies and heads until they appear
		jerome.transform.FindChild("HumanBody").GetComponent<SkinnedMeshRenderer>().enabled = false;
		// Jerome stays hidden until C11NextPos04Delay and the captain until half a second after
		// that; OnDisable shows both as well.
		jerome.GetComponent<PlayerVisuals>().headObj.transform.parent.gameObject.SetActive(false);
		captain.transform.FindChild("HumanBody").GetComponent<SkinnedMeshRenderer>().enabled = false;
		captain.GetComponent<PlayerVisuals>().headObj.transform.parent.gameObject.SetActive(false);

        StoryFunctions.SetDepthOfFieldActive(true);
        StoryFunctions.SetDepthOfFieldBlur(5);
        StoryFunctions.SetDepthOfFieldTarget(transform);
    }

    void OnDisable() {
        this.StopAllCoroutines();

        jerome.transform.FindChild("HumanBody").GetComponent<SkinnedMeshRenderer>().enabled = true;
        jerome.GetComponent<PlayerVisuals>().headObj.transform.parent.gameObject.SetActive(true);
        captain.transform.FindChild("HumanBody").GetComponent<SkinnedMeshRenderer>().enabled = true;
        captain.GetComponent<PlayerVisuals>().headObj.transform.parent.gameObject.SetActive(true);

        // Unity's bool conversion is false for null or destroyed objects, so these restores are
        // skipped when Start never found them.
        if (centerCap) {
            centerCap.SetActive(true);
        }

        if (oilRigPublic) {
            oilRigPublic.whaleSkeleton.SetActive(true);
            oilRigPublic.oilrigFence.SetActive(true);
        }

        crossfadeCam.GetComponent<Camera>().farClipPlane = 310f;

    }

    public void C11Start() {
        // Started by name, so StopAllCoroutines in OnDisable can end it; renaming the coroutine
        // breaks this call only at runtime.
        StartCoroutine("C11StartDelay");
    }
    /// <summary>
    /// Timeline: the flame sound plays at once; at 1.25 s the camera goes to pos 1, Bjorn gets his
    /// next clip and the fire is hidden; at 4.25 s Bjorn gets his next clip again.
    /// </summary>
    IEnumerator C11StartDelay() {

        s_Flame.PlaySound(0f, false);

        yield return new WaitForSeconds(1.25f);
        previousTime = Time.time;
        cameraPos.GetComponent<Animator>().SetInteger("pos", 1);
        // Ticks the Animator by 0.01 s by hand so the new "pos" value is acted on now rather than
        // at its next regular update.
        cameraPos.GetComponent<Animator>().Update(0.01f);
        bjorn.GetComponent<Animator>().SetTrigger("nextClip");

        fire.SetActive(false);

        yield return new WaitForSeconds(3f);
        bjorn.GetComponent<Animator>().SetTrigger("nextClip");
    }

    public void C11NextPos01() {
        previousTime = Time.time;

    }

    public void C11NextPos02() {
        previousTime = Time.time;

    }
    public void C11NextPos03() {
        previousTime = Time.time;

    }
    public void C11NextPos04() {
        cameraPos.GetComponent<Animator>().SetInteger("pos", 2);
        cameraPos.GetComponent<Animator>().Update(0.01f);
        StoryFunctions.SetDepthOfFieldTarget(jerome.transform);
        jerome.GetComponent<Animator>().SetTrigger("nextClip");

        StartCoroutine("C11NextPos04Delay");

        previousTime = Time.time;

    }
    IEnumerator C11NextPos04Delay() {
        // Waits until the end of this frame, after Jerome's new clip has been triggered, before
        // making his body and head visible.
        yield return new WaitForEndOfFrame();
        jerome.transform.FindChild("HumanBody").GetComponent<SkinnedMeshRenderer>().enabled = true;
        jerome.GetComponent<PlayerVisuals>().headObj.transform.parent.gameObject.SetActive(true);

        yield return new WaitForSeconds(0.5f);
        captain.GetComponent<Animator>().SetTrigger("nextClip");
        captain.GetComponent<Animator>().Update(0.01f);

        captain.transform.FindChild("HumanBody").GetComponent<SkinnedMeshRenderer>().enabled = true;
        captain.GetComponent<PlayerVisuals>().headObj.transform.parent.gameObject.SetActive(true);
    }

    public void C11NextPos05() {
        StartCoroutine("C11NextPos05Delay");
        previousTime = Time.time;

    }
    IEnumerator C11NextPos05Delay() {

        // The camera anchor moves at once; the field of view (21.2) and the character move wait
        // for the end of the frame, and the jump sound and Jolly face come one second later.
        cameraPos.GetComponent<Animator>().SetInteger("pos", 3);
        cameraPos.GetComponent<Animator>().Update(0.01f);

        yield return new WaitForEndOfFrame();
        crossfadeCam.GetComponent<Camera>().fieldOfView = 21.2f;
        characterPos.GetComponent<Animator>().SetTrigger("nextPos");
        characterPos.GetComponent<Animator>().Update(0.01f);
        jerome.GetComponent<Animator>().SetTrigger("nextClip");

        yield return new WaitForSeconds(1f);
        s_Jump.PlaySound(0f, false);
        jerome.GetComponent<StoryAnimator>().SetFacialExpression(BaseAnimator.FacialExpressions.Jolly);
        StoryFunctions.SetDepthOfFieldTargetFrom(jerome.transform, captain.transform, 0.5f, 0.5f);

    }

    public void C11End() {
        previousTime = Time.time;
    }

}
