/*
 * Drives one crab enemy from spawn to removal, and keeps every live crab in the static crabs list.
 * Instantiate either lobs the crab in with iTween tweens or lets it emerge in place. Both routes
 * end in StartCrab, which enables the colliders and starts MoveAround choosing wander goals around
 * startPosition, while FixedUpdate walks the crab toward movePosition, the static moveTo or a
 * followed player. PushCrab knocks a landed crab away, and AttatchToPlayer reparents it onto a
 * player until WaitToDetatch calls ForceDetatch; DespawnAfterTime removes crabs that never attach.
 * The landed, attached and destroyed flags are shared by all these coroutines and gate movement,
 * pushes and repeated teardown.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Crab : MonoBehaviour
{
    /// <summary>
    /// Registry of live crabs: entries are added in Instantiate and removed in ForceDetatch or
    /// DespawnAfterTime.
    /// </summary>
    public static List<Crab> crabs = new List<Crab>();

    /// <summary>
    /// While set, FixedUpdate sends every landed, unattached crab to this transform at run speed,
    /// FollowPlayer is ignored and DespawnAfterTime keeps waiting.
    /// </summary>
    public static Transform moveTo = null; //The player will overrule this to set up crab movement

    public GameObject attatchCollider;
    public GameObject followCollider;
    public GameObject aiCollider;
    public Transform shadow;

    /// <summary>
    /// Set in AttatchToPlayer; ForceDetatch uses it for the fall direction and to take this crab
    /// out of the player's crabsList.
    /// </summary>
    private PlayerMove attatchedPlayer;
    private bool attached=false;
    /// <summary>
    /// False while a lob or push tween is in flight; FixedUpdate and PushCrab only act when landed
    /// and not attached.
    /// </summary>
    private bool landed=false;
    public SkinnedMeshRenderer crabRender;
    public Vector3 targetPosition;

    private CrabAnimator crabAnimator;

    /// <summary>
    /// startPosition is the centre of wandering and movePosition the current goal; each landing
    /// resets both to the landing spot.
    /// </summary>
    private Vector3 startPosition;
    private Vector3 movePosition;

    private float ThrowHeight=15;
    private float pushHeight = 5;
    private float lobTime=0.8f;
    /// <summary>
    /// speed is the distance moved per FixedUpdate step; Instantiate replaces moveSpeed and
    /// runSpeed with random values.
    /// </summary>
    private float speed = 0.2f;
    private float moveSpeed = 0.2f;
    private float runSpeed = 0.5f;

    /// <summary>
    /// Set by FollowPlayer and cleared about a second later by ForgetFollowPlayer.
    /// </summary>
    private Transform followPlayer = null;

    public float despawnTime = 15;
    /// <summary>
    /// Cached in Awake before any reparenting; tweens move this parent, and teardown destroys it.
    /// </summary>
    private GameObject parentTransform;

    public SoundScript s_Pinch; //the sound where the crab pinches the player's head
    public SoundScript s_Emerge; //Sound for when the crab emerges from the ground / is thrown
    public SoundScript s_Chase; //Sound for when the crab is chasing a target
    public SoundScript s_Detect; //Sound for when the crab detects a target

    /// <summary>
    /// Set once teardown starts; it stops FixedUpdate and makes later ForceDetatch calls return at
    /// once.
    /// </summary>
    private bool destroyed = false;

	void Awake ()
    {
        // The shadow starts fully transparent so ShadowFadeIn can raise it.
        crabAnimator = transform.GetComponent<CrabAnimator>();

        Color shadowAlpha = Color.white;
        shadowAlpha.a = 0;
        shadow.GetChild(0).GetComponent<Renderer>().material.color = shadowAlpha;
        parentTransform = transform.parent.gameObject;
    }

    /// <summary>
    /// Registers the crab and randomizes its motion. For example, lobTime 0.8 scaled by 1.2 gives a
    /// 0.96 second lob.
    /// </summary>
    public void Instantiate(Vector3 targetPos, bool throwCrab = false)
    {
        crabs.Add(this);

        targetPosition = targetPos;

        // The crab moves by way of its parent, so the random yaw is applied to the parent.
        transform.parent.localEulerAngles = new Vector3(0, Random.Range(0, 360), 0);

        lobTime = lobTime * Random.Range(0.8f, 1.2f);
        ThrowHeight *= Random.Range(0.8f, 1.2f);

        moveSpeed = Random.Range(0.025f, 0.06f);
        runSpeed = Random.Range(0.08f, 0.16f);

        // A thrown crab reaches StartCrab through the tween's onComplete, while an emerging crab
        // reaches it after one second.
        if (throwCrab)
            StartCoroutine(ThrowCrab());
        else
        {
            s_Emerge.PlaySound(0);
            startPosition = targetPos;
            StartCoroutine("StartAfterSec");
        }

        StartCoroutine("DespawnAfterTime");

        StartCoroutine("ShadowFadeIn");
    }

    private IEnumerator StartAfterSec()
    {
        yield return new WaitForSeconds(1.0f);
        StartCrab();

    }

    /// <summary>
    /// The crab's local y rises on easeOutQuad for half of lobTime while the parent slides linearly
    /// for the whole lobTime, and then y falls on easeInCubic, which forms the arc. With lobTime
    /// 0.8 the crab rises for 0.4 s, falls for 0.4 s, and the parent arrives at 0.8 s.
    /// </summary>
    private IEnumerator ThrowCrab()
    {
        landed = false;

        // The landing point is off the target by up to 6 units on each horizontal axis.
        Vector3 random = new Vector3(Random.Range(-6f, 6f), 0f, Random.Range(-6f, 6f));
        Vector3 destination = targetPosition + random;

        // The landing spot becomes both wander centre and first goal, so the crab does not walk
        // back to the spawn point.
        startPosition = destination;
        movePosition = startPosition;

        iTween.MoveTo(this.gameObject, iTween.Hash("y", ThrowHeight, "time", lobTime / 2, "easeType", iTween.EaseType.easeOutQuad, "islocal", true));
        iTween.MoveTo(transform.parent.gameObject, iTween.Hash("position", destination, "time", lobTime, "easeType", iTween.EaseType.linear));

        yield return new WaitForSeconds(lobTime/2);

        // iTween calls StartCrab by name when the fall ends.
        iTween.MoveTo(this.gameObject, iTween.Hash("y", 0, "time", lobTime / 2, "easeType", iTween.EaseType.easeInCubic, "islocal", true, "onComplete", "StartCrab"));
    }

    /// <summary>
    /// Public because iTween reaches it by name; it runs again after every push landing.
    /// </summary>
    public void StartCrab()
    {
        
        landed = true;
        attatchCollider.SetActive(true);
        followCollider.SetActive(true);

        StartCoroutine("MoveAround");
    }

    public void PushCrab(Vector3 pushFrom)
    {
        Vector3 pushDir = transform.position - pushFrom;
        pushDir.y = 0;
        // The direction points away from pushFrom, flattened to the ground and turned by a random
        // angle of up to 30 degrees either way.
        pushDir = Quaternion.Euler(new Vector3(0f, Random.Range(-30f, 30f), 0f)) * pushDir;

        if (landed && !attached)
            StartCoroutine("PushCrabTo", pushDir.normalized);
    }

    /// <summary>
    /// A short hop: the crab rises to pushHeight in a quarter of lobTime while the parent travels
    /// for half of lobTime to a point 4 to 6 units along the direction plus up to 3 off each axis.
    /// attached is checked at the start and again at the peak, since AttatchToPlayer can run
    /// mid-hop. In that case no fall tween starts and StartCrab is not called.
    /// </summary>
    private IEnumerator PushCrabTo(Vector3 direction)
    {
        if (attached)
        {
            StopCoroutine("PushCrabTo");
            yield return 0;
            yield break;
        }

        // Stops FixedUpdate walking and blocks further pushes until the hop lands.
        landed = false;

        Vector3 random = new Vector3(Random.Range(-3f, 3f), 0f, Random.Range(-3f, 3f));
        Vector3 destination = transform.position + random + direction * Random.Range(4f,6f);


        startPosition = destination;
        movePosition = startPosition;

        iTween.MoveTo(this.gameObject, iTween.Hash("y", pushHeight, "time", lobTime / 4, "easeType", iTween.EaseType.easeOutQuad, "islocal", true));
        iTween.MoveTo(transform.parent.gameObject, iTween.Hash("position", destination, "time", lobTime / 2, "easeType", iTween.EaseType.linear));

        yield return new WaitForSeconds(lobTime / 4);

        if (attached)
        {
            StopCoroutine("PushCrabTo");
        }
        else
        {
            iTween.MoveTo(this.gameObject, iTween.Hash("y", 0, "time", lobTime / 4, "easeType", iTween.EaseType.easeInCubic, "islocal", true, "onComplete", "StartCrab"));
        }
        yield return 0;
    }

    /// <summary>
    /// Every 1 to 4 seconds, picks a new goal within 7 units of startPosition. For example, a
    /// unit-circle sample of (0.5, -0.2) gives the offset (3.5, 0, -1.4).
    /// </summary>
    private IEnumerator MoveAround()
    {
        while(true)
        {
            yield return new WaitForSeconds(Random.Range(0f, 2f));

            Vector2 randomV2 = Random.insideUnitCircle * 7;
            movePosition = startPosition + new Vector3(randomV2.x, 0, randomV2.y);

            yield return new WaitForSeconds(Random.Range(1f, 2f));
        }
    }

    private void FixedUpdate()
    {
        if (destroyed)
            return;

        if (landed && !attached)
        {
            // The crab moves only while more than sqrt(5), about 2.24 units, from the goal. This
            // test uses movePosition as it was before the chase targets below overwrite it.
            if ((transform.position-movePosition).sqrMagnitude>5)
            {
                speed = moveSpeed;
                // Priority: the shared moveTo first, then a followed player, otherwise the wander
                // goal at walking speed.
                if (moveTo)
                {
                    movePosition = moveTo.transform.position;
                    speed = runSpeed;
                }
                else if (followPlayer)
                {
                    movePosition = followPlayer.transform.position;
                    speed = runSpeed;
                }

                // Turns the crab's local right axis 2% toward the goal each step, so the crab
                // turns gradually and moves sideways.
                transform.right = Vector3.Lerp(transform.right, movePosition - transform.position, 0.02f);
                transform.position += (movePosition-transform.position).normalized * speed;
            }
        }
    }

    /// <summary>
    /// Ignored if already attached. It stops the wander, despawn and push coroutines, disables the
    /// colliders, and halts any tweens if the crab is airborne. It then moves the crab onto a
    /// transform chosen by the player, destroys the old moving parent, and tweens the crab to a
    /// point 0.1 units from its new parent before WaitToDetatch starts.
    /// </summary>
    public void AttatchToPlayer(PlayerMove to)
    {
        if (attached)
            return;

        attached = true;

        GameManager.gameManager.textmanager.SpawnSmallText(transform.position, LanguageManager.languageManager.l.l3CrabAttach);

        s_Pinch.PlaySound(0);

        StopCoroutine("MoveAround");
        StopCoroutine("DespawnAfterTime");
        StopCoroutine("PushCrabTo");
        attatchCollider.SetActive(false);
        followCollider.SetActive(false);
        aiCollider.SetActive(false);

        if (!landed)
        {
            iTween.Stop(this.gameObject);
            iTween.Stop(transform.parent.gameObject);
            StopCoroutine("PushCrabTo");
        }

        Transform originalParent = transform.parent;
        transform.parent = to.GetRandomAnimatorTransform();
        // Detaching the shadow before the old parent is destroyed keeps it alive for ForceDetatch
        // to reuse.
        shadow.parent= null;
        shadow.gameObject.SetActive(false);

        // parentTransform still refers to this object; the later if (parentTransform) checks skip
        // it because Unity reports destroyed objects as null.
        Destroy(originalParent.gameObject);

        iTween.MoveTo(this.gameObject, iTween.Hash("position", Random.insideUnitSphere.normalized * 0.1f, "time", 0.5f, "islocal", true));

        attatchedPlayer = to;
        crabAnimator.CrabGrab();

        StartCoroutine("WaitToDetatch");
    }

    /// <summary>
    /// Ignored while moveTo is set. Restarting ForgetFollowPlayer means each new detection extends
    /// the chase by another 0.8 to 1.2 seconds.
    /// </summary>
    public void FollowPlayer(Transform player)
    {
        if (moveTo)
            return;

        s_Detect.PlaySound(0);
        s_Chase.PlaySound(0);

        followPlayer = player;
        movePosition = followPlayer.transform.position;

        StopCoroutine("ForgetFollowPlayer");
        StartCoroutine("ForgetFollowPlayer");

        GameManager.gameManager.textmanager.SpawnSmallText(transform.position, LanguageManager.languageManager.l.l3CrabSee);
    }

    /// <summary>
    /// Ends the chase and stops the chase sound if it is still playing.
    /// </summary>
    private IEnumerator ForgetFollowPlayer()
    {
        yield return new WaitForSeconds(1f*Random.Range(0.8f, 1.2f));
        followPlayer = null;

        AudioSource sound = s_Chase.GetComponent<AudioSource>();
        if (sound.isPlaying)
            sound.Stop();
    }

    /// <summary>
    /// Adds up frame time until it reaches 10 seconds or attatchedPlayer.pushed is true. Either way
    /// it calls ForceDetatch with the default 4 second wait.
    /// </summary>
    private IEnumerator WaitToDetatch()
    {
        float timer = 0f;
        while (timer<10)
        {
            yield return 0;
            if (attatchedPlayer.pushed)
            {
                break;
            }
            timer += Time.deltaTime;
        }
        ForceDetatch();
    }

    /// <summary>
    /// One-shot teardown guarded by destroyed. With waitTime 0 everything is destroyed at once,
    /// with no fall. Otherwise the crab is dropped into the world with a new Rigidbody and
    /// BoxCollider, moving at 5 units per second away from the player plus a random part. When no
    /// player was attached, awayFrom stays zero and only the random part remains.
    /// </summary>
    public void ForceDetatch(float waitTime = 4)
    {
        if (destroyed)
            return;

        crabs.Remove(this);

        destroyed = true;
        StopCoroutine("WaitToDetatch");

        Vector3 awayFrom = Vector3.zero;
        if (attatchedPlayer)
        {
            crabAnimator.CrabFall();
            awayFrom = (transform.position-attatchedPlayer.transform.position).normalized;
            attatchedPlayer.crabsList.Remove(gameObject);
        }

        if (waitTime!=0)
        {
            shadow.position = transform.position;
            shadow.gameObject.SetActive(true);

            transform.parent = null;
            gameObject.layer = 24;
            Rigidbody rb = gameObject.AddComponent<Rigidbody>();
            gameObject.AddComponent<BoxCollider>();
            rb.velocity = awayFrom * 5 + Random.insideUnitSphere;
            rb.drag = 1;

            StartCoroutine("Decay");
        }

        // The shadow, the old parent if it still exists, and the crab all go after the same
        // waitTime.
        Destroy(shadow.gameObject, waitTime);
        if (parentTransform)
            Destroy(parentTransform, waitTime);

        Destroy(gameObject, waitTime);
    }

    /// <summary>
    /// After 13.5 to 16.5 seconds (with despawnTime 15), waits until the crab has landed and moveTo
    /// is clear. Then it plays the despawn animation, fades the shadow, and destroys the parent
    /// after 2 seconds, which removes the crab as its child. Only if the parent is gone is the crab
    /// destroyed directly.
    /// </summary>
    private IEnumerator DespawnAfterTime()
    {
        yield return new WaitForSeconds(despawnTime * Random.Range(0.9f, 1.1f));

        while (!landed || moveTo!=null)
            yield return 0;

        destroyed = true;
        attatchCollider.SetActive(false);
        followCollider.SetActive(false);
        crabs.Remove(this);
        crabAnimator.CrabDespawn();

        StartCoroutine(DecayShadow());
        if (parentTransform)
            Destroy(parentTransform, 2);
        else
            Destroy(gameObject, 2);
    }

    /// <summary>
    /// Waits 1 second, swaps the crab's shader, then fades the crab from 1 to 0 over 0.5 seconds
    /// while the shadow fades from 0.25. At timer 0.25 the crab's alpha is 0.5 and the shadow's is
    /// 0.125.
    /// </summary>
    private IEnumerator Decay()
    {
        yield return new WaitForSeconds(1f);
        Material crabMaterial = crabRender.material;
        Material shadowRender = shadow.GetChild(0).GetComponent<Renderer>().material;

        crabMaterial.shader = Shader.Find("Priritix/AlphaVertexLitZ");

        Color alphaColr = Color.white;

        float timer = 0f ;

        while (timer < 0.5f)
        {
            float alpha = 1 - (timer) / 0.5f;
            alphaColr.a = Mathf.Clamp01(alpha);
            crabMaterial.color = alphaColr;
            alphaColr.a = alpha / 4;
            shadowRender.color = alphaColr;
            yield return 0;
            timer += Time.deltaTime;
        }
    }
    /// <summary>
    /// Fades the shadow alone, from 0.25 to 0 over 0.5 seconds, after a 0.1 second delay.
    /// </summary>
    private IEnumerator DecayShadow()
    {
        yield return new WaitForSeconds(0.1f);
        Material shadowRender = shadow.GetChild(0).GetComponent<Renderer>().material;

        Color alphaColr = Color.white;

        float timer = 0f;

        while (timer < 0.5f)
        {
            float alpha = Mathf.Clamp01(1 - (timer) / 0.5f);
            alphaColr.a = alpha / 4;
            shadowRender.color = alphaColr;
            yield return 0;
            timer += Time.deltaTime;
        }
    }

    /// <summary>
    /// After 0.5 seconds, raises the shadow's alpha from 0 to 0.25 over 0.5 seconds; the shadow
    /// never exceeds quarter opacity.
    /// </summary>
    private IEnumerator ShadowFadeIn()
    {
        yield return new WaitForSeconds(0.5f);
        Material shadowRender = shadow.GetChild(0).GetComponent<Renderer>().material;

        Color alphaColr = Color.white;

        alphaColr.a = 0;

        float timer = 0f;

        while (timer < 0.5f)
        {
            float alpha = Mathf.Clamp01((timer) / 0.5f);
            alphaColr.a = alpha / 4;
            shadowRender.color = alphaColr;
            yield return 0;
            timer += Time.deltaTime;
        }
    }
}
