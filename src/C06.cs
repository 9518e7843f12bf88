/*
 * Plays a beach cutscene with five characters in which a crying kid's toy is taken. It drives a
 * shared crossfade camera, a camera rig Animator, a character placement Animator, sounds and tear
 * particles. Start hides two level objects, dresses and scales the characters, gives the toy to
 * the kid and parents two particle systems to the kid's face. The public step methods are not
 * called within this class. Each one fires the next trigger on the camera and character rigs,
 * often inside a coroutine that runs a timed chain of clips, facial expressions, sounds and focus
 * changes. OnDisable destroys the particles, restores the level objects and the kid's head scale,
 * and stops loose sounds.
 */
using UnityEngine;
using System.Collections;

public class C06 : MonoBehaviour
{
    public GameObject crossfadeCam, cameraPos, characterPos, beachToy;
    private GameObject bjorn, jerome, biker01, sandy, kid;
    public Transform DOV_Water;
    public SoundScript s_Running, s_KickLeg, s_GrabToy, s_Kneel, s_JeromeHurt, s_Woosh, s_KidStart;
    public ParticleSystem cry1, cry2;
    float previousTime;
    Level_BeachPublic beachPublic;

    void Awake()
    {
        // The shared crossfade camera replaces any value assigned to this field in the inspector,
        // before Start positions it.
        crossfadeCam = CameraScript.cameraScript.crossfadeCamera.gameObject;
    }

    void Start()
    {
        previousTime = Time.time;
        // The current level must carry a Level_BeachPublic component. Its bus and kid-in-water
        // objects are hidden for the scene and shown again at the end.
        beachPublic = GameManager.gameManager.currentLevel.GetComponent<Level_BeachPublic>();

        crossfadeCam.transform.position = cameraPos.transform.position;
        crossfadeCam.transform.rotation = cameraPos.transform.rotation;
        crossfadeCam.GetComponent<Camera>().fieldOfView = 25.7f;
        StoryFunctions.CamPan(crossfadeCam, cameraPos, 999999, .15f, 0.3f);

        // Dialog indices 0 to 4 give Bjorn, Jerome, the biker, Sandy and the kid. Each Animator
        // "character" value below is its index plus one.
        bjorn = GameManager.gameManager.dialogManager.GetCharacterByIndex(0);
        jerome = GameManager.gameManager.dialogManager.GetCharacterByIndex(1);
        biker01 = GameManager.gameManager.dialogManager.GetCharacterByIndex(2);
        sandy = GameManager.gameManager.dialogManager.GetCharacterByIndex(3);
        kid = GameManager.gameManager.dialogManager.GetCharacterByIndex(4);

        bjorn.GetComponent<Animator>().SetInteger("cutscene", 6);
        jerome.GetComponent<Animator>().SetInteger("cutscene", 6);
        biker01.GetComponent<Animator>().SetInteger("cutscene", 6);
        sandy.GetComponent<Animator>().SetInteger("cutscene", 6);
        kid.GetComponent<Animator>().SetInteger("cutscene", 6);

        bjorn.GetComponent<Animator>().SetInteger("character", 1);
        jerome.GetComponent<Animator>().SetInteger("character", 2);
        biker01.GetComponent<Animator>().SetInteger("character", 3);
        sandy.GetComponent<Animator>().SetInteger("character", 4);
        kid.GetComponent<Animator>().SetInteger("character", 5);

        bjorn.GetComponent<Animator>().SetTrigger("nextClip");
        jerome.GetComponent<Animator>().SetTrigger("nextClip");
        biker01.GetComponent<Animator>().SetTrigger("nextClip");
        sandy.GetComponent<Animator>().SetTrigger("nextClip");

        // The kid also starts an upper-body clip and sets layer 1 to full weight, so both layers
        // play from the first frame. C06NextPos02Delay later fades that layer out.
        kid.GetComponent<Animator>().SetTrigger("nextClip");
        kid.GetComponent<Animator>().SetTrigger("nextClipUpperBody");
        kid.GetComponent<BaseAnimator>().SetLayerWeight(1, 1);

        kid.GetComponent<PlayerVisuals>().SetSwimSuit(true, -1);   // Give the kid a swimsuit
        // The kid's head parent is scaled to 0.55 for the scene. OnDisable writes back a fixed
        // 0.4513644 rather than a saved value, so both numbers must be kept in step.
        kid.GetComponent<PlayerVisuals>().head.transform.parent.localScale = new Vector3(0.55f, 0.55f, 0.55f);

        bjorn.GetComponent<PlayerVisuals>().SetSwimSuit(true, 0);     // Give Bjorn a swimsuit
        bjorn.GetComponent<PlayerVisuals>().ForceDeactivateNonFaceAccessory();
        jerome.GetComponent<PlayerVisuals>().SetSwimSuit(true, 0);    // Give Jerome a swimsuit

        // The kid holds the beach toy from the start. C06NextPos03Delay gives the same object to
        // Jerome.
        DialogCharacters.dialogCharacters.GiveObject(kid, beachToy, true, false, "");

        // Both tear emitters become children of the kid's face, with fixed local offsets and
        // angles, so they follow the head. Because they now sit under the kid, OnDisable destroys
        // them itself.
        cry1.transform.parent = kid.GetComponent<PlayerVisuals>().face.transform;
        cry1.transform.localPosition = new Vector3(-0.08299925f, -0.03199993f, 0.1969984f);
        cry1.transform.localEulerAngles = new Vector3(342.8762f, 298.9875f, 260.7352f);
        cry2.transform.parent = kid.GetComponent<PlayerVisuals>().face.transform;
        cry2.transform.localPosition = new Vector3(0.06700002f, -0.03099995f, 0.205f);
        cry2.transform.localEulerAngles = new Vector3(17.12378f, 90f, 80.73517f);

        beachPublic.beachBus.SetActive(false);
        beachPublic.kidInWater.SetActive(false);

        StoryFunctions.SetDepthOfFieldActive(true);
        StoryFunctions.SetDepthOfFieldBlur(4f);
        StoryFunctions.SetDepthOfFieldTarget(bjorn.transform);
        s_KidStart.PlaySound(0f);
        // The kid's talking animation is tied to the audio source that plays the opening line.
        kid.GetComponent<BaseAnimator>().SetTalk(true, s_KidStart.GetAudioSource());
    }

    void OnDisable()
    {
        if(cry1)
        {
            // Only cry1 is checked before both are destroyed, so the code treats the two emitters
            // as existing or gone together.
            Destroy(cry1.gameObject);
            Destroy(cry2.gameObject);
        }

        // All step coroutines are started by name on this component, so this also ends any timed
        // chain in progress.
        StopAllCoroutines();
        StoryFunctions.StopCamPan();
        // When we are done, enable the beach bus and kid in water
        beachPublic.beachBus.SetActive(true);
        beachPublic.kidInWater.SetActive(true);
        // We're done, so reset the scale
        kid.GetComponent<PlayerVisuals>().head.transform.parent.localScale = new Vector3(0.4513644f, 0.4513644f, 0.4513644f);

        // Failsafe sound stoppers
        s_Running.StopSound();
        s_KidStart.StopSound();
    }

    #region C06Start
    public void C06Start()
    {
        // The run sound starts now. The clips follow 3 seconds later in C06StartDelay, and the
        // camera moves at 4.65 seconds.
        s_Running.PlaySound(.5f);
        StartCoroutine("C06StartDelay");
    }

    IEnumerator C06StartDelay()
    {
        yield return new WaitForSeconds(3f);
        bjorn.GetComponent<Animator>().SetTrigger("nextClip");
        jerome.GetComponent<Animator>().SetTrigger("nextClip");

        yield return new WaitForSeconds(1.65f);
        // Unlike C05's integer "pos", both rigs here are driven only by the nextPos trigger. Which
        // shot results depends on the state each Animator is already in, so the order in which the
        // steps run matters.
        cameraPos.GetComponent<Animator>().SetTrigger("nextPos");
        cameraPos.GetComponent<Animator>().Update(.01f);
        // The camera rig moves in one frame and the characters in the next.
        yield return new WaitForEndOfFrame();
        characterPos.GetComponent<Animator>().SetTrigger("nextPos");
        characterPos.GetComponent<Animator>().Update(.01f);
        // Focus moves from Bjorn to the water marker.
        StoryFunctions.SetDepthOfFieldTargetFrom(bjorn.transform, DOV_Water, 1f, 1f);
    }

    public void C06NextPos00()
    {
        cameraPos.GetComponent<Animator>().SetTrigger("nextPos");
        cameraPos.GetComponent<Animator>().Update(.01f);
        StartCoroutine("C06NextPos00Delay");
    }

    IEnumerator C06NextPos00Delay()
    {
        yield return new WaitForEndOfFrame();
        characterPos.GetComponent<Animator>().SetTrigger("nextPos");
        characterPos.GetComponent<Animator>().Update(.01f);
        StoryFunctions.SetDepthOfFieldTarget(jerome.transform);
        jerome.GetComponent<Animator>().SetTrigger("nextClip");
        bjorn.GetComponent<Animator>().SetTrigger("nextClip");
    }

    public void C06NextPos01()
    {
        // Focus returns to Bjorn with no change to the camera or clips.
        StoryFunctions.SetDepthOfFieldTarget(bjorn.transform);
    }

    public void C06NextPos02()
    {
        previousTime = Time.time;
        StartCoroutine("C06NextPos02Delay");
    }

    IEnumerator C06NextPos02Delay()
    {
        cameraPos.GetComponent<Animator>().SetTrigger("nextPos");
        cameraPos.GetComponent<Animator>().Update(.01f);
        yield return new WaitForEndOfFrame();
        jerome.GetComponent<Animator>().SetTrigger("nextClip");
        jerome.GetComponent<Animator>().SetTrigger("nextClipUpperBody");
        // Jerome's layer 1 goes to full weight for an upper-body clip. His parent's MoveFeet
        // component is disabled and its coroutines stopped, so it no longer drives him while
        // moveSpeed is set to 6 by hand.
        jerome.GetComponent<Animator>().SetLayerWeight(1, 1f);
        jerome.transform.parent.GetComponent<MoveFeet>().enabled = false;
        jerome.transform.parent.GetComponent<MoveFeet>().StopAllCoroutines();
        jerome.GetComponent<Animator>().SetFloat("moveSpeed", 6f);

        bjorn.GetComponent<Animator>().SetTrigger("nextClip");

        kid.GetComponent<Animator>().SetTrigger("nextClipUpperBody");
        kid.GetComponent<Animator>().SetLayerWeight(1, 1f);
        StoryFunctions.SetDepthOfFieldTarget(jerome.transform);
        characterPos.GetComponent<Animator>().SetTrigger("nextPos");
        characterPos.GetComponent<Animator>().Update(.01f);
        // Timeline after the first frame: at 1.5 s the kid's layer 1 fades and he looks confused.
        // At 3.1 s both rigs advance and focus moves to the kid. At 3.9 s he turns angry. At 5.9 s
        // the kick and hurt sounds play and Jerome's layer 1 fades.
        yield return new WaitForSeconds(1.5f);
        // FadeOutLayer is started by name on the kid's StoryAnimator, so it runs on that component
        // and StopAllCoroutines here does not stop it.
        kid.GetComponent<StoryAnimator>().StartCoroutine("FadeOutLayer", 1);
        kid.GetComponent<Animator>().SetTrigger("nextClip");
        kid.GetComponent<StoryAnimator>().SetFacialExpression(BaseAnimator.FacialExpressions.Confused2);

        yield return new WaitForSeconds(1.6f);
        cameraPos.GetComponent<Animator>().SetTrigger("nextPos");
        cameraPos.GetComponent<Animator>().Update(.01f);
        yield return new WaitForEndOfFrame();
        characterPos.GetComponent<Animator>().SetTrigger("nextPos");
        characterPos.GetComponent<Animator>().Update(.01f);
        StoryFunctions.SetDepthOfFieldTarget(kid.transform);
        previousTime = Time.time;
        yield return new WaitForSeconds(0.8f);
        kid.GetComponent<StoryAnimator>().SetFacialExpression(BaseAnimator.FacialExpressions.Angry);
        yield return new WaitForSeconds(2f);
        s_KickLeg.PlaySound(0f);
        s_JeromeHurt.PlaySound(.1f);
        jerome.GetComponent<Animator>().SetTrigger("nextClip");
        jerome.GetComponent<StoryAnimator>().StartCoroutine("FadeOutLayer", 1);
    }

    public void C06NextPos03()
    {
        StartCoroutine("C06NextPos03Delay");
    }

    IEnumerator C06NextPos03Delay()
    {
        // Jerome falls
        cameraPos.GetComponent<Animator>().SetTrigger("nextPos");
        cameraPos.GetComponent<Animator>().Update(.01f);
        yield return new WaitForEndOfFrame();
        kid.GetComponent<StoryAnimator>().SetFacialExpression(BaseAnimator.FacialExpressions.Jolly);
        jerome.GetComponent<Animator>().SetTrigger("nextClip");
        kid.GetComponent<Animator>().SetTrigger("nextClip");
        StoryFunctions.SetDepthOfFieldTarget(kid.transform);
        characterPos.GetComponent<Animator>().SetTrigger("nextPos");
        characterPos.GetComponent<Animator>().Update(.01f);
        // Timeline after the first frame: at 4.8 s Jerome kneels and takes the toy. At 5.0 s the
        // camera advances. One frame later the kid's face turns pathetic and focus shifts from the
        // kid to the biker. At 7.4 s both tear emitters start.
        yield return new WaitForSeconds(4.8f);

        s_Kneel.PlaySound(1f);
        // The toy leaves the kid's hand here, since it is handed to Jerome.
        DialogCharacters.dialogCharacters.GiveObject(jerome, beachToy, true, false, "");
        s_GrabToy.PlaySound(0f);
        yield return new WaitForSeconds(0.2f);
        cameraPos.GetComponent<Animator>().SetTrigger("nextPos");
        cameraPos.GetComponent<Animator>().Update(.01f);
        yield return new WaitForEndOfFrame();
        kid.GetComponent<StoryAnimator>().SetFacialExpression(BaseAnimator.FacialExpressions.Pathetic);
        StoryFunctions.SetDepthOfFieldTargetFrom(kid.transform, biker01.transform, 1f, 3f);

        yield return new WaitForSeconds(2.4f);
        cry1.enableEmission = true; 
        cry2.enableEmission = true; 
    }

    public void C06NextPos04()
    {
        // The camera advances with no character placement step, and the biker and Sandy start
        // their next clips in the same frame.
        s_Woosh.PlaySound(0f);
        cameraPos.GetComponent<Animator>().SetTrigger("nextPos");
        cameraPos.GetComponent<Animator>().Update(.01f);
        biker01.GetComponent<Animator>().SetTrigger("nextClip");

        sandy.GetComponent<Animator>().SetTrigger("nextClip");
    }

    public void C06NextPos05()
    {
    }

    public void C06End()
    {
        // The same two objects that OnDisable re-enables are turned on here as well. Calling both
        // leaves them active.
        beachPublic.beachBus.SetActive(true);
        beachPublic.kidInWater.SetActive(true);
    }

    #endregion
}
