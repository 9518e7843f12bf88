/*
 * Drives a fishing-rod event from cast to fade-out. After a short wind-up, the hook is tweened
 * along a three-point lob and then handed to its Rigidbody. Meanwhile, line points are laid down
 * and simulated each physics step to draw a sagging line from the rod tip to the hook. Turning a
 * stick through a full circle (or a fixed spin for AI) calls PullIn, which yanks the free hook or
 * drags whatever HookObj attached it to toward the rod. CutLine and the distance and time limits
 * in FixedUpdate all lead to Decay, which fades the renderers, destroys the parent object and sets
 * the despawning flag that blocks further hooking and pulling.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class PlayerEvent_Fishingrod : MonoBehaviour
{
    public GameInstance gameInstance;
    public PlayerMove sender;
    public PlayerAnimator playerAnimator;
    public Transform playerShadow;
    public TutorialControls helperObj;

    public GameObject hook;
    public SphereCollider hookTrigger;
    public Transform rodTip;
    /// <summary>
    /// Time.time when Start ran; with nothing hooked, FixedUpdate starts Decay once despawnTime
    /// seconds have passed from it.
    /// </summary>
    private float spawnTime;
    /// <summary>
    /// Stick angle from the previous Update, 0 to 360 degrees; exactly zero is treated as having no
    /// previous sample.
    /// </summary>
    private float lastAngle;
    /// <summary>
    /// Signed sum of per-frame angle changes; going past plus or minus 360, one full turn either
    /// way, fires a pull and resets it.
    /// </summary>
    private float totalSwing;
    private float lastPull;
    /// <summary>
    /// Set to maxPull by each accepted pull and reduced by pullDecay every physics step; scales how
    /// far a hooked non-player object moves toward the rod tip.
    /// </summary>
    public float pullStrength;
    /// <summary>
    /// Non-null only between HookObj and CutLine.
    /// </summary>
    private GameObject hookedObj;
    public BallGraphics fakePickup;
    private float hookedTime;

    private float waitToFish = 1.5f;

    /// <summary>
    /// Largest per-frame angle change counted as swinging, and the band on each side of the 0/360
    /// seam used to detect wrap-around.
    /// </summary>
    private float angleCheck = 90f;
    private float pullInterval = 0.5f;
    public float catchedTime = 6f;
    public float despawnTime = 8f;

    /// <summary>
    /// At 0.03 per physics step, a full 0.6 pull decays to zero in about 20 steps.
    /// </summary>
    public float maxPull = 0.6f;
    private float pullDecay = 0.03f;
    private float gravity = 0.1f;

    /// <summary>
    /// Start and UpdateLine write LineRenderer indices from 0 to this count minus one.
    /// </summary>
    private int numberOfPositions = 30;
    /// <summary>
    /// The hook lands throwDistance units ahead after lobTime seconds, passing lobHeight above the
    /// halfway point.
    /// </summary>
    private float lobTime = 0.65f;
    private float lobHeight = 13f;
    private float throwDistance = 30f;

    /// <summary>
    /// Simulated line points, with index 0 at the rod tip and the last index at the hook; empty
    /// until CreateLine runs, which FixedUpdate uses to tell aiming from fishing.
    /// </summary>
    private List<Vector3> linePosition = new List<Vector3>();
    public LineRenderer fishingLine;
    public Renderer rod;
    public Renderer hat;
    public Renderer ball;
    public Transform ballShadow;
    private bool despawning;

    /// <summary>
    /// Hook position from the previous UpdateLine, which the points nearest the hook are dragged
    /// toward.
    /// </summary>
    private Vector3 lastPosition;
    /// <summary>
    /// True when the hooked player was already pushed at hook time, so that push doesn't snap the
    /// line; cleared once the push ends.
    /// </summary>
    private bool startPushed;

    public SoundScript s_Throw;
    public SoundScript s_Reel;
    public SoundScript s_Snap;
    public SoundScript s_Hooked;

    /// <summary>
    /// Set by the first accepted pull; HandleHelperObj waits on it before hiding the stick prompt.
    /// </summary>
    private bool firstPullIn;

    /// <summary>
    /// Simulated AI stick angle, advanced only while something is hooked.
    /// </summary>
    private float aiAng;

    // custom skeleton mode
    public Renderer humanRenderer;
    public List<Renderer> skeletonRenderers = new List<Renderer>();
    public List<Renderer> skeletonBands = new List<Renderer>();
    bool isSkeleton;
    /// <summary>
    /// Per-instance material copies shared by every skeleton renderer and every band, so Decay
    /// fades each group with a single color write.
    /// </summary>
    Material skeletonMaterial;
    Material headBandMaterial;

    void Start()
    {
        // A negative threshold keeps the hook's Rigidbody from sleeping; FixedUpdate also wakes it
        // as a fallback.
        hook.GetComponent<Rigidbody>().sleepThreshold = -1f;
        spawnTime = Time.time;
        // Collapses every line point onto the hook so nothing visible is drawn before the cast.
        for (int i = 0; i < numberOfPositions; i++)
        {
            fishingLine.SetPosition(i, hook.transform.position);
        }

        StartCoroutine(StartFishing());
    }

    IEnumerator StartFishing()
    {
        yield return new WaitForEndOfFrame();
        playerAnimator.Fishing(true);
        // During this wind-up linePosition is still empty, so FixedUpdate lets the stick turn the
        // player to aim.
        yield return new WaitForSeconds(waitToFish);
        hook.SetActive(true);
        ballShadow.gameObject.SetActive(true);

        List<Vector3> path = new List<Vector3>();
        path.Add(hook.transform.position);
        // Peak of the lob: 15 units ahead (half of throwDistance) and 13 units above the player's
        // position.
        path.Add(transform.position + transform.forward * throwDistance / 2 + new Vector3(0, lobHeight, 0));
        path.Add(transform.position + transform.forward * throwDistance);
        // Linear tween through the three points over lobTime; on completion ActivateRigidbody is
        // sent to this object so physics continues the flight.
        iTween.MoveTo(hook, iTween.Hash("path", path.ToArray(), "time", lobTime, "easeType", iTween.EaseType.linear, "onComplete", "ActivateRigidbody", "oncompletetarget", gameObject));
        s_Throw.PlaySound(0f, false);

        // Points are added while the hook flies, so the line follows its arc.
        StartCoroutine(CreateLine());
    }

    void ActivateRigidbody()
    {
        // Hand-off velocity of 20 units per second forward plus 5 upward.
        Vector3 force = transform.forward * 20;
        force.y = 5;
        hook.GetComponent<Rigidbody>().velocity = force;
    }

    void Instantiate()
    {
        // Fixed shadow rotation and offset relative to the animated player.
        playerShadow.eulerAngles = new Vector3(270, 136.267f, 0);
        playerShadow.position = new Vector3(playerAnimator.transform.position.x - 0.8690778f, 0.01f, playerAnimator.transform.position.z + 0.8448279f);
        // Only runs when the parent GameInstance has a sender with a PlayerMove; otherwise sender
        // and the visuals keep their assigned values.
        if (transform.parent.GetComponent<GameInstance>().sender && transform.parent.GetComponent<GameInstance>().sender.GetComponent<PlayerMove>())
        {
            sender = transform.parent.GetComponent<GameInstance>().sender.GetComponent<PlayerMove>();

            if (sender.customAnimators)
            {
                isSkeleton = true;
                skeletonMaterial = new Material(skeletonRenderers[0].material);
                headBandMaterial = new Material(skeletonBands[0].material);
                humanRenderer.enabled = false;
                for (int i = 0; i < skeletonRenderers.Count; i++)
                {
                    skeletonRenderers[i].enabled = true;
                    skeletonRenderers[i].material = skeletonMaterial;
                }
                for (int i = 0; i < skeletonBands.Count; i++)
                {
                    skeletonBands[i].enabled = true;
                    skeletonBands[i].material = headBandMaterial;
                }
                if (GameManager.gameManager.teamMode)
                {
                    // In team mode the head band shows the sender's team texture.
                    headBandMaterial.mainTexture = PlayerPublic.playerPublic.teamColorsTextures[sender.playerTeam];
                }
                hat.transform.parent.gameObject.SetActive(true);
            }
            else
            {
                transform.parent.GetComponent<GameInstance>().UpdatePlayerVisuals(playerAnimator.GetComponent<PlayerVisuals>());
                // Accessory 30's renderer replaces hat, so Decay fades that accessory.
                hat = playerAnimator.GetComponent<PlayerVisuals>().AddAccessory(30, true, false).GetComponent<PlayerAccessory>().accessoryRender;
            }
        }
    }

    void Update()
    {
        if (!despawning)
        {
            // Swing input counts only while a stick is past 0.4 deflection, and always for AI.
            if ((sender && (sender.LS.magnitude > 0.4f || sender.RS.magnitude > 0.4f)) || gameInstance.AI)
            {
                float angle = 0;
                if (gameInstance.AI)
                {
                    // AI spins 7 degrees per frame while hooked, so each pull takes over 50
                    // frames; when nothing is hooked the angle stays put and no swing builds up.
                    if (hookedObj)
                    {
                        aiAng += 7f;
                    }
                    if (aiAng > 360)
                    {
                        aiAng = 0f;
                    }
                    angle = aiAng;
                }
                else
                {
                    Vector2 playerStick;
                    // The right stick wins when both are deflected.
                    if (sender.RS.magnitude > 0.4f)
                    {
                        playerStick = sender.RS.normalized;
                    }
                    else
                    {
                        playerStick = sender.LS.normalized;
                    }

                    // Vector2.Angle from straight down gives 0 to 180; the cross product's z
                    // equals minus the stick's x, so left-hand directions are mirrored into 180 to
                    // 360. Example: (1,0) gives 90 and (-1,0) gives 270.
                    Vector2 vectorToCompare = new Vector2(0f, -1f);
                    angle = Vector2.Angle(playerStick, vectorToCompare);

                    if (Vector3.Cross(playerStick, vectorToCompare).z > 0)
                    {
                        angle = 360 - angle;
                    }
                }
                if (lastAngle != 0)
                {
                    // Crossing the seam, such as 350 to 10, would read as a jump of minus 340;
                    // resetting lastAngle makes that frame add nothing.
                    if (angle < angleCheck && lastAngle > 360f - angleCheck)
                    {
                        lastAngle = angle;
                    }
                    else if (lastAngle < angleCheck && angle > 360f - angleCheck)
                    {
                        lastAngle = angle;
                    }
                    // Changes of 90 degrees or more in one frame are ignored, so flicks don't
                    // count as rotation.
                    if (angle < lastAngle + angleCheck && angle > lastAngle - angleCheck)
                    {
                        totalSwing += angle - lastAngle;
                    }
                    // PullIn may still reject the pull if it comes too soon.
                    if (totalSwing > 360 || totalSwing < -360)
                    {
                        totalSwing = 0;

                        PullIn();

                        s_Reel.PlaySound(0f, false);
                    }
                }

                lastAngle = angle;
            }
        }
    }

    private void FixedUpdate()
    {
        // The line exists once CreateLine has started; before that, the branch below turns the
        // player to aim.
        if (linePosition.Count > 0)
        {
            UpdateLine();

            Color ballColor = ballShadow.GetComponent<Renderer>().material.GetColor("_Color");
            // The shadow fades with hook height: at y 10 alpha is 0.5, and it reaches 0 at y 35.
            ballColor.a = 0.7f - (hook.transform.position.y / 50);
            if (transform.position.y < -1)
            {
                ballColor.a = 0;
            }
            ballShadow.GetComponent<Renderer>().material.SetColor("_Color", ballColor);
            ballShadow.position = new Vector3(hook.transform.position.x, 0.1f, hook.transform.position.z);
            ballShadow.eulerAngles = new Vector3(270, 180, 0);
            // The shadow grows with height: at y 10 it is 1.2 times the base scale.
            ballShadow.localScale = new Vector3(1.644172f, 1.644172f, 1.644172f) * (1 + (hook.transform.position.y / 50));

            Vector3 distanceFromCenter = hook.transform.position;
            distanceFromCenter.y = 0;
            // A horizontal distance from the world origin of more than about 33.2 units (the
            // square root of 1100) ends the event.
            if (distanceFromCenter.sqrMagnitude > 1100 && !despawning)
            {
                StartCoroutine(Decay());
            }

            // hook stuff
            if (hookedObj)
            {
                // A value driven below zero by the decay is reset to zero on the following step.
                if (pullStrength > 0)
                {
                    pullStrength -= pullDecay;
                }
                else if (pullStrength < 0)
                {
                    pullStrength = 0;
                }
                if (hookedObj.GetComponent<PlayerMove>() == null)
                {
                    // Non-player catches slide horizontally toward the rod tip by 1.3 times the
                    // pull each step, for example 0.741 units on the first step after a full pull.
                    hookedObj.transform.position += new Vector3((rodTip.position - hookedObj.transform.position).normalized.x, 0, (rodTip.position - hookedObj.transform.position).normalized.z) * pullStrength * 1.3f;
                    if (hookedObj.GetComponent<PlayerEvent_Swan>())
                    {
                        // A swan that ragdolls or despawns drops the line without text and skips
                        // the rest of this step.
                        if (hookedObj.GetComponent<PlayerEvent_Swan>().ragdoll || hookedObj.GetComponent<PlayerEvent_Swan>().despawning)
                        {
                            CutLine(false);
                            return;
                        }
                    }
                }
                if (startPushed && hookedObj.GetComponent<PlayerMove>() && !hookedObj.GetComponent<PlayerMove>().pushed)
                {
                    startPushed = false;
                }

                // The line snaps with text after catchedTime (6 seconds) or when the hooked player
                // receives a fresh push; a ragdolled player drops it without text.
                if (Time.time > hookedTime + catchedTime || (!startPushed && hookedObj.GetComponent<PlayerMove>() && hookedObj.GetComponent<PlayerMove>().pushed))
                {
                    CutLine(true);
                }
                else if (hookedObj.GetComponent<PlayerMove>() && hookedObj.GetComponent<PlayerMove>().ragdoll)
                {
                    CutLine(false);
                }
            }
            else if (Time.time > spawnTime + despawnTime && !despawning)
            {
                StartCoroutine(Decay());
            }
        }
        else if (sender.RS.magnitude > 0.8f || sender.LS.magnitude > 0.8f)
        {
            // When aiming, the combined stick direction turns the player half a degree per physics
            // step, with a 15-degree dead zone.
            Vector3 playerStick = sender.RS + sender.LS;

            playerStick.Normalize();
            if (PriritixMath.FullAngle(playerStick, new Vector2(transform.forward.x, transform.forward.z)) < -15)
            {
                transform.eulerAngles += new Vector3(0, -1f, 0) / 2;
            }
            else if (PriritixMath.FullAngle(playerStick, new Vector2(transform.forward.x, transform.forward.z)) > 15)
            {
                transform.eulerAngles += new Vector3(0, 1f, 0) / 2;
            }
        }
        // Keeps a free hook awake so it still responds to pull forces.
        if (!hookedObj && hook.GetComponent<Rigidbody>().IsSleeping())
        {
            hook.GetComponent<Rigidbody>().WakeUp();
        }
    }

    public void HookObj(GameObject obj)
    {
        // Ignored while despawning or when something is already hooked, so only the first catch
        // counts.
        if (despawning)
        {
            return;
        }
        if (hookedObj == null)
        {
            iTween.Stop(hook);
            GameManager.gameManager.textmanager.SpawnSmallText(hook.transform.position, LanguageManager.languageManager.l.l2Fishingrod);
            fakePickup.enabled = false;

            // Projects a point 8 units above the player to screen space through the main camera,
            // then back into the world through the text camera, so the prompt appears above the
            // player.
            Vector3 pos = CameraScript.cameraScript.mainCamera.WorldToScreenPoint(playerAnimator.transform.position + new Vector3(0, 8, 0));
            Vector3 pos2 = CameraScript.cameraScript.TextCamera.ScreenToWorldPoint(pos);
            helperObj.transform.position = pos2;
            helperObj.transform.eulerAngles = new Vector3(0f, 0f, 0f);
            StartCoroutine(HandleHelperObj());

            s_Hooked.PlaySound(0f, false);

            hookedObj = obj;
            hookedTime = Time.time;
            hook.transform.parent = obj.transform;
            // turn to local
            iTween.MoveTo(hook, iTween.Hash("position", new Vector3(0, 1, 0), "time", 0.3f, "islocal", true));
            // The kinematic, gravity-free hook now rides on the catch, and disabling the trigger
            // stops further hooks.
            hook.GetComponent<Rigidbody>().velocity = Vector3.zero;
            hook.GetComponent<Rigidbody>().useGravity = false;
            hook.GetComponent<Rigidbody>().isKinematic = true;
            hookTrigger.enabled = false;
            // This sets startPushed so an existing push doesn't snap the line; a swan hooked by a
            // non-AI sender unlocks achievement 42.
            if (hookedObj.GetComponent<PlayerMove>() && hookedObj.GetComponent<PlayerMove>().pushed)
            {
                startPushed = true;
            }
            else if (hookedObj.GetComponent<PlayerEvent_Swan>() && !sender.IsAI)
            {
                AchievementManager.achievementManager.SetAchievement(42);
            }
        }
    }

    IEnumerator HandleHelperObj()
    {
        // The prompt appears half a second after hooking unless the event is ending, then stays
        // until the first accepted pull or despawn before shrinking and hiding.
        yield return new WaitForSeconds(0.5f);
        if (despawning)
        {
            yield break;
        }
        helperObj.gameObject.SetActive(true);
        helperObj.UpdateTutorialControls(string.Empty, TutorialControls.ControllerType.LStick);
        helperObj.helperStick.transform.localPosition = Vector3.zero;
        helperObj.helperStick.transform.localEulerAngles = new Vector3(0f, 90f, 0f);
        iTween.ScaleFrom(helperObj.gameObject, new Vector3(0.1f, 0.1f, 0.1f), 0.5f);
        while (!firstPullIn)
        {
            yield return 0;
            if (despawning)
            {
                break;
            }
        }
        iTween.Stop(helperObj.gameObject);
        iTween.ScaleTo(helperObj.gameObject, new Vector3(0.1f, 0.1f, 0.1f), 0.5f);
        yield return new WaitForSeconds(0.5f);
        helperObj.gameObject.SetActive(false);

    }

    /// <summary>
    /// The flag chooses whether the break text shows. Hooked players are released through Unhook,
    /// and the hook returns under this object at ground level. Decay starts only if it isn't
    /// already running, so later calls just replay the snap sound and stop the fishing animation.
    /// </summary>
    public void CutLine(bool text)
    {
        s_Snap.PlaySound(0f, false);
        fakePickup.enabled = false;
        if (hookedObj)
        {
            if (text)
            {
                GameManager.gameManager.textmanager.SpawnSmallText(hookedObj.transform.position, LanguageManager.languageManager.l.l2FishingrodBreak);
            }
            if (hookedObj.GetComponent<PlayerMove>())
            {
                hookedObj.GetComponent<PlayerMove>().Unhook(gameObject);
            }
            hook.transform.parent = transform;
            hook.transform.position = new Vector3(hook.transform.position.x, 0f, hook.transform.position.z);
            hookedObj = null;
        }
        if (!despawning)
        {
            StartCoroutine(Decay());
        }
        playerAnimator.Fishing(false);
    }

    public void PullIn()
    {
        // Pulls are refused during the first 4 seconds of Time.time (not time since spawn), within
        // pullInterval of the last pull, and while despawning.
        if (Time.time > 4f && Time.time > lastPull + pullInterval && !despawning)
        {
            pullStrength = maxPull;
            if (!hookedObj)
            {
                // A free hook gets a force of 900 toward the rod tip; a hooked catch is moved by
                // pullStrength in FixedUpdate instead.
                hook.GetComponent<Rigidbody>().AddForce(-(hook.transform.position - rodTip.position).normalized * 900);
            }
            firstPullIn = true;
            lastPull = Time.time;
            PullLine();

            playerAnimator.FishingReel();
        }
    }

    private void PullLine()
    {
        // Redraws the line straight from the hook toward the rod tip in 2-unit steps, filling
        // backward from the last index and leaving index 0 to UpdateLine. With 30 points, index 29
        // is the hook and index 28 is 2 units closer. Points more than about 31.6 units (the
        // square root of 1000) from the world origin go on the rod tip instead, and UpdateLine
        // then leaves them alone.
        Vector3 dir = -(hook.transform.position - rodTip.position).normalized * 2;
        for (int i = 0; i < linePosition.Count - 1; i++)
        {
            if ((hook.transform.position + dir * i).sqrMagnitude < 1000)
            {
                linePosition[linePosition.Count - i - 1] = hook.transform.position + dir * i;
            }
            else
            {
                linePosition[linePosition.Count - i - 1] = rodTip.position;
            }
            fishingLine.SetPosition(linePosition.Count - i - 1, linePosition[linePosition.Count - i - 1]);
        }
    }

    IEnumerator CreateLine()
    {
        // Index 0 is the rod tip; the hook's position is then appended every
        // lobTime/numberOfPositions, about 0.022 seconds.
        linePosition.Add(rodTip.position);
        fishingLine.SetPosition(0, rodTip.position);
        for (int i = 1; i < numberOfPositions; i++)
        {
            linePosition.Add(hook.transform.position);
            fishingLine.SetPosition(i, hook.transform.position);
            yield return new WaitForSeconds(lobTime / numberOfPositions);
        }
    }

    private void UpdateLine()
    {
        if (linePosition.Count > 0)
        {
            fishingLine.SetPosition(0, rodTip.position);
        }
        for (int i = 1; i < linePosition.Count - 1; i++)
        {
            // Points sitting exactly on the rod tip are neither sagged nor redrawn.
            if (linePosition[i] != rodTip.position)
            {
                // Points above ground sink by gravity (0.1) each step, with up to 0.05 of random
                // sway on x and z; at or below y 0 they stay put.
                if (linePosition[i].y > 0)
                {
                    linePosition[i] = new Vector3(linePosition[i].x + Random.Range(-0.05f, 0.05f), linePosition[i].y - gravity, linePosition[i].z + Random.Range(-0.05f, 0.05f));
                }
                fishingLine.SetPosition(i, linePosition[i]);
            }
        }

        // Walking back from the point before the hook, each point moves toward the hook's previous
        // x and z while keeping its own height. The weight is 0.3, then 0.214, then 0.153,
        // dividing by 1.4 each time for up to 25 points. These values are drawn on the next step.
        float drag = 0.3f;
        for (int i = 0; i < 25; i++)
        {
            if (linePosition.Count - 2 - i >= 0)
            {
                lastPosition.y = linePosition[linePosition.Count - 2 - i].y;
                linePosition[linePosition.Count - 2 - i] = linePosition[linePosition.Count - 2 - i] * (1 - drag) + lastPosition * drag;
            }
            drag /= 1.4f;
        }
        // The hook slot, and any slots CreateLine hasn't filled yet, sit on the hook.
        for (int i = linePosition.Count - 1; i < numberOfPositions; i++)
        {
            fishingLine.SetPosition(i, hook.transform.position);
        }
        lastPosition = hook.transform.position;
    }

    IEnumerator Decay()
    {
        // Hooking and pulling are blocked immediately. After 0.5 seconds, materials switch to
        // alpha shaders and everything fades over about one second before the parent object is
        // destroyed.
        despawning = true;
        transform.parent.GetComponent<GameInstance>().ended = true;
        hookTrigger.enabled = false;
        fakePickup.enabled = false;
        yield return new WaitForSeconds(0.5f);
        ballShadow.gameObject.SetActive(false);
        if (isSkeleton)
        {
            skeletonMaterial.shader = GameManager.gameManager.alphaShader;
            headBandMaterial.shader = GameManager.gameManager.alphaShader;
        }
        else
        {
            playerAnimator.GetComponent<PlayerVisuals>().UpdateShader("Priritix/AlphaVertexLitZ");
            playerAnimator.GetComponent<PlayerVisuals>().UpdateAlpha(1);
        }

        ball.GetComponent<Renderer>().material.shader = Shader.Find("Priritix/AlphaVertexLitZ");
        Color shadowColor = Color.white;
        Color lineColor = fishingLine.material.color;
        Color hookColor = hook.GetComponent<Renderer>().material.color;
        float i = 0;
        while (i < 1f)
        {
            float alpha = Mathf.Clamp01(1 - (i / 1f));
            if (isSkeleton)
            {
                shadowColor.a = alpha;
                skeletonMaterial.color = shadowColor;
                headBandMaterial.color = shadowColor;
            }
            else
            {
                playerAnimator.GetComponent<PlayerVisuals>().UpdateAlpha(alpha);
            }

            shadowColor.a = alpha / 2;
            playerShadow.GetComponent<Renderer>().material.color = shadowColor;

            lineColor.a = 0.65f * alpha;
            fishingLine.material.color = lineColor;
            

            hookColor.a = alpha;
            hat.material.color = hookColor;

            hookColor = ball.material.color;
            hookColor.a = alpha;
            ball.material.color = hookColor;

            hookColor = rod.materials[0].color;
            hookColor.a = alpha;
            rod.materials[0].color = hookColor;

            yield return 0;
            i += Time.deltaTime;
        }
        Destroy(transform.parent.gameObject);
    }
}
