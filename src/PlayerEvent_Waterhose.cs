/*
 * Runs a water-hose event whose spray end slides in, is steered on the ground plane by the
 * sender's sticks or by an AI for about 4.5 seconds, then slides out and destroys its instance.
 * MoveIn tweens the hose into place, snapshots bone positions, seeds puddles and clears moving.
 * FixedUpdate then scrolls the water texture, makes each bone trail the one before it with jitter,
 * drops slippery puddles at random intervals and pushes nearby boxes away from the splash. The
 * moving flag keeps trailing, puddles and movement from running during either tween, and MoveOut
 * starts once the time runs out.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class PlayerEvent_Waterhose : PlayerEvent
{
    public GameObject slipperyPrefab;
    public Transform waterEnd;
    public float speed = 20f;
    /// <summary>
    /// Height offset for each new puddle, rising by 0.01 from 0.15 and wrapping back once it passes
    /// 0.25, so overlapping puddles sit at slightly different heights.
    /// </summary>
    private float slipperyY = 0.15f;
    private float nextSlippery;
    private float lastSlippery;
    private PlayerMove sender;
    private float spawnTime;
    /// <summary>
    /// One entry per Transform under this object, filled in Start; FixedUpdate uses it as a delay
    /// line between neighbouring bones.
    /// </summary>
    List<Vector3> lastPosition = new List<Vector3>();
    public GameObject waterBody;
    private Material waterMaterial;
    private float waterOffset;
    private float waterEndRotation;
    private Transform[] bones;
    public Transform splash;
    public bool moving = true;
    public SoundScript s_Spray;
    /// <summary>
    /// Previous AI output, which WaterhoseAI lerps toward each new goal so the aim drifts instead
    /// of snapping.
    /// </summary>
    private Vector3 lastAIPos = Vector3.zero;
    private float AIReaction = 0.01f;

    /// <summary>
    /// Captures the bones and their starting positions and picks a random per-step spin for the
    /// splash. On the oil rig level it also notifies the ships and plays the spray sound.
    /// </summary>
    void Start()
    {
        spawnTime = Time.time;
        waterMaterial = waterBody.GetComponent<Renderer>().material;
        bones = GetComponentsInChildren<Transform>();
        waterEndRotation = Random.Range(-0.3f, 0.3f);
        waterBody.GetComponent<Renderer>().material.SetTextureScale("_MainTex", new Vector2(2f, 2f));
        foreach (Transform t in bones)
        {
            lastPosition.Add(t.position);
        }
        if (GameManager.gameManager.currentLevel is Level_OilRig)
        {
            (GameManager.gameManager.currentLevel as Level_OilRig).ships.StartWaterHose();
            s_Spray.PlaySound();
        }
    }

    /// <summary>
    /// If the sender has no PlayerMove, sender stays null and only the AI can steer.
    /// </summary>
    void Instantiate()
    {
        if (transform.parent.GetComponent<GameInstance>().sender.GetComponent<PlayerMove>())
        {
            sender = transform.parent.GetComponent<GameInstance>().sender.GetComponent<PlayerMove>();
        }
        StartCoroutine(MoveIn());
    }

    /// <summary>
    /// After 0.25 s, tweens 54 units along -x over 0.5 s. It then re-reads the bones and overwrites
    /// lastPosition by index, which needs the bone count to match the one Start recorded. The three
    /// SpawnSlippery calls seed puddles before clearing moving enables steering.
    /// </summary>
    IEnumerator MoveIn()
    {
        yield return new WaitForSeconds(0.25f);
        iTween.MoveBy(gameObject, iTween.Hash("x", -54f, "time", 0.5f, "easeType", iTween.EaseType.easeOutQuad));
        yield return new WaitForSeconds(0.5f);
        bones = GetComponentsInChildren<Transform>();
        for (int i = 0; i < bones.Length; i++)
        {
            lastPosition[i] = bones[i].position;
        }
        SpawnSlippery();
        SpawnSlippery();
        SpawnSlippery();
        moving = false;
    }

    /// <summary>
    /// Sets moving so FixedUpdate won't start it again. It tweens a further 46 units along -x while
    /// squashing x scale to 0.1, shrinks the texture tiling, detaches the splash so its fade
    /// outlives the hose, and destroys the parent instance after 0.5 s.
    /// </summary>
    IEnumerator MoveOut()
    {
        moving = true;
        Vector3 scale = transform.lossyScale;
        scale.x = 0.10f;
        StartCoroutine(ChangeTextureTiling());
        iTween.MoveBy(gameObject, iTween.Hash("x", -46f, "time", 0.25f, "easeType", iTween.EaseType.easeOutQuad));
        iTween.ScaleTo(gameObject, iTween.Hash("scale", scale, "time", 0.25f, "easeType", iTween.EaseType.easeOutQuad));
        splash.GetComponent<FadeOutEffect>().ResetObj();
        splash.transform.parent = null;
        splash = null;
        yield return new WaitForSeconds(0.5f);
        Destroy(transform.parent.gameObject);
    }

    /// <summary>
    /// Shrinks the V tiling from 2 toward 0 over 0.2 s of scaled time; t drops only after the
    /// yield, so the first frame keeps the full 2.
    /// </summary>
    IEnumerator ChangeTextureTiling()
    {
        Material s = waterBody.GetComponent<Renderer>().material;
        for (float t = 0.2f; t >= 0; )
        {
            s.SetTextureScale("_MainTex", new Vector2(2f, (t / 0.20f) * 2f));
            yield return 0;
            t -= Time.deltaTime * Time.timeScale;
        }
    }

    void FixedUpdate()
    {
        // The scroll advances a fixed 0.08 per physics step, independent of timeScale.
        waterOffset += 0.08f;
        waterMaterial.SetTextureOffset("_Detail", new Vector2(0f, waterOffset));
        if (Time.time < spawnTime + 4.5f)
        {
            // One jitter of -0.1 to 0.1 on x and z per step, added to every trailing bone and
            // subtracted again for the splash.
            Vector3 offset = new Vector3(UnityEngine.Random.Range(-10, 11) / 100f, 0f, Random.Range(-10, 11) / 100f);
            if (!moving)
            {
                // Starting at 1 leaves the root bone alone. Each bone takes, on the ground plane
                // and keeping its own height, the position bone i-1 had one step earlier, so the
                // hose lags behind its moving end.
                for (int i = 1; i < lastPosition.Count; i++)
                {
                    bones[i].position = new Vector3(lastPosition[i].x, bones[i].position.y, lastPosition[i].z) + offset;
                    lastPosition[i] = bones[i - 1].position;
                }
                Vector3 flatPos = transform.position;
                flatPos.y = 0f;
                // Puddles appear after a random 0.05–0.2 s gap, and only while the hose is within
                // ground radius ≈27.4 (sqrMagnitude 750) of the origin.
                if (Time.time > lastSlippery + nextSlippery && flatPos.sqrMagnitude < 750f)
                {
                    SpawnSlippery();
                }
                // Boxes within ground radius ≈4.5 (sqrMagnitude 20) of the splash get a light push
                // directed away from it.
                for (int i = 0; i < Box.boxes.Count; i++)
                {
                    Vector3 distance = Box.boxes[i].transform.position - new Vector3((splash.transform.position.x), 0f, splash.transform.position.z);
                    if (distance.sqrMagnitude < 20f)
                    {
                        Box.boxes[i].Push(new Vector3(transform.position.x, 0f, transform.position.z), distance.normalized, 0.1f);
                    }
                }
            }
            // && binds tighter than ||: AI input applies on every step, while human input applies
            // only when a stick passes 0.8.
            if (sender && (sender.RS.magnitude > 0.8f || sender.LS.magnitude > 0.8f) || gameInstance.AI)
            {
                Vector2 inputVector = Vector2.zero;
                if (gameInstance.AI)
                {
                    Vector3 AIvector = WaterhoseAI();
                    lastAIPos = AIvector;
                    // The AI vector keeps the ground direction in x and y, the same layout as
                    // stick input.
                    inputVector = new Vector2(AIvector.x, AIvector.y).normalized;
                }
                else
                {
                    inputVector = (sender.RS + sender.LS).normalized;
                }
                // The candidate position one step ahead (speed / 100, so 0.2 units at the default)
                // must stay inside the 750 radius and outside the tweens.
                Vector3 newPos = transform.position + new Vector3(inputVector.x, 0f, inputVector.y) / 100f * speed * Time.timeScale;
                newPos.y = 0f;
                if (newPos.sqrMagnitude < 750f && !moving)
                {
                    if (GameManager.gameManager.currentLevel is Level_OilRig)
                    {
                        // On the oil rig, a non-zero result from ContainerContainsPoint replaces
                        // the direction actually moved; the radius test above used the original
                        // direction.
                        Vector2 newVector = (GameManager.gameManager.currentLevel as Level_OilRig).ContainerContainsPoint(newPos, inputVector);
                        if (newVector != Vector2.zero)
                        {
                            inputVector = newVector;
                        }
                    }
                    transform.position += new Vector3(inputVector.x, 0f, inputVector.y) / 100f * speed * Time.timeScale;
                }
            }
            if (splash)
            {
                // The splash follows the last bone without the jitter and spins at 2.5 times the
                // random rate from Start.
                splash.position = bones[lastPosition.Count - 1].position - offset;
                splash.localEulerAngles += new Vector3(0f, waterEndRotation, 0f) * 2.5f;
            }
        }
        else
        {
            // Runs once, because MoveOut sets moving straight away.
            if (!moving)
            {
                StartCoroutine(MoveOut());
            }
        }
    }

    /// <summary>
    /// Lerps from the last output toward the target direction by AIReaction (1–4% per step), so the
    /// aim turns slowly. Within 1 unit of the target it draws a new rate and eases toward zero, so
    /// the hose settles. With no target it returns zero, which moves nothing.
    /// </summary>
    Vector3 WaterhoseAI()
    {
        if (gameInstance.AItarget)
        {
            Vector3 AItargetDir = gameInstance.AItarget.transform.position - transform.position;

            if (AItargetDir.sqrMagnitude < 1f)
            {
                AIReaction = Random.Range(0.01f, 0.04f);
                return Vector3.Lerp(lastAIPos, new Vector3(0f, 0f, 0f), AIReaction);
            }
            else
            {
                return Vector3.Lerp(lastAIPos, new Vector3(AItargetDir.x, AItargetDir.z, 0f), AIReaction);
            }
        }
        return Vector3.zero;
    }

    public void InstanceStartAI()
    {
        AIReaction = Random.Range(0.01f, 0.04f);
    }

    /// <summary>
    /// Random.Range(0, 3) is re-drawn on every loop test, so the puddle count varies and can be 0.
    /// x offsets end up within ±0.4 and z offsets within ±2. Each puddle comes from the "Slippery"
    /// pool with a random yaw, a random value from 0.8 to 1.19 passed to Instantiate, and a fade
    /// after 6–8 s.
    /// </summary>
    private void SpawnSlippery()
    {
        for (int i = 0; i < Random.Range(0, 3); i++)
        {
            Vector3 newPos = waterEnd.position + new Vector3(UnityEngine.Random.Range(-10, 11) / 5f, 0f, UnityEngine.Random.Range(-10, 11)) / 5f;
            if (newPos.sqrMagnitude < 700f)
            {
                newPos.y = -0.5f + slipperyY;
                slipperyY += 0.01f;
                if (slipperyY > 0.25f)
                {
                    slipperyY = 0.15f;
                }
                GameObject slipperyObj = ObjectPool.instance.GetObjectForType("Slippery", false);
                slipperyObj.transform.position = newPos;
                slipperyObj.transform.eulerAngles += new Vector3(0, UnityEngine.Random.Range(0, 360), 0);
                slipperyObj.GetComponent<Slippery>().Instantiate(Random.Range(80, 120) / 100f, false);
                slipperyObj.GetComponent<Slippery>().StartCoroutine(slipperyObj.GetComponent<Slippery>().FadeOut(Random.Range(6f, 8f)));
            }
        }

        // The spawn timer resets even when no puddle was placed.
        lastSlippery = Time.time;
        nextSlippery = UnityEngine.Random.Range(0.05f, 0.2f);
    }
}
