/*
 * A physics-driven beach ball that reacts to players, walls, other balls, tidal waves and crabs,
 * squashes its graphics on impact, and pops once its health runs out. A static list keeps at most
 * seven balls alive by popping the oldest when another one registers. The visible mesh is kept
 * apart from the physics body: LateUpdate copies pose onto it, and Squeeze re-parents it under
 * _parentTransform to flatten it along a hit direction. While alive, FixedUpdate clamps speed,
 * height and radius; ForceDie starts BallDie, which removes the rigidbody, plays the burst and
 * destroys the parent after two seconds.
 */
using System.Collections;
using Rewired;
using UnityEngine;
using System.Collections.Generic;

public class BeachBall : MonoBehaviour
{
    Vector2 ballVelocity;
    /// <summary>
    /// Starts at 2: the first counted TakeDamage drops it to 1 and shows the fizz state, and the
    /// second reaches 0 and pops the ball.
    /// </summary>
    int health = 2;
    Rigidbody _rigidbody;

    /// <summary>
    /// Time.time of the last counted hit; TakeDamage ignores further hits for 0.1 seconds after it.
    /// </summary>
    float lastHit;
    /// <summary>
    /// Squared maxSpeed, compared with sqrMagnitude in FixedUpdate to skip a square root (80 gives
    /// 6400); it is set once in Initialize, so later changes to maxSpeed are not seen by the check.
    /// </summary>
    float maxSpeedSqrt;

    public float maxSpeed = 80;
    public float wallPushback = 50;
    public Transform beachBallGraphics;
    public Transform _parentTransform;
    Transform _transform;
    Vector3 velocity;
    public Transform shadow;
    public GameObject beachballTrigger;
    public GameObject explosionEffects;
    public GameObject fizzState;

    /// <summary>
    /// Shared by all instances in registration order; destroyed balls turn into null entries, which
    /// Initialize purges before counting.
    /// </summary>
    public static List<BeachBall> beachBalls = new List<BeachBall>();

    public SoundScript s_Bounce;
    public SoundScript s_BounceNoSqeak;
    public SoundScript s_Pop;
    public SoundScript s_Deflate;
    /// <summary>
    /// Time.time of the last squeeze; StartScale ignores new squeezes within 0.6 seconds of it.
    /// </summary>
    float lastScale;
    /// <summary>
    /// Vector from the contact point to the ball centre, used both as the squeeze direction and as
    /// the wall pushback direction.
    /// </summary>
    Vector3 contact;
    /// <summary>
    /// Set in BallDie; stops damage, squeezes and the FixedUpdate clamps.
    /// </summary>
    bool ballDead;
    bool initialized;

    void Start()
    {
        Initialize();
    }

    public int GetHealth()
    {
        return health;
    }

    public void SetAlternativeMaterial()
    {
        // Assigns a copy of the material and then shifts its main texture offset, so this ball
        // shows another part of the texture.
        beachBallGraphics.GetChild(0).GetComponent<Renderer>().material = new Material(beachBallGraphics.GetChild(0).GetComponent<Renderer>().material);
        beachBallGraphics.GetChild(0).GetComponent<Renderer>().material.mainTextureOffset = new Vector2(0.5014648f, 0.1328125f);
    }

    void Initialize()
    {
        // Push also calls Initialize, possibly before Start, so the flag keeps the ball from
        // registering twice.
        if (initialized) return;
        initialized = true;
        _transform = transform;
        _rigidbody = GetComponent<Rigidbody>();
        maxSpeedSqrt = maxSpeed * maxSpeed;
        StartCoroutine(DestroyOnRoundEnd());
        // Drops entries for destroyed balls so the count below only sees live ones.
        if (beachBalls.Count > 0) beachBalls.RemoveAll(item => item == null);
        beachBalls.Add(this);

        // Example: when an eighth live ball registers, the count is 8 > 7, so the oldest at index
        // 0 is popped and removed, leaving 7.
        if (beachBalls.Count > 7)
        {
            beachBalls[0].ForceDie();
            beachBalls.RemoveAt(0);
        }
    }

    /// <summary>
    /// Polls once a second until the round ends, waits two more seconds, then destroys the parent
    /// object that holds the ball.
    /// </summary>
    IEnumerator DestroyOnRoundEnd()
    {
        while(GameManager.gameManager.roundEnded == false)
        {
            yield return new WaitForSeconds(1f);
        }
        yield return new WaitForSeconds(2f);
        Destroy(_transform.parent.gameObject);
    }

    void OnEnable()
    {
        // The Contains check stops the same PushableObj from being listed twice when the object is
        // enabled again.
        if (GameManager.gameManager.PushableObjects.Contains(GetComponent<PushableObj>()) == false)
        {
            GameManager.gameManager.PushableObjects.Add(GetComponent<PushableObj>());
        }
    }

    void OnDisable()
    {
        if (GameManager.gameManager.PushableObjects.Contains(GetComponent<PushableObj>()))
        {
            GameManager.gameManager.PushableObjects.Remove(GetComponent<PushableObj>());
        }
    }

    void OnCollisionEnter(Collision collision)
    {
        if (collision.gameObject.CompareTag("Player"))
        {
            var playerMove = collision.gameObject.GetComponent<PlayerMove>();
            contact = _transform.position - collision.contacts[0].point;
            // A dodging player gives a fixed-strength push (normalized direction × 400) and always
            // squeezes; otherwise the raw vector × 200 is used, so its length scales the force,
            // and the ball squeezes only above speed 12. Both add a random 10–25 upward lift.
            if (playerMove.dodging)
            {
                _rigidbody.AddForce(playerMove.speedDirectionVector.normalized * 400 + new Vector3(0, Random.Range(10f, 25f), 0));
                StartScale(contact);
            } else
            {
                _rigidbody.AddForce(playerMove.speedDirectionVector * 200 + new Vector3(0, Random.Range(10f, 25f), 0));
                if (playerMove.speed > 12)
                    StartScale(contact);
            }
        }
        else if (collision.gameObject.CompareTag("Wall"))
        {
            // A sqrMagnitude above 64 means a relative speed above 8; the squeeze needs more than
            // 100.
            if (collision.relativeVelocity.sqrMagnitude > 64)
            {
                s_BounceNoSqeak.PlaySound(0, false);
                contact = _transform.position - collision.contacts[0].point;
                if (collision.relativeVelocity.magnitude > 100)
                {
                    StartScale(contact);
                }
                // Pushes the ball away from the wall along contact, turned by a random ±20° around
                // Y and scaled by wallPushback.
                _rigidbody.AddForce(Quaternion.Euler(new Vector3(0, Random.Range(-20f, 20f), 0)) * contact.normalized * wallPushback);
            }
        }
        else if (collision.gameObject.CompareTag("Ball") && collision.relativeVelocity.sqrMagnitude > 64)
        {
            s_BounceNoSqeak.PlaySound(0, false);
            contact = _transform.position - collision.contacts[0].point;
            StartScale(contact);
        }
    }

    void OnTriggerEnter(Collider other)
    {
        if (other.gameObject.CompareTag("TidalWave"))
        {
            var dir = transform.position - other.gameObject.transform.position;
            // Y is set to a small 0.03 before normalizing, so the push stays nearly flat; a random
            // ±30° yaw is then added.
            dir.y = 0.03f;
            dir = Quaternion.Euler(new Vector3(0, Random.Range(-30f, 30f), 0)) * dir.normalized;
            Push(other.gameObject.transform.position, dir,false);
        }
        else if (other.gameObject.CompareTag("Crab"))
        {
            // Passes the ball's position to the Crab on the trigger's parent.
            other.transform.parent.GetComponent<Crab>().PushCrab(transform.position);
        }
    }

    public void TakeDamage()
    {
        if (ballDead) return;
        // Hits within 0.1 seconds of the last counted one are ignored.
        if (Time.time < lastHit + 0.1f)
        {
            return;
        }
        health--;
        lastHit = Time.time;
        if (health == 1)
        {
            s_Deflate.PlaySound(0, false);
            fizzState.SetActive(true);
            GameManager.gameManager.textmanager.SpawnSmallText(_rigidbody.transform.position, LanguageManager.languageManager.l.l3BeachBallFizz);
        } else if (health <= 0)
        {
            ForceDie();
        }
    }

    public void ForceDie()
    {
        // BallDie sets ballDead before its first yield, so it is already set when ForceDie returns
        // and a second call stops here.
        if (ballDead) return;
        health = 0;

        // Fetches the rigidbody if it has not been cached yet.
        if (_rigidbody == null)
        {
            _rigidbody = GetComponent<Rigidbody>();
        }
        GameManager.gameManager.textmanager.SpawnText(_rigidbody.transform.position, LanguageManager.languageManager.l.l3BeachBallPop, true);
        StartCoroutine(BallDie());
    }
    IEnumerator BallDie()
    {
        var sound = s_Deflate.GetComponent<AudioSource>();
        if (sound.isPlaying)
        {
            sound.Stop();
        }
        s_Pop.PlaySound(0, false);
        // This works because Squeeze is always started by its string name.
        StopCoroutine("Squeeze");
        ballDead = true;
        fizzState.SetActive(false);
        beachballTrigger.SetActive(false);
        GetComponent<SphereCollider>().enabled = false;
        Destroy(_rigidbody);

        // Cancels any running squash and places the squash parent at the ball, facing up, with the
        // graphics re-parented under it before everything is hidden.
        LeanTween.cancel(_parentTransform.gameObject);

        beachBallGraphics.parent = null;
        _parentTransform.position = _transform.position;
        _parentTransform.forward = new Vector3(0, 1, 0);
        beachBallGraphics.parent = _parentTransform;
        var dustCloud = ObjectPool.instance.GetObjectForType("CrateSmoke", false);

        dustCloud.transform.position = transform.position;

        // Hides the squash parent, which holds the graphics, and the shadow, leaving only the
        // explosion pieces visible.
        _parentTransform.gameObject.SetActive(false);
        shadow.gameObject.SetActive(false);

        explosionEffects.SetActive(true);
        StartCoroutine(ExplodeEffect());

        yield return new WaitForSeconds(2f);
        explosionEffects.SetActive(false);

        // ExplodeEffect runs for about 1.3 seconds of real time, which is within the two-second
        // wait before this destroy.
        Destroy(_transform.parent.gameObject);
    }

    /// <summary>
    /// Flings the explosion children outward from the ball centre in three phases: 0.1 s at 40
    /// units/s, then 0.2 s at 16 units/s, then 1 s at 8 units/s while sinking 10 units/s and
    /// fading. In the later phases only pieces above y = 1 move. Phase timing uses real time, but
    /// movement uses deltaTime. The last two children are left out of every loop and keep their own
    /// material, while the rest share one fading copy that takes the ball's texture offset.
    /// </summary>
    IEnumerator ExplodeEffect()
    {
        var explsion = explosionEffects.transform;
        var dir = new Vector3[explsion.childCount];
        var fadeMaterial = new Material(explsion.GetChild(0).GetComponent<Renderer>().material);
        fadeMaterial.shader = Shader.Find("Priritix/AlphaVertexLitZ");
        fadeMaterial.mainTextureOffset = beachBallGraphics.GetChild(0).GetComponent<Renderer>().material.mainTextureOffset;
        var color = Color.white;
        for (int i = 0; i < explsion.childCount - 2; i++)
        {
            explsion.GetChild(i).GetComponent<Renderer>().material = fadeMaterial;
            dir[i] = (explsion.GetChild(i).position - transform.position).normalized;
        }
        var startTime = Time.realtimeSinceStartup;

        while (startTime + 0.1f > Time.realtimeSinceStartup)
        {
            for (int i = 0; i < explsion.childCount - 2; i++)
            {
                explsion.GetChild(i).position += dir[i] * Time.deltaTime * 40;
            }
            yield return 0;
        }
        startTime = Time.realtimeSinceStartup;
        while (startTime + 0.2f > Time.realtimeSinceStartup)
        {
            for (int i = 0; i < explsion.childCount - 2; i++)
            {
                if (explsion.GetChild(i).position.y > 1f)
                    explsion.GetChild(i).position += dir[i] * Time.deltaTime * 16;
            }
            yield return 0;
        }
        startTime = Time.realtimeSinceStartup;
        while(startTime + 1 > Time.realtimeSinceStartup)
        {
            // Alpha falls linearly from 1 to 0; for example, halfway through the phase it is 1 −
            // 0.5 = 0.5.
            var alpha = Mathf.Clamp01(startTime + 1 - Time.realtimeSinceStartup);
            color.a = alpha;
            fadeMaterial.color = color;
            for (int i = 0; i < explsion.childCount - 2; i++)
            {
                if (explsion.GetChild(i).position.y > 1f)
                {
                    explsion.GetChild(i).position += dir[i] * Time.deltaTime * 8;
                    explsion.GetChild(i).position -= new Vector3(0, 2, 0) * Time.deltaTime * 5.0f;
                }
            }
            yield return 0;
        }
    }

    /// <summary>
    /// Schedules the parent's destruction in two seconds and keeps this ball on obj each frame for
    /// as long as obj exists.
    /// </summary>
    IEnumerator AttatchRagdollToObj(Transform obj)
    {
        Destroy(_transform.parent.gameObject, 2f);
        while (obj)
        {
            transform.position = obj.position;
            yield return 0;
        }
    }

    /// <summary>
    /// Activating restores gravity and the collider and clears ballDead, but only once _transform
    /// has been cached by Initialize.
    /// </summary>
    public void SetBall(bool active)
    {
        transform.parent.gameObject.SetActive(active);
        if (_transform && active)
        {
            _rigidbody.useGravity = true;
            ballDead = false;
            GetComponent<SphereCollider>().enabled = true;
        }
    }
    

    public void StartScale(Vector3 dir)
    {
        if (ballDead) return;
        // Inactive objects cannot start coroutines, so the squeeze also needs the ball active in
        // the hierarchy.
        if (Time.time > lastScale + 0.6f && gameObject.activeInHierarchy)
        {
            lastScale = Time.time;
            StopCoroutine("Squeeze");
            // It is started by name so that StopCoroutine("Squeeze") here and in BallDie can stop
            // it.
            StartCoroutine("Squeeze", dir);
        }
    }
    public void Push(Vector3 pos, Vector3 direction, bool smoke = false)
    {
        Initialize();
        // Once BallDie has destroyed the rigidbody, a dead ball ignores pushes.
        if (GetComponent<Rigidbody>() == null) return;
        

        StartScale(direction);

        // Lifts the ball 0.7 and moves it 0.5 along the push before setting velocity, which puts
        // it just clear of whatever pushed it.
        transform.position += new Vector3(0, 0.7f, 0) + direction.normalized * 0.5f;
        GetComponent<Rigidbody>().AddForce(new Vector3(0, 15, 0));
        // The direction is not normalized here, so its length scales the speed; EndByShark's
        // (0,1,0) gives 50 units/s straight up.
        GetComponent<Rigidbody>().velocity = direction * 50;
        if (smoke)
        {
            var pushSmoke = ObjectPool.instance.GetObjectForType("CratePushSmoke", false);
            pushSmoke.transform.position = transform.position;
            pushSmoke.transform.forward = -direction;
        }
    }
    public void EndByShark()
    {
        Push(transform.position, new Vector3(0,1,0), false);
    }
    /// <summary>
    /// Points the parent's forward along dir, so local scale (1.1, 1.1, 0.6) flattens the ball
    /// along the hit axis over 0.1 s before it springs back over 0.2 s. The final cancel and reset
    /// leave both transforms at exactly unit scale.
    /// </summary>
    IEnumerator Squeeze(Vector3 dir)
    {
        LeanTween.cancel(_parentTransform.gameObject);
        beachBallGraphics.parent = null;
        _parentTransform.position = _transform.position;
        _parentTransform.forward = dir;
        beachBallGraphics.parent = _parentTransform;
        LeanTween.scale(_parentTransform.gameObject, new Vector3(1.1f, 1.1f,0.6f), 0.1f).setEase(LeanTweenType.linear);
        yield return new WaitForSeconds(0.1f);
        LeanTween.scale(_parentTransform.gameObject, Vector3.one, 0.2f).setEase(LeanTweenType.easeSpring);
        yield return new WaitForSeconds(0.2f);
        LeanTween.cancel(_parentTransform.gameObject);
        _parentTransform.localScale = Vector3.one;
        beachBallGraphics.localScale = Vector3.one;
    }
    Vector3 GetLocalSqueezeScale(Vector3 dir)
    {
        // Absolute values keep every component a positive scale factor after the vector is turned
        // into local space.
        var scale = transform.InverseTransformDirection(new Vector3(1.2f, 0.75f, 1.2f));
        scale = new Vector3(Mathf.Abs(scale.x), Mathf.Abs(scale.y), Mathf.Abs(scale.z));
        return scale;
    }

    void LateUpdate()
    {
        beachBallGraphics.rotation = _transform.rotation;
        beachBallGraphics.position = _transform.position;
    }

    void FixedUpdate()
    {
        if (ballDead == false)
        {
            velocity = _rigidbody.velocity;
            // Vertical speed is clamped to −50..20, and the copy's Y is then zeroed so the checks
            // below see only horizontal speed.
            velocity.y = Mathf.Clamp(_rigidbody.velocity.y, -50, 20);
            _rigidbody.velocity = velocity;
            velocity.y = 0;

            if (velocity.sqrMagnitude > maxSpeedSqrt)
            {
                // Caps horizontal speed at maxSpeed and keeps the clamped vertical part.
                _rigidbody.velocity = velocity.normalized * maxSpeed + new Vector3(0, _rigidbody.velocity.y, 0);
            }

            // Keeps the ball between a floor of 2.1 and a ceiling of 50; at the ceiling the
            // velocity is set to the horizontal part only, which drops any upward speed.
            if (transform.position.y < 2.1f)
            {
                transform.position = new Vector3(transform.position.x, 2.11f, transform.position.z);
            }
            else if (transform.position.y > 50)
            {
                transform.position = new Vector3(transform.position.x, 50, transform.position.z);
                _rigidbody.velocity = velocity;
            }
            velocity = transform.position;
            velocity.y = 0;
            //Prevent Balls from going outside the walls
            if (velocity.sqrMagnitude > 750)
            {
                velocity.Normalize();
                transform.position = velocity.normalized * 27.3f + new Vector3(0, transform.position.y, 0);
            }
        }
    }
}
