/*
 * Drives a spawned swan that walks forward at a constant rate and hops over Breakable objects in
 * its path. For a few seconds it can be steered by the sending player's sticks, and under AI it is
 * steered on every step. Instantiate records the spawn time, finds the sender and starts an
 * opening jump. FixedUpdate then steers, moves, checks for obstacles and ends the instance once
 * the swan strays far from the origin. EndChallenge either parks the swan on a challenge object or
 * turns it into a thrown ragdoll, and Decay fades the model and destroys the parent instance. The
 * jumping flag, set by Jump, stops FixedUpdate and SwanAI from casting obstacle rays while the
 * swan is airborne.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class PlayerEvent_Swan : MonoBehaviour
{
    public GameInstance gameInstance;
    public float speed = 10f;
    /// <summary>
    /// Seconds after spawnTime during which the sender's sticks can steer; AI steering ignores this
    /// window.
    /// </summary>
    public float manipulateTime = 3f;
    public int despawnTime = 15;
    /// <summary>
    /// Set in Instantiate and measured against by both end checks in FixedUpdate; zeroing it there
    /// pushes both windows into the past, so player steering stops and the despawn branch can run
    /// on a later step.
    /// </summary>
    private float spawnTime;
    private PlayerMove sender;
    public SoundScript s_Attack;
    public SoundScript s_Hiss;
    public SoundScript s_Die;
    public GameObject swanAnimator;
    public GameObject swanRagdoll;
    public Rigidbody ragdollPelvis;
    public GameObject ballCollider;
    public GameObject feathers;
    private GameObject bench;
    public Transform shadow;
    public bool ragdoll;
    public bool despawning;
    private bool jumping;
    private AutoAimObj autoAimObj;
    private bool enableShake;
    /// <summary>
    /// Local pose that EndChallenge tweens the swan to after reparenting it under the challenge
    /// object.
    /// </summary>
    private Vector3 busPosition = new Vector3(0.01152121f, -1.003045f, 0.1025164f);
    private Vector3 busRotation = new Vector3(85.42187f, 90.55087f, 90.10500f);
    /// <summary>
    /// Sign of the x input the AI returns when a Bus-tagged object is ahead; InstanceStartAI and
    /// SetChallengeSwan each flip it with a 50% chance.
    /// </summary>
    private float AIdir = 1;

    /// <summary>
    /// If the parent's GameInstance sender has no PlayerMove, sender stays null and only the AI can
    /// steer. A shadow alpha of 0.4 is the grounded value, which Jump lowers to 0.2 while airborne.
    /// Auto-aim speed equals the per-step advance in FixedUpdate (speed / 50, so 0.2 at the default
    /// speed of 10).
    /// </summary>
    void Instantiate()
    {
        spawnTime = Time.time;
        transform.localEulerAngles = new Vector3(0, 0, 0);
        if (transform.parent.GetComponent<GameInstance>().sender.GetComponent<PlayerMove>())
        {
            sender = transform.parent.GetComponent<GameInstance>().sender.GetComponent<PlayerMove>();
        }
        Color color = shadow.GetComponent<Renderer>().material.GetColor("_Color");
        color.a = 0.4f;
        shadow.GetComponent<Renderer>().material.SetColor("_Color", color);
        autoAimObj = GetComponent<AutoAimObj>();
        autoAimObj.autoAimSpeed = speed / 50f;
        StartCoroutine(Jump());
    }

    void FixedUpdate()
    {
        // Pins the shadow just above the ground under the swan with a fixed facing, whatever the
        // swan's rotation or jump.
        shadow.position = new Vector3(transform.position.x, 0.1f, transform.position.z);
        shadow.eulerAngles = new Vector3(270f, 180f, 0f);
        if (!ragdoll)
        {
            // && binds tighter than ||, so the AI steers on every step, while a human steers only
            // inside manipulateTime and only while either stick is pushed past 0.8.
            if (Time.time < spawnTime + manipulateTime && sender && (sender.RS.magnitude > 0.8f || sender.LS.magnitude > 0.8f) || gameInstance.AI)
            {
                Vector3 inputVector;
                if (gameInstance.AI)
                {
                    inputVector = SwanAI();
                }
                else
                {
                    // Both sticks are summed and then normalized, so equal opposite pushes cancel
                    // to zero and cause no turn.
                    inputVector = sender.RS + sender.LS;
                    inputVector.Normalize();
                }
                if (inputVector != Vector3.zero)
                {
                    // Outside a ±15 degree band of the signed angle from PriritixMath.FullAngle,
                    // the swan turns one degree per step, scaled by timeScale; the band stops
                    // jitter when it is nearly aligned.
                    if (PriritixMath.FullAngle(inputVector, new Vector2(transform.forward.x, transform.forward.z)) < -15)
                    {
                        transform.eulerAngles += new Vector3(0f, -1f, 0f) * Time.timeScale;
                    }
                    else if (PriritixMath.FullAngle(inputVector, new Vector2(transform.forward.x, transform.forward.z)) > 15)
                    {
                        transform.eulerAngles += new Vector3(0f, 1f, 0f) * Time.timeScale;
                    }
                    // Auto-aim follows the facing after each turn.
                    autoAimObj.autoAimDirection = transform.forward;
                }
            }
            // After the steering window, straying beyond radius ≈26.5 (sqrMagnitude 700) ends the
            // instance, jumps once more and starts the fade; Decay sets despawning at once, so
            // this runs only once.
            if (Time.time > spawnTime + manipulateTime)
            {
                if (transform.position.sqrMagnitude > 700f && !despawning)
                {
                    // Clearing bench makes Jump take its short timed path instead of waiting to
                    // clear an obstacle.
                    bench = null;
                    transform.parent.GetComponent<GameInstance>().ended = true;
                    StartCoroutine(Jump());
                    StartCoroutine(Decay(swanAnimator));
                }
            }
            // From two seconds on, leaving the same radius only flags the instance as ended and
            // zeroes spawnTime, which lets the branch above fire on a later step.
            if (Time.time > spawnTime + 2f)
            {
                if (transform.position.sqrMagnitude > 700f && !despawning)
                {
                    transform.parent.GetComponent<GameInstance>().ended = true;
                    spawnTime = 0f;
                }
            }
            // Constant forward advance of speed / 50 per physics step (0.2 units at the default
            // speed), scaled by timeScale; the swan keeps moving while it jumps.
            transform.position += transform.forward * speed / 50f * Time.timeScale;
            // Layer mask for the obstacle ray, the same value SwanAI uses.
            int ml = 131584;
            RaycastHit hit;
            // A Breakable object within 2 units ahead, hit while grounded, is stored in bench so
            // Jump can wait until the swan has passed it.
            if (!jumping && Physics.Raycast(transform.position, transform.forward, out hit, 2f, ml) && hit.collider.gameObject.GetComponent<Breakable>())
            {
                bench = hit.collider.gameObject;
                StartCoroutine(Jump());
            }
        }
    }

    /// <summary>
    /// Marks the instance ended and plays the death effects, then takes one of two paths. With a
    /// challenge object, the swan is reparented to it, tweened over 0.2 s into the
    /// busPosition/busRotation pose, and this component is destroyed, so no further movement or
    /// Decay runs from it. Otherwise it becomes a ragdoll knocked away from lastPos and is faded by
    /// Decay.
    /// </summary>
    public void EndChallenge(Vector3 lastPos, GameObject challenge = null)
    {
        s_Hiss.StopSound();
        s_Die.PlaySound();
        transform.parent.GetComponent<GameInstance>().ended = true;
        if (enableShake)
        {
            CameraScript.cameraScript.StartShake(0.2f, 2f);
        }
        GameManager.gameManager.textmanager.SpawnSmallText(transform.position, LanguageManager.languageManager.l.l2SwanDie);
        GetComponent<BoxCollider>().enabled = false;
        ballCollider.SetActive(false);
        Destroy(autoAimObj);
        feathers.SetActive(true);
        // Feathers are detached so they survive when Decay destroys the parent instance.
        feathers.transform.parent = null;
        feathers.GetComponent<FadeOutEffect>().ResetObj();
        if (challenge)
        {
            transform.parent = challenge.transform;
            swanAnimator.GetComponent<SwanAnimator>().StopHiss();
            swanAnimator.GetComponent<SwanAnimator>().bus();
            iTween.MoveTo(gameObject, iTween.Hash("position", busPosition, "time", 0.2f, "islocal", true));
            iTween.RotateTo(gameObject, iTween.Hash("rotation", busRotation, "time", 0.2f, "islocal", true));
            Destroy(this);
        }
        else
        {
            ragdoll = true;
            swanRagdoll.SetActive(true);
            StartCoroutine(DecayShadow());
            // Bones are paired by index, so both hierarchies must list their transforms in the
            // same order and ragdollBones must be at least as long as animBones.
            Transform[] animBones = swanAnimator.GetComponentsInChildren<Transform>();
            Transform[] ragdollBones = swanRagdoll.GetComponentsInChildren<Transform>();
            for (int i = 0; i < animBones.Length; i++)
            {
                ragdollBones[i].rotation = animBones[i].rotation;
                ragdollBones[i].position = animBones[i].position;
            }
            // Knockback is horizontal, from lastPos toward the pelvis, at a random integer speed
            // from 30 to 59 (the integer Random.Range excludes its upper bound).
            Vector3 distance = ragdollPelvis.transform.position - lastPos;
            distance.y = 0f;
            ragdollPelvis.velocity = distance.normalized * (float)Random.Range(30, 60);
            swanAnimator.SetActive(false);
            StartCoroutine(Decay(swanRagdoll));
        }
    }

    public void Attack()
    {
        s_Hiss.StopSound();
        s_Attack.PlaySound();
        swanAnimator.GetComponent<SwanAnimator>().Strike();
    }

    /// <summary>
    /// Returns a vector with only x set, which FixedUpdate compares against the facing exactly like
    /// stick input. heading stays 0 when the target is within 8 degrees of forward, more than 100
    /// degrees off, or absent. A Bus-tagged object within 20 units ahead overrides this with AIdir.
    /// </summary>
    Vector3 SwanAI()
    {
        float heading = 0;
        if (gameInstance.AItarget)
        {
            Vector3 direction = gameInstance.AItarget.transform.position - transform.position;
            float theta = PriritixMath.FullAngle(new Vector2(direction.x, direction.z), new Vector2(transform.forward.x, transform.forward.z));
            if (Mathf.Abs(theta) < 8f)
            {
            }
            else if (Mathf.Abs(theta) < 100f)
            {
                if (theta < 0f)
                {
                    heading = -1;
                }
                else
                {
                    heading = 1;
                }
            }
        }
        int ml = 131584;
        RaycastHit hit;
        if (!jumping && Physics.Raycast(transform.position, transform.forward, out hit, 20f, ml) && hit.collider.gameObject.CompareTag("Bus"))
        {
            return new Vector3(AIdir, 0, 0);
        }
        return new Vector3(heading, 0, 0);
    }

    /// <summary>
    /// 50% chance to flip AIdir before the AI starts.
    /// </summary>
    public void InstanceStartAI()
    {
        if (Random.Range(0, 2) == 0)
        {
            AIdir = -AIdir;
        }
    }
    /// <summary>
    /// Puts the instance under AI aimed at target; a null target leaves SwanAI with only the bus
    /// check. It also retags the swan PushAway, enables camera shake on death and registers its
    /// AutoAimObj with the game manager.
    /// </summary>
    public void SetChallengeSwan(GameObject target = null)
    {
        gameInstance.AI = true;
        gameInstance.AItarget = target;
        gameObject.tag = "PushAway";
        if (Random.Range(0, 2) == 0)
        {
            AIdir = -AIdir;
        }
        enableShake = true;
        GameManager.gameManager.AutoAimObjects.Add(GetComponent<AutoAimObj>());
    }
    /// <summary>
    /// Sets jumping and plays the jump-up animation, then dims the shadow to 0.2 after 0.2 s. With
    /// a bench it waits 0.1 s, then polls every 0.05 s until the point 1.5 units ahead leaves the
    /// bench's collider bounds; otherwise it waits a fixed 0.1 s. It then lands, clears jumping,
    /// and restores alpha 0.4 after another 0.1 s.
    /// </summary>
    IEnumerator Jump()
    {
        jumping = true;
        swanAnimator.GetComponent<SwanAnimator>().JumpUp();
        yield return new WaitForSeconds(.2f);
        Color color = shadow.GetComponent<Renderer>().material.GetColor("_Color");
        color.a = 0.2f;
        shadow.GetComponent<Renderer>().material.SetColor("_Color", color);
        if (bench)
        {
            yield return new WaitForSeconds(.1f);
            // bench is rechecked on each pass, so the loop also ends if the object is destroyed or
            // bench is cleared mid-jump.
            while (bench && bench.GetComponent<Collider>().bounds.Contains(transform.position + transform.forward * 1.5f))
            {
                yield return new WaitForSeconds(.05f);
                yield return 0;
            }
        }
        else
        {
            yield return new WaitForSeconds(.1f);
        }
        swanAnimator.GetComponent<SwanAnimator>().JumpDown();
        jumping = false;
        yield return new WaitForSeconds(.1f);
        color = shadow.GetComponent<Renderer>().material.GetColor("_Color");
        color.a = 0.4f;
        shadow.GetComponent<Renderer>().material.SetColor("_Color", color);
    }
    /// <summary>
    /// Sets despawning at once so FixedUpdate won't start a second decay. After 1.5 s it switches
    /// every material of the SwanAttacking child to the named alpha shader, fades their alpha from
    /// 1 to 0 over about one second, then destroys the whole parent instance.
    /// </summary>
    IEnumerator Decay(GameObject decayObj)
    {
        despawning = true;
        yield return new WaitForSeconds(1.5f);
        Renderer decayRender = decayObj.transform.FindChild("SwanAttacking").GetComponent<Renderer>();
        for (int z = 0; z < decayRender.materials.Length; z++)
        {
            decayRender.materials[z].shader = Shader.Find("Priritix/AlphaVertexLitZ");
        }
        Color fadeColor = Color.white;
        for (float f = 0f; f < 1f; f += Time.deltaTime)
        {
            float alpha = Mathf.Clamp01(1f - f / 1f);
            fadeColor.a = alpha;
            for (int z = 0; z < decayRender.materials.Length; z++)
            {
                decayRender.materials[z].color = fadeColor;
            }
            yield return 0;
        }
        Destroy(transform.parent.gameObject);
    }
    /// <summary>
    /// Fades the shadow over about one second; the effective alpha is alpha * 0.4, running from the
    /// grounded 0.4 down to 0.
    /// </summary>
    IEnumerator DecayShadow()
    {
        Color fadeColor = Color.white;
        for (float f = 0f; f < 1f; f += Time.deltaTime)
        {
            float alpha = Mathf.Clamp01(1f - f / 1f);
            fadeColor.a = alpha;
            fadeColor.a = alpha * 0.4f;
            shadow.GetComponent<Renderer>().material.color = fadeColor;
            yield return 0;
        }
    }
}
