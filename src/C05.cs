/*
 * Drives a three-character cutscene (Bjorn, Jerome, Finn) by moving a shared crossfade camera and
 * advancing Animator states. Start places the camera, fetches the characters from the dialog
 * manager by index and starts their first clips. After that the class never calls its own public
 * step methods; each one changes the camera shot, the depth-of-field focus and the character
 * clips. Most steps set the camera Animator right away and change the field of view in a coroutine
 * after the frame ends. OnDisable stops coroutines and the pan, and restores any visibility the
 * steps changed.
 */
using UnityEngine;
using System.Collections;

public class C05 : MonoBehaviour
{
    public GameObject crossfadeCam, chapterSixOneCam, characterPos, hippieGlasses;
    private GameObject bjorn, jerome, finn, coach, bjorn2, jerome2;
    public Transform DOV_Insidebus;

    void Awake()
    {
        // Awake runs before Start, so the shared crossfade camera is fetched before Start moves
        // it. Any value assigned to this public field in the inspector is replaced here.
        crossfadeCam = CameraScript.cameraScript.crossfadeCamera.gameObject;
    }

    void Start()
    {
        // The crossfade camera takes the exact pose of the chapter camera, so the pan below starts
        // from that shot with no jump.
        crossfadeCam.transform.position = chapterSixOneCam.transform.position;
        crossfadeCam.transform.rotation = chapterSixOneCam.transform.rotation;

        // Dialog indices 0, 1 and 2 give Bjorn, Jerome and Finn. The Animator "character" values
        // below are these indices plus one.
        bjorn = GameManager.gameManager.dialogManager.GetCharacterByIndex(0);
        jerome = GameManager.gameManager.dialogManager.GetCharacterByIndex(1);
        finn = GameManager.gameManager.dialogManager.GetCharacterByIndex(2);

        // All three get the same cutscene value and each gets its own character value (Bjorn 1,
        // Jerome 2, Finn 3). Later steps only fire nextClip, so these integers stay fixed for the
        // whole scene.
        bjorn.GetComponent<Animator>().SetInteger("cutscene", 5);
        jerome.GetComponent<Animator>().SetInteger("cutscene", 5);
        finn.GetComponent<Animator>().SetInteger("cutscene", 5);

        bjorn.GetComponent<Animator>().SetInteger("character", 1);
        jerome.GetComponent<Animator>().SetInteger("character", 2);
        finn.GetComponent<Animator>().SetInteger("character", 3);

        bjorn.GetComponent<Animator>().SetTrigger("nextClip");
        jerome.GetComponent<Animator>().SetTrigger("nextClip");
        finn.GetComponent<Animator>().SetTrigger("nextClip");

        // Hippie glasses so we can see his eyes
        finn.GetComponent<PlayerVisuals>().currentAccessory[0].gameObject.SetActive(false);

        finn.transform.localPosition = new Vector3(0f, 0f, .084f);

        // 28.8 is also the field of view that NextPos, JeromeExplain and HippiePoint return to.
        crossfadeCam.GetComponent<Camera>().fieldOfView = 28.8f;
        StoryFunctions.CamPan(crossfadeCam, chapterSixOneCam, 999999, .15f, 0.3f);
        StoryFunctions.SetDepthOfFieldActive(true);
        StoryFunctions.SetDepthOfFieldBlur(4f);
        StoryFunctions.SetDepthOfFieldTarget(bjorn.transform);

    }

    void OnDisable()
    {
        // Every coroutine here is started by name on this component, so StopAllCoroutines also
        // ends any half-run step that has delayed work left.
        StopAllCoroutines();
        StoryFunctions.StopCamPan();

        // finn and jerome are assigned only in Start, so this cleanup needs Start to have run
        // first.
        finn.GetComponent<PlayerVisuals>().currentAccessory[0].gameObject.SetActive(true);

        // Enable Jerome when we're done
        jerome.transform.FindChild("HumanBody").GetComponent<SkinnedMeshRenderer>().enabled = true;
        // BjornQuestion hides Jerome's body mesh and head. Restoring both here keeps him visible
        // even if the scene ends before JeromeExplain turns them back on.
        jerome.GetComponent<PlayerVisuals>().headObj.transform.parent.gameObject.SetActive(true);
    }

    #region C05Start
    /// <summary>
    /// Setting "pos" and then calling Animator.Update(.01f) makes the camera rig evaluate its new
    /// state now, not on its next normal update. The coroutine then changes the field of view.
    /// </summary>
    public void ChangeCam1()
    {
        StoryFunctions.SetDepthOfFieldBlur(4f);
        StoryFunctions.SetDepthOfFieldTarget(DOV_Insidebus.transform);
        chapterSixOneCam.GetComponent<Animator>().SetInteger("pos", 5);
        chapterSixOneCam.GetComponent<Animator>().Update(.01f);
        // Coroutines are started by their string name, so renaming a coroutine method breaks this
        // call only at runtime and gives no compile error.
        StartCoroutine("ChangeCam1Coroutine");
    }

    IEnumerator ChangeCam1Coroutine()
    {
        // WaitForEndOfFrame resumes after the current frame has rendered, so that frame still uses
        // the old field of view.
        yield return new WaitForEndOfFrame();
        crossfadeCam.GetComponent<Camera>().fieldOfView = 33.2f;
    }

    public void NextPos()
    {
        StartCoroutine("NextPosCoroutine");
    }

    IEnumerator NextPosCoroutine()
    {
        // The part of a coroutine before its first yield runs at once inside StartCoroutine, so
        // the camera and characters move in the frame that calls NextPos.
        chapterSixOneCam.GetComponent<Animator>().SetInteger("pos", 1);
        chapterSixOneCam.GetComponent<Animator>().Update(.01f);
        characterPos.GetComponent<Animator>().SetTrigger("nextPos");
        characterPos.GetComponent<Animator>().Update(.01f);
        bjorn.GetComponent<Animator>().SetTrigger("nextClip");
        yield return new WaitForEndOfFrame();
        crossfadeCam.GetComponent<Camera>().fieldOfView = 28.8f;
        StoryFunctions.SetDepthOfFieldBlur(3f);
        StoryFunctions.SetDepthOfFieldTarget(finn.transform);
    }

    public void BjornQuestion()
    {
        // "pos" picks a camera state by value, not by step count. Steps use 5, 1, 2, 6 and 7, and
        // HippiePoint reuses 1.
        chapterSixOneCam.GetComponent<Animator>().SetInteger("pos", 2);
        chapterSixOneCam.GetComponent<Animator>().Update(.01f);
        StoryFunctions.SetDepthOfFieldTarget(bjorn.transform);

        // Jerome's body renderer and head are hidden together. JeromeExplain and OnDisable undo
        // both, so any change here must be mirrored in those two places.
        jerome.transform.FindChild("HumanBody").GetComponent<SkinnedMeshRenderer>().enabled = false;
        jerome.GetComponent<PlayerVisuals>().headObj.transform.parent.gameObject.SetActive(false);
        bjorn.GetComponent<Animator>().SetTrigger("nextClip");
        StartCoroutine("BjornQuestionCoroutine"); 
    }

    IEnumerator BjornQuestionCoroutine()
    {
        yield return new WaitForEndOfFrame();
        characterPos.GetComponent<Animator>().SetTrigger("nextPos");
        characterPos.GetComponent<Animator>().Update(.01f);
        // Finn's next clip starts one second after the characters move, which is one frame after
        // BjornQuestion is called.
        yield return new WaitForSeconds(1f);
        finn.GetComponent<Animator>().SetTrigger("nextClip");
    }

    public void StopShake()
    {
        chapterSixOneCam.GetComponent<Animator>().SetInteger("pos", 6);
        chapterSixOneCam.GetComponent<Animator>().Update(.01f);
        StoryFunctions.SetDepthOfFieldTarget(finn.transform);
        StoryFunctions.SetDepthOfFieldBlur(4f);
        characterPos.GetComponent<Animator>().SetTrigger("nextPos");
        characterPos.GetComponent<Animator>().Update(.01f);
        finn.GetComponent<Animator>().SetTrigger("nextClip");
        StartCoroutine("StopShakeCoroutine"); 
    }

    IEnumerator StopShakeCoroutine()
    {
        yield return new WaitForEndOfFrame();
        // 41 is the widest field of view used in this scene.
        crossfadeCam.GetComponent<Camera>().fieldOfView = 41f;
    }

    public void JeromeExplain()
    {
        jerome.GetComponent<Animator>().SetTrigger("nextClip");
        jerome.transform.FindChild("HumanBody").GetComponent<SkinnedMeshRenderer>().enabled = true;
        jerome.GetComponent<PlayerVisuals>().headObj.transform.parent.gameObject.SetActive(true);
        StartCoroutine("JeromeExplainDelay");
    }

    IEnumerator JeromeExplainDelay()
    {
        // The camera state is set before the yield, so it changes in the calling frame and only
        // the field of view waits.
        chapterSixOneCam.GetComponent<Animator>().SetInteger("pos", 7);
        chapterSixOneCam.GetComponent<Animator>().Update(.01f);
        yield return new WaitForEndOfFrame();
        crossfadeCam.GetComponent<Camera>().fieldOfView = 28.8f;
    }

    public void HippieRemember()
    {
        finn.GetComponent<Animator>().SetTrigger("nextClip");
    }

    public void HippieNo()
    {
        jerome.GetComponent<Animator>().SetTrigger("nextClip");
        finn.GetComponent<Animator>().SetTrigger("nextClip");
    }

    public void HippiePoint()
    {
        finn.GetComponent<Animator>().SetTrigger("nextClip");
        chapterSixOneCam.GetComponent<Animator>().SetInteger("pos", 1);
        chapterSixOneCam.GetComponent<Animator>().Update(.01f);
        StartCoroutine("HippiePointDelay");
    }

    IEnumerator HippiePointDelay()
    {
        yield return new WaitForEndOfFrame();
        crossfadeCam.GetComponent<Camera>().fieldOfView = 28.8f;
        StoryFunctions.SetDepthOfFieldBlur(3f);
        // Focus moves from Finn to Jerome while blur goes from 3 to 4. Both calls pass the same
        // two trailing arguments, 1 and 2.
        StoryFunctions.SetDepthOfFieldTargetFrom(finn.transform, jerome.transform, 1f, 2f);
        StoryFunctions.SetDepthOfFieldBlurFrom(3f, 4f, 1f, 2f);
        characterPos.GetComponent<Animator>().SetTrigger("nextPos");
        characterPos.GetComponent<Animator>().Update(.01f);
    }

    public void LetsGo()
    {
        bjorn.GetComponent<Animator>().SetTrigger("nextClip");
        StartCoroutine("LetsGoDelay");
    }

    IEnumerator LetsGoDelay()
    {
        // Jerome's clip and the focus change start 0.3 seconds after Bjorn's clip. The focus and
        // blur calls reverse the pair used in HippiePointDelay: Jerome to Finn, and blur 4 to 3.
        yield return new WaitForSeconds(.3f);
        jerome.GetComponent<Animator>().SetTrigger("nextClip");
        StoryFunctions.SetDepthOfFieldTargetFrom(jerome.transform, finn.transform, 1f, 2f);
        StoryFunctions.SetDepthOfFieldBlurFrom(4f, 3f, 1f, 2f);
    }

    public void C05JeromeSorry()
    {
        // Only the two clips advance. The camera and depth of field keep the state set by the last
        // step that changed them.
        jerome.GetComponent<Animator>().SetTrigger("nextClip");
        bjorn.GetComponent<Animator>().SetTrigger("nextClip");
    }
    #endregion
}
