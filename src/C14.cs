/*
 * Plays a scripted cutscene in the hell level. Start pins the crossfade camera to cameraPos and
 * puts the five dialog characters into cutscene 14. It also hides several level props, reshapes
 * the coach's head and face, and starts the opening dialog. C14Start and C14NextPos01 to 03 each
 * launch a named coroutine. Each coroutine steps the cameraPos and characterPos animators through
 * numbered positions on fixed waits, while firing sounds, effects and depth-of-field targets.
 * Update keeps one coach accessory's blend shape in step with the head every frame. OnDisable
 * stops every coroutine and the camera pan, then puts back part of what Start changed.
 */
using UnityEngine;
using System.Collections;

public class C14 : MonoBehaviour
{
    public GameObject crossfadeCam;
    public GameObject cameraPos;
    public GameObject characterPos;
    public GameObject superDemon;
    public GameObject trident;
    public GameObject scoreboardPhysics;
    public GameObject rockSmash;
    public GameObject rockExplosionPos;
    public GameObject ballPaths;
    public GameObject lavaSplash01;
    public GameObject lavaSplash02;
    public GameObject lavaBubbles;
    public GameObject shakePebbles;

    GameObject bjorn;
    GameObject jerome;
    GameObject devil;
    GameObject coach;
    GameObject heidi;
    GameObject poul;

    public GameObject coachDOF;

    Vector3 demonCoachHeadOrgPos;
    SkinnedMeshRenderer demonFace;

    Level_HellPublic hellPublic;

    public SoundScript s_HighFive;
    public SoundScript s_DoublePowerBall;
    public SoundScript s_DoubleImpact;
    public SoundScript s_Bjorn_Start;
    public SoundScript s_Jerome_Start;
    public SoundScript s_Splash;
    public SoundScript s_RumbleLight;
    public SoundScript s_RumbleHeavy;
    public SoundScript s_BreakRocks;
    public SoundScript s_BreakSign;
    public SoundScript s_Bubbles;

    float previousTime = 0.0f;

    void Awake()
    {
        // Awake replaces any inspector value with the camera's crossfade camera, so the field is
        // already set when Start passes it to CamPan.
        crossfadeCam = CameraScript.cameraScript.crossfadeCamera.gameObject;
    }
    
    void Start()
    {
        // Every prop toggle in this class goes through this component, including the re-enables in
        // OnDisable.
        hellPublic = GameManager.gameManager.currentLevel.GetComponent<Level_HellPublic>();

        previousTime = Time.time;

        StoryFunctions.CamPan(crossfadeCam, cameraPos, 999999f, 0.15f, 0.3f);

        crossfadeCam.GetComponent<Camera>().fieldOfView = 32.0f;
        crossfadeCam.GetComponent<Camera>().farClipPlane = 380.0f;

        bjorn = GameManager.gameManager.dialogManager.GetCharacterByIndex(0);
        jerome = GameManager.gameManager.dialogManager.GetCharacterByIndex(1);
        coach = GameManager.gameManager.dialogManager.GetCharacterByIndex(2);
        heidi = GameManager.gameManager.dialogManager.GetCharacterByIndex(3);
        poul = GameManager.gameManager.dialogManager.GetCharacterByIndex(4);

        // The "cutscene" and "character" integers pick each animator's clips for this scene. Only
        // bjorn, jerome and coach get the first nextClip here; heidi and poul wait until the third
        // camera position in C14StartDelay.
        bjorn.GetComponent<Animator>().SetInteger("cutscene", 14);
        jerome.GetComponent<Animator>().SetInteger("cutscene", 14);
        coach.GetComponent<Animator>().SetInteger("cutscene", 14);
        heidi.GetComponent<Animator>().SetInteger("cutscene", 14);
        poul.GetComponent<Animator>().SetInteger("cutscene", 14);

        bjorn.GetComponent<Animator>().SetInteger("character", 1);
        jerome.GetComponent<Animator>().SetInteger("character", 2);
        coach.GetComponent<Animator>().SetInteger("character", 3);
        heidi.GetComponent<Animator>().SetInteger("character", 4);
        poul.GetComponent<Animator>().SetInteger("character", 5);

        bjorn.GetComponent<Animator>().SetTrigger("nextClip");
        jerome.GetComponent<Animator>().SetTrigger("nextClip");
        coach.GetComponent<Animator>().SetTrigger("nextClip");

        bjorn.GetComponent<StoryAnimator>().SetFacialExpression(BaseAnimator.FacialExpressions.Jolly);
        jerome.GetComponent<StoryAnimator>().SetFacialExpression(BaseAnimator.FacialExpressions.Jolly);
        heidi.GetComponent<StoryAnimator>().SetFacialExpression(BaseAnimator.FacialExpressions.Jolly);
        poul.GetComponent<StoryAnimator>().SetFacialExpression(BaseAnimator.FacialExpressions.Jolly);

        hellPublic.hellBgOrg.SetActive(false);
        hellPublic.cages.SetActive(false);
        hellPublic.overworldSky.SetActive(false);

        // The original local position is saved before the offset is applied. C14StartDelay and
        // OnDisable both write it back.
        demonCoachHeadOrgPos = coach.GetComponent<PlayerVisuals>().head.transform.parent.localPosition;
        coach.GetComponent<PlayerVisuals>().head.transform.parent.localPosition = new Vector3(-0.0942f, -0.0112f, 0.0074f);

        demonFace = coach.GetComponent<PlayerVisuals>().face.GetComponent<SkinnedMeshRenderer>();
        // The face starts at full weight on shape 0, and C14StartDelay later tweens it from 100
        // down to 0.
        demonFace.SetBlendShapeWeight(0, 100.0f);

        hellPublic.chain.SetActive(false);
        hellPublic.scoreboard.SetActive(false);
        hellPublic.scoreboardWood.SetActive(false);

        StoryFunctions.SetDepthOfFieldActive(true);
        StoryFunctions.SetDepthOfFieldBlur(6.0f);

        StoryFunctions.SetDepthOfFieldTarget(bjorn.transform);

        s_Bjorn_Start.PlaySound(0.0f, false);
        s_Jerome_Start.PlaySound(0.0f, false);
 
        // The talk animation is tied to each start line's audio source, so the mouths follow those
        // clips.
        bjorn.GetComponent<BaseAnimator>().SetTalk(true, s_Bjorn_Start.GetAudioSource());
        jerome.GetComponent<BaseAnimator>().SetTalk(true, s_Jerome_Start.GetAudioSource());
    }

    void Update()
    {
        // Each frame this copies the sum of head blend shapes 1 and 2 into shape 0 of the first
        // child of accessory slot 2, so the accessory moves with the face. For example, weights 30
        // and 40 give 70. It needs accessory slot 2 to exist and to have a child with a
        // SkinnedMeshRenderer.
        coach.GetComponent<PlayerVisuals>().currentAccessory[2].transform.GetChild(0).GetComponent<SkinnedMeshRenderer>().SetBlendShapeWeight(0, (coach.GetComponent<PlayerVisuals>().head.GetComponent<SkinnedMeshRenderer>().GetBlendShapeWeight(1) + coach.GetComponent<PlayerVisuals>().head.GetComponent<SkinnedMeshRenderer>().GetBlendShapeWeight(2)));
    }

    void OnDisable()
    {
        // Coroutines are stopped first so that a sequence still running can't switch objects back
        // on after they have been reset.
        StopAllCoroutines();

        StoryFunctions.StopCamPan();

        // This writes 310, not the 380 that Start set, and it does not read back an earlier value.
        crossfadeCam.GetComponent<Camera>().farClipPlane = 310.0f;

        hellPublic.hellBgOrg.SetActive(true);
        hellPublic.overworldSky.SetActive(true);

        // The cages, chain and scoreboard objects hidden in Start are not re-enabled here.
        coach.GetComponent<PlayerVisuals>().head.transform.parent.localPosition = demonCoachHeadOrgPos;
        demonFace.SetBlendShapeWeight(0, 0.0f);
    }

    public void C14Start()
    {
        // Starting the coroutine by name lets StopAllCoroutines end it. Calling this twice runs
        // two overlapping copies of the sequence.
        StartCoroutine("C14StartDelay");

        previousTime = Time.time;
    }

    /// <summary>
    /// The waits in this sequence add up to 18.79 seconds: 1.0, 1.8, 1.0, 1.0, 2.2, 1.0, 0.5, 1.33,
    /// 2.2, 2.2, 0.4, 1.8 and 2.36. Several end-of-frame waits come on top of that.
    /// </summary>
    IEnumerator C14StartDelay()
    {
        s_HighFive.PlaySound(0.0f, false);

        yield return new WaitForSeconds(1.0f);

        cameraPos.GetComponent<Animator>().SetInteger("pos", 2);
        // Update(0.01f) makes the animator apply the new position at once. The end-of-frame wait
        // then lets the camera settle before the depth-of-field target changes.
        cameraPos.GetComponent<Animator>().Update(0.01f);

        yield return new WaitForEndOfFrame();

        StoryFunctions.SetDepthOfFieldTarget(coach.transform);

        characterPos.GetComponent<Animator>().SetTrigger("nextPos");
        characterPos.GetComponent<Animator>().Update(0.01f);

        yield return new WaitForSeconds(1.8f);

        // For one second iTween sends values from 100 to 0 to UpdateDemonFace by name, with bounce
        // easing.
        iTween.ValueTo(this.gameObject, iTween.Hash("from", 100, "to", 0, "time", 1, "onUpdate", "UpdateDemonFace", "easeType", iTween.EaseType.easeInOutBounce));

        yield return new WaitForSeconds(1.0f);

        coach.GetComponent<Animator>().SetTrigger("nextClip");

        yield return new WaitForSeconds(1.0f);

        cameraPos.GetComponent<Animator>().SetInteger("pos", 3);
        cameraPos.GetComponent<Animator>().Update(0.01f);

        yield return new WaitForEndOfFrame();

        StoryFunctions.SetDepthOfFieldTargetFrom(coach.transform, heidi.transform, 0.3f, 0.7f);

        coach.GetComponent<Animator>().SetTrigger("nextClip");
        // This puts the head back to the position saved in Start, while the coach's next clip
        // begins.
        coach.GetComponent<PlayerVisuals>().head.transform.parent.localPosition = demonCoachHeadOrgPos;
        heidi.GetComponent<Animator>().SetTrigger("nextClip");
        poul.GetComponent<Animator>().SetTrigger("nextClip");

        yield return new WaitForSeconds(2.2f);

        cameraPos.GetComponent<Animator>().SetInteger("pos", 4);
        cameraPos.GetComponent<Animator>().Update(0.01f);

        yield return new WaitForEndOfFrame();

        StoryFunctions.SetDepthOfFieldTarget(bjorn.transform);
        StoryFunctions.SetDepthOfFieldTargetFrom(bjorn.transform, coach.transform.GetChild(1).transform, 1.0f, 1.0f);

        bjorn.GetComponent<Animator>().SetTrigger("nextClip");
        jerome.GetComponent<Animator>().SetTrigger("nextClip");
        coach.GetComponent<Animator>().SetTrigger("nextClip");
        // The trident is handed to the coach on the same frame that all three animators advance.
        DialogCharacters.dialogCharacters.GiveObject(coach, trident, true, true, string.Empty);

        characterPos.GetComponent<Animator>().SetTrigger("nextPos");
        characterPos.GetComponent<Animator>().Update(0.01f);

        scoreboardPhysics.GetComponent<Animator>().SetTrigger("nextPos");

        // The ball paths are made visible here, and their first grandchildren are switched on 1.5
        // seconds later.
        ballPaths.SetActive(true);

        yield return new WaitForSeconds(1.0f);

        cameraPos.GetComponent<Animator>().SetInteger("pos", 5);
        cameraPos.GetComponent<Animator>().Update(0.01f);

        yield return new WaitForSeconds(0.5f);

        s_DoublePowerBall.PlaySound(1.4f, false);

        // This assumes ballPaths has at least two children and that each of them has a child.
        ballPaths.transform.GetChild(0).GetChild(0).gameObject.SetActive(true);
        ballPaths.transform.GetChild(1).GetChild(0).gameObject.SetActive(true);

        yield return new WaitForSeconds(1.33f);

        s_DoubleImpact.PlaySound(0.4f, false);

        cameraPos.GetComponent<Animator>().SetInteger("pos", 6);
        cameraPos.GetComponent<Animator>().Update(0.01f);

        s_BreakSign.PlaySound(1.0f, false);

        yield return new WaitForSeconds(2.2f);

        cameraPos.GetComponent<Animator>().SetInteger("pos", 7);
        cameraPos.GetComponent<Animator>().Update(0.01f);

        yield return new WaitForEndOfFrame();

        scoreboardPhysics.GetComponent<Animator>().SetTrigger("nextPos");
        coach.GetComponent<Animator>().SetTrigger("nextClip");

        characterPos.GetComponent<Animator>().SetTrigger("nextPos");
        characterPos.GetComponent<Animator>().Update(0.01f);

        // The paths are hidden again once the impact and the scoreboard move have played.
        ballPaths.SetActive(false);

        yield return new WaitForSeconds(2.2f);
        
        s_Splash.PlaySound(0.0f, false);

        // The two splashes start 0.4 seconds apart. They stay active until C14NextPos02Delay swaps
        // them for the bubbles.
        lavaSplash01.SetActive(true);

        yield return new WaitForSeconds(0.4f);

        lavaSplash02.SetActive(true);

        yield return new WaitForSeconds(1.8f);

        cameraPos.GetComponent<Animator>().SetInteger("pos", 8);
        cameraPos.GetComponent<Animator>().Update(0.01f);

        yield return new WaitForEndOfFrame();

        StoryFunctions.SetDepthOfFieldTarget(heidi.transform);

        heidi.GetComponent<Animator>().SetTrigger("nextClip");
        poul.GetComponent<Animator>().SetTrigger("nextClip");

        yield return new WaitForSeconds(2.36f);

        cameraPos.GetComponent<Animator>().SetInteger("pos", 9);
        cameraPos.GetComponent<Animator>().Update(0.01f);

        yield return new WaitForEndOfFrame();

        StoryFunctions.SetDepthOfFieldTarget(bjorn.transform);

        bjorn.GetComponent<Animator>().SetTrigger("nextClip");
        jerome.GetComponent<Animator>().SetTrigger("nextClip");

        characterPos.GetComponent<Animator>().SetTrigger("nextPos");
        characterPos.GetComponent<Animator>().Update(0.01f);
    }

    /// <summary>
    /// This must stay public and keep its name, because iTween calls it by string each update with
    /// the tweened weight.
    /// </summary>
    public void UpdateDemonFace(float newValue)
    {
        demonFace.SetBlendShapeWeight(0, newValue);
    }

    /// <summary>
    /// Each public step only starts its coroutine and stamps previousTime. Nothing in the code
    /// checks that the steps run in order.
    /// </summary>
    public void C14NextPos01()
    {
        StartCoroutine("C14NextPos01Delay");

        previousTime = Time.time;
    }

    IEnumerator C14NextPos01Delay()
    {
        s_RumbleLight.PlaySound(0.0f, false);

        cameraPos.GetComponent<Animator>().SetInteger("pos", 10);
        cameraPos.GetComponent<Animator>().Update(0.01f);

        yield return new WaitForEndOfFrame();

        bjorn.GetComponent<StoryAnimator>().SetFacialExpression(BaseAnimator.FacialExpressions.Worried);
        jerome.GetComponent<StoryAnimator>().SetFacialExpression(BaseAnimator.FacialExpressions.Peculiar);
        bjorn.GetComponent<Animator>().SetTrigger("nextClip");

        yield return new WaitForEndOfFrame();

        characterPos.GetComponent<Animator>().SetTrigger("nextPos");
        characterPos.GetComponent<Animator>().Update(0.01f);

        yield return new WaitForSeconds(0.5f);

        jerome.GetComponent<Animator>().SetTrigger("nextClip");

        yield return new WaitForSeconds(0.6f);

        // Setting parent this way keeps bjorn's world pose, and from now on he moves with heidi's
        // parent.
        bjorn.transform.parent = heidi.transform.parent;

        yield return new WaitForSeconds(1.0f);

        // This shake starts 2.1 seconds after the step begins, not counting end-of-frame waits.
        StoryFunctions.CameraShake(0.0f, 3.2f, 0.02f);
    }

    public void C14NextPos02()
    {
        StartCoroutine("C14NextPos02Delay");

        previousTime = Time.time;
    }

    IEnumerator C14NextPos02Delay()
    {
        // The light rumble from the previous step ends here, and the heavy rumble that replaces it
        // is stopped in C14NextPos03Delay.
        s_RumbleLight.StopSound();
        s_RumbleHeavy.PlaySound(0.0f, false);

        cameraPos.GetComponent<Animator>().SetInteger("pos", 11);
        cameraPos.GetComponent<Animator>().Update(0.01f);

        yield return new WaitForEndOfFrame();

        StoryFunctions.SetDepthOfFieldTarget(shakePebbles.transform);

        shakePebbles.SetActive(true);

        StoryFunctions.CameraShake(0.0f, 12.0f, 0.1f);

        jerome.GetComponent<Animator>().SetTrigger("nextClip");

        yield return new WaitForSeconds(2.0f);

        s_Bubbles.PlaySound(0.0f, false);

        cameraPos.GetComponent<Animator>().SetInteger("pos", 12);
        cameraPos.GetComponent<Animator>().Update(0.01f);

        yield return new WaitForEndOfFrame();

        StoryFunctions.SetDepthOfFieldTarget(lavaBubbles.transform);

        // The splashes from C14StartDelay give way to the bubbles, which C14NextPos03Delay
        // silences but leaves visible.
        lavaSplash01.SetActive(false);
        lavaSplash02.SetActive(false);
        lavaBubbles.SetActive(true);
    }

    public void C14NextPos03()
    {
        StartCoroutine("C14NextPos03Delay");

        previousTime = Time.time;
    }

    IEnumerator C14NextPos03Delay()
    {
        s_Bubbles.StopSound();

        cameraPos.GetComponent<Animator>().SetInteger("pos", 13);
        cameraPos.GetComponent<Animator>().Update(0.01f);

        yield return new WaitForEndOfFrame();

        StoryFunctions.SetDepthOfFieldTarget(bjorn.transform);

        yield return new WaitForSeconds(1.0f);

        // The demon appears one second after the camera moves to position 13, on the same frame as
        // the rock-break sound and the cut to position 14.
        superDemon.SetActive(true);

        s_RumbleHeavy.StopSound();
        s_BreakRocks.PlaySound(0.4f, false);

        cameraPos.GetComponent<Animator>().SetInteger("pos", 14);
        cameraPos.GetComponent<Animator>().Update(0.01f);

        StoryFunctions.SetDepthOfFieldTargetFrom(bjorn.transform, coachDOF.transform, 1.0f, 0.0f);

        yield return new WaitForSeconds(0.5f);

        // The five static rocks are hidden and replaced by the rockSmash pieces, which are then
        // blasted apart.
        hellPublic.rock01.SetActive(false);
        hellPublic.rock02.SetActive(false);
        hellPublic.rock03.SetActive(false);
        hellPublic.rock04.SetActive(false);
        hellPublic.rock05.SetActive(false);

        rockSmash.SetActive(true);

        // Every child of rockSmash must have a Rigidbody. Each one is pushed with force 5000 from
        // rockExplosionPos, and pieces farther than 50 units away get no push.
        foreach (Transform child in rockSmash.transform)
        {
            child.GetComponent<Rigidbody>().AddExplosionForce(5000.0f, rockExplosionPos.transform.position, 50.0f);
        }
    }

    /// <summary>
    /// Unlike the other steps, this one starts no coroutine. It fires a single one-second shake.
    /// </summary>
    public void C14NextPos04()
    {       
        StoryFunctions.CameraShake(0.0f, 1.0f, 0.05f);

        previousTime = Time.time;
    }

    /// <summary>
    /// This only stamps the time, and it resets nothing. The cleanup happens in OnDisable.
    /// </summary>
    public void C14End()
    {
        previousTime = Time.time;
    }
}
