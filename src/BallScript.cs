/*
 * Drives one thrown dodgeball from launch until it is returned to the pool. InitializeBall resets
 * the reused object, records sender, speed and direction, and adds the ball to the static balls
 * list. Update caps speed, ends the super state after 1.5 s and makes the ball harmless once it
 * slows. FixedUpdate steers pass balls, keeps the ball inside the arena, and applies wind,
 * right-stick curve and fire launches. OnCollisionEnter dispatches on the tag of what was hit, and
 * most branches are gated by the shared hitFloor, superBall and stunBall flags. Awake relies on
 * _transform already being assigned.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class BallScript : MonoBehaviour
{
    /// <summary>
    /// After InitializeBall with a caster this list holds just the sender; ResetObjInternally
    /// replaces it with a fresh empty list on every reuse.
    /// </summary>
    public List<PlayerMove> hits = new List<PlayerMove>();

    /// <summary>
    /// Shared by every instance: InitializeBall adds the ball and OnPool removes it.
    /// </summary>
    public static List<BallScript> balls = new List<BallScript>();

    public Color dangerous;
    public Color dangerous2;
    public Color notDangerous;
    public float colorChangeTime = 0.5f;

    /// <summary>
    /// Upper bound for the curved counter; curve input stops being sampled once curved reaches it.
    /// </summary>
    private float maxCurved = 1.0f;
    /// <summary>
    /// After the first 0.1 s, a ball still in the air below this speed is made harmless by Update
    /// through HitFloor(true), unless it is a stun ball.
    /// </summary>
    private float minDangerousSpeed = 45.0f;

    public bool hitFloor;
    public bool ballOut;
    public bool superBall;
    private Transform ballShadow;

    /// <summary>
    /// Time.time at InitializeBall. It sets the 0.1 s grace for self-collision and the speed check,
    /// the 0.5 s curve window and the 1.5 s super ball lifetime.
    /// </summary>
    private float spawnTime;
    /// <summary>
    /// Grows by 0.05 per physics step while curve input is held, so about twenty steps reach
    /// maxCurved of 1.0.
    /// </summary>
    public float curved;
    public bool curveBall = true;
    public PlayerMove sender;

    public BallManager ballmanager;

    public SoundScript s_Hit;

    private Transform initialTarget;

    public Vector3 shootDirection;

    /// <summary>
    /// Signed factor for the sideways curve force, clamped to -1..1 before it is used.
    /// </summary>
    private float curveBallSpeed = 0;

    public bool pickedup;

    public Light ballLight;

    private float maxCritChance = 0.33f;

    public GameObject overlayGraphics;
    public string overlayGraphicsType = "";

    private BallInfo ballInfo;
    /// <summary>
    /// Starts at the critical value passed to InitializeBall and is raised by CheckCrit's bonuses
    /// before being capped at maxCritChance.
    /// </summary>
    private float criticalChance = 0;

    /// <summary>
    /// Thresholds read by CheckCrit: minimum ball speed, minimum sender-to-target distance for the
    /// distance bonus, and distance for the long-shot bonus.
    /// </summary>
    private float CH_MinSpeed = 34;
    private float DistBonusMinDist = 10;
    private float longShotBonusDist = 30;
    /// <summary>
    /// curved must exceed this, and the distance bonus must already apply, for the curve bonus to
    /// count.
    /// </summary>
    private float CurveBonusMinCurve = 0.4f;

    private float CurveBonus = 0.05f;
    private float DistanceBonus = 0.08f;
    private float longShotBonus = 0.05f;

    /// <summary>
    /// Set only when the distance bonus applies, and cleared only by ResetObjInternally; the curve
    /// bonus requires it.
    /// </summary>
    private bool critQualify;
    /// <summary>
    /// Remembers the last SetSuperBall state so ResetVelocity can restore it after a
    /// self-collision.
    /// </summary>
    private bool startPowerBall;

    ParticleSystem smokeParticles;
    ParticleSystem smokeParticles2;
    Color smokeColor;

    /// <summary>
    /// Launch speed. It is the Update speed cap, the speed restored by ResetVelocity and
    /// EndTweening, and a scale on the curve force.
    /// </summary>
    private float maxSpeed;

    public GameObject stunSphere;
    public bool stunBall;
    public bool beeHive;
    public bool pooled;
    public bool broadcastOnHit;
    /// <summary>
    /// Position at the end of the previous physics step, used as the start point of hit particles.
    /// </summary>
    private Vector3 lastBallPosition;
    /// <summary>
    /// Launch position; RandomJumpBack narrows its deflection angle as the ball gets farther from
    /// it.
    /// </summary>
    private Vector3 shotPosition;

    /// <summary>
    /// Accumulates while the velocity is exactly zero and is reset to zero as soon as the ball
    /// moves.
    /// </summary>
    private float lieStill;

    private bool inFire;
    /// <summary>
    /// Every "Push" trigger the ball is currently inside, so leaving one of two overlapping
    /// triggers does not clear inFire.
    /// </summary>
    private List<GameObject> inFireList = new List<GameObject>();
    public ParticleSystem ballFire;

    /// <summary>
    /// While true, FixedUpdate moves the ball straight to receiver instead of letting physics move
    /// it.
    /// </summary>
    public bool tweening;

    public PlayerMove receiver;

    public bool wasPassBall;

    void Awake()
    {
        // FindChild runs on _transform, so that field must already be set when Awake runs.
        ballShadow = _transform.FindChild("ballShadow");
        ballInfo = gameObject.GetComponent<BallInfo>();
    }

    /// <summary>
    /// Stays false for 0.25 s after each InitializeBall, set by the SetSenderCanPickup coroutine.
    /// </summary>
    public bool senderCanPickup;

    Vector3 outSideVector;

    [HideInInspector]
    public Transform _transform;
    [HideInInspector]
    public Rigidbody _rigidbody;

    /// <summary>
    /// Active only after HitFloor, when the ball has become harmless.
    /// </summary>
    public GameObject pickupTrigger;

    /// <summary>
    /// Puts a pooled ball back into its default dangerous state. InitializeBall calls it first, so
    /// no flag from the previous throw survives.
    /// </summary>
    public void ResetObjInternally()
    {
        hits = new List<PlayerMove>();
        if (overlayGraphics)
        {
            ObjectPool.instance.PoolObject(overlayGraphics);
            overlayGraphics = null;
        }
        _rigidbody.velocity = Vector3.zero;
        _rigidbody.angularVelocity = Vector3.zero;
        _rigidbody.useGravity = true;
        GetComponent<TrailRenderer>().enabled = true;
        // The trail time is given a positive value again only by FixedUpdate, while the ball is
        // airborne and curving.
        GetComponent<TrailRenderer>().time = -1;
        GetComponent<Renderer>().enabled = true;
        ballLight.enabled = false;
        ballLight.intensity = 2;
        // The string form matches SetSuperBall, which starts FadeOutLight by name, so a fade still
        // running from the last use is stopped.
        StopCoroutine("FadeOutLight");
        ChangeColor(dangerous);
        pickedup = false;
        pooled = false;
        curveBall = true;
        senderCanPickup = false;
        curveBallSpeed = 0;
        curved = 0;
        hitFloor = false;
        ballOut = false;
        superBall = false;
        GetComponent<Renderer>().material.SetFloat("_LocalEffectAmount", 0);
        pickupTrigger.SetActive(false);
        stunBall = false;
        beeHive = false;
        broadcastOnHit = false;
        startPowerBall = false;
        lieStill = 0;
        overlayGraphicsType = "";

        inFire = false;
        inFireList = new List<GameObject>();

        ballInfo = gameObject.GetComponent<BallInfo>();
        ballFire.enableEmission = false;
        ballFire.Clear();

        tweening = false;
        receiver = null;
        sender = null;
        criticalChance = 0;
        maxCritChance = 0.33f;
        CH_MinSpeed = 34;
        DistBonusMinDist = 10;
        longShotBonusDist = 30;
        CurveBonusMinCurve = 0.4f;
            CurveBonus = 0.05f;
        DistanceBonus = 0.08f;
        longShotBonus = 0.02f;
        critQualify = false;
    }

    /// <summary>
    /// Because the reset runs first, criticalChance ends up equal to critical. Passing a receiver
    /// turns the shot into a pass that homes in on that player.
    /// </summary>
    public void InitializeBall(float initialSpeed, Vector3 direction, Color? trailColor, PlayerMove c = null, float critical = 0, PlayerMove ballReceiver = null)
    {        
        ResetObjInternally();
        balls.Add(this);

        sender = null;

        criticalChance += critical;

        spawnTime = Time.time;

        shotPosition = _transform.position;

        // Without a caster the smoke is white and curveBall is off, which also disables the speed
        // cap in Update and the curve force in FixedUpdate.
        if (c)
        {            
            smokeColor = c.playerColor;
            GetComponent<BallInfo>().SetCaster(c);
            sender = c;
            hits = new List<PlayerMove>();
            hits.Add(sender);
        }
        else
        {
            smokeColor = Color.white;
            curveBall = false;
        }
        maxSpeed = initialSpeed;
        shootDirection = direction;
        if (trailColor.HasValue)
        {
            GetComponent<TrailRenderer>().material.SetColor("_Color", trailColor.Value);
        }
        if (ballReceiver != null)
        {
            wasPassBall = true;
            SetTweening(ballReceiver);
        }
        else
        {
            wasPassBall = false;
        }

        // Lets the sender catch its own throw only after a short delay.
        StartCoroutine(SetSenderCanPickup());
    }

    IEnumerator SetSenderCanPickup()
    {
        yield return new WaitForSeconds(0.25f);
        senderCanPickup = true;
    }

    public void SetTweening(PlayerMove ballReceiver)
    {
        receiver = ballReceiver;
        tweening = true;
    }

    /// <summary>
    /// Parents a pooled overlay object at the ball's centre and hides the ball's own renderer;
    /// ResetObjInternally pools the overlay and shows the renderer again.
    /// </summary>
    void ChangeGraphics(string newGraphics)
    {
        overlayGraphics = ObjectPool.instance.GetObjectForType(newGraphics, false);
        overlayGraphics.transform.parent = _transform;
        overlayGraphics.transform.localPosition = new Vector3(0, 0, 0);
        overlayGraphics.transform.localRotation = Quaternion.identity;
        GetComponent<Renderer>().enabled = false;
	}

    void Update()
    {        
        // The cap applies only while curveBall is true, and every collision clears it, so bounces
        // are never capped.
        if (curveBall && maxSpeed != 0)
        {
            if (_rigidbody.velocity.magnitude > maxSpeed)
            {
                _rigidbody.velocity = _rigidbody.velocity.normalized * maxSpeed;
            }
        }
        if (superBall && Time.time > spawnTime + 1.5f)
        {
            SetSuperBall(false);
        }
        
        // Keeps only yaw, so the ball never pitches or rolls visually.
        _transform.eulerAngles = new Vector3(0, _transform.eulerAngles.y, 0);

        UpdateBallShadow();

        // The 0.1 s grace gives the launch velocity time to take effect before the speed test.
        if (Time.time > spawnTime + 0.1f && !hitFloor)
        {
            if (_rigidbody.velocity.magnitude < minDangerousSpeed && !stunBall)
            {
                HitFloor(true);
            }
        }
    }

    /// <summary>
    /// Projects the shadow onto the ground and grows it with height; at y = 15 the scale is 1.6 ×
    /// 1.5 = 2.4.
    /// </summary>
    private void UpdateBallShadow()
    {
        ballShadow.position = new Vector3(_transform.position.x, 0.1f, _transform.position.z);
        ballShadow.eulerAngles = new Vector3(270, 180, 0);
        ballShadow.localScale = new Vector3(1.6f, 1.6f, 1.6f) * (1 + _transform.position.y / 30);
    }

    public void UpdateBallShadowColor()
    {
        Color c = ballShadow.GetComponent<Renderer>().material.GetColor("_Color");
        // Alpha falls from 0.7 at ground level by 0.1 every 3 units of height; below y = -1 the
        // shadow is hidden.
        c.a = 0.7f - _transform.position.y / 30f;
        if (_transform.position.y < -1)
        {
            c.a = 0;
        }
        ballShadow.GetComponent<Renderer>().material.SetColor("_Color", c);
    }

    void FixedUpdate()
    {
        if (tweening)
        {
            // Moves at most 1.25 units per physics step toward a point 2.5 above the receiver,
            // with velocity zeroed so gravity does not pull against it.
            Vector3 vec = new Vector3(receiver.transform.position.x, 2.5f, receiver.transform.position.z);
            _transform.position = Vector3.MoveTowards(_transform.position, vec, 1.25f);
            _rigidbody.velocity = Vector3.zero;
            // Forward points from the receiver toward the ball. EndTweening(-1) therefore launches
            // the ball at the receiver, and EndTweening(1) sends it away.
            _transform.forward = _transform.position - vec;
           
            if (receiver.ragdoll)
            {     
                EndTweening(-1);
            }
        }

        // Keeps the ball within a 29.1-unit radius of the vertical axis; see CheckBallOutside.
        CheckBallOutside();

        // Wind pushes an airborne ball ten times harder than a grounded one.
        if (GameManager.gameManager.windFactor != Vector3.zero)
        {
            if (hitFloor)
            {
                GetComponent<ConstantForce>().force = GameManager.gameManager.windFactor * 10;
            }
            else
            {
                GetComponent<ConstantForce>().force = GameManager.gameManager.windFactor * 100;
            }
        }
        else if (GetComponent<ConstantForce>().force != Vector3.zero)
        {
            GetComponent<ConstantForce>().force = Vector3.zero;
        }

        if (!hitFloor && curveBall)
        {                        
            // Trail length grows with speed: at 60 it is 0.03 + 0.11 = 0.14 s.
            GetComponent<TrailRenderer>().time = _rigidbody.velocity.magnitude / 2000f + 0.11f;
            // Curve input is read only during the first 0.5 s, and only until curved reaches
            // maxCurved.
            if (Time.time < spawnTime + 0.5f && curved < maxCurved)
            {
                if (sender && sender.GetComponent<PlayerMove>().curve_RS.magnitude > 0.8f)
                {
                    Vector2 curveVec = sender.GetComponent<PlayerMove>().curve_RS;
                    // The stick must point more than 45° away from the shot direction on the
                    // ground plane. The strength is angle / 90, so 90° gives 1, and 180° gives 2,
                    // which is later clamped to 1.
                    if (Vector2.Angle(curveVec, new Vector2(shootDirection.x, shootDirection.z)) > 45)
                    {
                        curveBallSpeed = Vector2.Angle(curveVec, new Vector2(shootDirection.x, shootDirection.z)) / 90;                       

                        curved += 0.05f;
                        if (curved > maxCurved * 0.4f) //percentage of time in the air the ball should be able to curve
                        {
                            ballInfo.CurveBall();
                        }
                        // The dot product with the stick vector's perpendicular (-y, x) decides
                        // which side the ball bends toward.
                        if (Vector2.Dot(new Vector2(shootDirection.x, shootDirection.z), new Vector2(-curveVec.y, curveVec.x)) < 0)
                        {
                            curveBallSpeed = curveBallSpeed * -1;
                        }
                    }
                    else
                    {
                        curveBallSpeed = 0;
                    }
                }
                else
                {
                    curveBallSpeed = 0;
                }
            }
            // Once sampling stops, the last curveBallSpeed keeps acting until 0.5 s. The ramp
            // factor (t / 0.5 + 0.1) runs from 0.1 to 1.1; for maxSpeed 50, full curve and t =
            // 0.25, the sideways force is 50 × 6 × 0.6 = 180.
            if (Time.time < spawnTime + 0.5f)
            {
                curveBallSpeed = Mathf.Clamp(curveBallSpeed, -1, 1);
                _rigidbody.AddForce(_transform.right * maxSpeed * 6.0f * ((Time.time - spawnTime) / 0.5f + 0.1f) * curveBallSpeed);
            }
        }

        if (_rigidbody.velocity != Vector3.zero)
        {
            _transform.forward = _rigidbody.velocity.normalized;
            lieStill = 0;
            // A grounded ball inside a fire area that has slowed below about 6.3 (sqrMagnitude 40)
            // and lies below y = 3 is thrown back up.
            if (inFire && hitFloor)
            {
                if (_rigidbody.velocity.sqrMagnitude < 40)
                {
                    if (_transform.position.y < 3)
                    {
                        StartCoroutine(OnFireEffects());
                        // On this level the kick points toward the world origin. Elsewhere it goes
                        // in a random horizontal direction; the integer Random.Range(6, 12) gives
                        // an upward speed of 6 to 11.
                        if (GameManager.gameManager.currentLevel is Level_Hell)
                        {
                            var direction = -_transform.position.normalized;
                            _rigidbody.velocity = new Vector3(direction.x * 10 * Random.Range(0.8f, 1.2f), Random.Range(6, 12), direction.z * 10 * Random.Range(0.8f, 1.2f));
                        }
                        else
                        {
                            _rigidbody.velocity = new Vector3(Random.Range(-8, 8f), Random.Range(6, 12), Random.Range(-8, 8f));
                        }
                    }
                }
            }
        }
        else
        {
            // A ball lying completely still inside fire is launched even if it has not touched the
            // floor.
            lieStill += Time.deltaTime;
            if (inFire)
            {
                StartCoroutine(OnFireEffects());
                if (GameManager.gameManager.currentLevel is Level_Hell)
                {
                    var direction = -transform.position.normalized;
                    _rigidbody.velocity = new Vector3(direction.x * 10 * Random.Range(0.8f, 1.2f), Random.Range(6, 12), direction.z * 10 * Random.Range(0.8f, 1.2f));
                }
                else
                {
                    _rigidbody.velocity = new Vector3(Random.Range(-8, 8f), Random.Range(6, 12), Random.Range(-8, 8f));
                }
            }
        }

        // A tweening ball is treated as moving at 60, so it is stretched to a z scale of 1.6; a
        // free ball at 80 gets 1.8.
        float _curr_vel = _rigidbody.velocity.magnitude;
        if (tweening)
        {
            _curr_vel = 60f;
        }
        if (_curr_vel > 50)
        {
            _transform.localScale = new Vector3(1, 1, 1 + _curr_vel / 100f);
        }
        else if (_transform.localScale.z != 1)
        {
            _transform.localScale = new Vector3(1, 1, 1);
        }

        UpdateBallShadowColor();

        // Acts as a ceiling at y = 20 by removing only upward vertical speed.
        if (_transform.position.y > 20)
        {
            if (_rigidbody.velocity.y > 0)
            {
                _rigidbody.velocity = new Vector3(_rigidbody.velocity.x, 0, _rigidbody.velocity.z);
            }
        }

        lastBallPosition = _transform.position;
	}

	/// <summary>
	/// A ball more than 29.1 units from the vertical axis is pulled back to 28 at the same height;
	/// (30, 5, 0) becomes (28, 5, 0).
	/// </summary>
	public void CheckBallOutside()
	{
		outSideVector = _transform.position;
		outSideVector.y = 0;
		if (outSideVector.magnitude > 29.1f)
		{          
			_transform.position = outSideVector.normalized * 28 + new Vector3(0, _transform.position.y, 0);
		}
	}

	/// <summary>
	/// Clearing inFire and the list right away means one entry into fire gives one launch. The fire
	/// particles show for one second.
	/// </summary>
	IEnumerator OnFireEffects()
	{
		inFire = false;
        inFireList = new List<GameObject>();
		ballFire.enableEmission = true;
		yield return new WaitForSeconds(1);
		ballFire.enableEmission = false;
	}

	/// <summary>
	/// Attaches two pooled smoke systems in the sender's colour with emission off; EnableSmoke
	/// turns them on, and OnPool returns them to the pool.
	/// </summary>
	void SpawnSmoke()
	{
        smokeParticles = ObjectPool.instance.GetObjectForType("BallSmoke", false).GetComponent<ParticleSystem>();
        smokeParticles.startColor = smokeColor;
        smokeParticles.enableEmission = false;
        smokeParticles.transform.parent = _transform;
        smokeParticles.transform.localPosition = Vector3.zero;
        smokeParticles.Clear();

        smokeParticles2 = ObjectPool.instance.GetObjectForType("BallSmoke2", false).GetComponent<ParticleSystem>();
        smokeParticles2.startColor = smokeColor;
        smokeParticles2.enableEmission = false;
        smokeParticles2.transform.parent = _transform;
        smokeParticles2.transform.localPosition = Vector3.zero;
        smokeParticles2.Clear();
    }

    /// <summary>
    /// A super ball has its light and smoke on and no gravity. Turning it off cancels a pending
    /// SetSuperBallFalse and fades the light out, but only if the ball is not picked up and is
    /// active.
    /// </summary>
    public void SetSuperBall(bool active)
    {
        startPowerBall = active;

        if (!active)
        {
            StopCoroutine("SetSuperBallFalse");
        }

        superBall = active;        

        if (ballLight.enabled && !active)
        {
            if (!pickedup && gameObject.activeInHierarchy)
            {
				StartCoroutine("FadeOutLight");
            }
        }
        else
        {
            ballLight.enabled = active;
        }

        if (!smokeParticles)
        {
            SpawnSmoke();
        }

        // Coroutines cannot start on an inactive object, so in that case the smoke emission is
        // left as it is.
        if (gameObject.activeInHierarchy)
        {
            StartCoroutine(EnableSmoke(active));
        }

        _rigidbody.useGravity = !active;
    }

    IEnumerator EnableSmoke(bool active)
    {
        yield return new WaitForEndOfFrame();
        smokeParticles.enableEmission = active;
        smokeParticles2.enableEmission = active;
    }

    /// <summary>
    /// Started by name so that SetSuperBall(false) can cancel it with StopCoroutine.
    /// </summary>
    IEnumerator SetSuperBallFalse()
    {
        yield return new WaitForSeconds(0.1f);
        SetSuperBall(false);
    }

    /// <summary>
    /// Any non-empty graphic name replaces the ball's look. Beehive and devil graphics also turn
    /// curving off.
    /// </summary>
    public void SetStunBall(string alternativeGraphics)
    {
        stunBall = true;
        ChangeColor(Color.yellow);
        overlayGraphicsType = alternativeGraphics;
        if (alternativeGraphics != "")
        {
            ChangeGraphics(alternativeGraphics);
            if (alternativeGraphics == "BeehiveGraphic")
            {
                beeHive = true;
                curveBall = false;
            }
            else if (alternativeGraphics == "DevilBallGraphic")
            {
                broadcastOnHit = true;
                curveBall = false;
            }
        }
    }

    /// <summary>
    /// The pooled flag stops a second call from pooling the ball twice. A beehive leaves a
    /// StunSphere whose hive moves at one tenth of the ball's velocity.
    /// </summary>
    public void DestroyStunBall()
    {
        if (pooled)
            return;
        _transform.localScale = new Vector3(1f, 1f, 1f);
        ballmanager.balls.Remove(gameObject);
        if (beeHive)
        {
            GameObject hive = ObjectPool.instance.GetObjectForType("StunSphere", false);
            hive.GetComponent<StunSphere>().hive.GetComponent<Rigidbody>().velocity = _rigidbody.velocity / 10;
            hive.transform.position = _transform.position;
        }
        if (broadcastOnHit && GameManager.gameManager.challengeManager.currentChallenge)
        {
            GameManager.gameManager.challengeManager.currentChallenge.B_DestroyStunBall(this);
        }
        if (overlayGraphics)
        {
            ObjectPool.instance.PoolObject(overlayGraphics);
            overlayGraphics = null;
        }
        pooled = true;
        ObjectPool.instance.PoolObject(gameObject);
    }

    /// <summary>
    /// Runs only once per throw; it makes the ball harmless, enables pickup and hides the trail. A
    /// non-instant call fades the colour over colorChangeTime.
    /// </summary>
    public void HitFloor(bool instantly)
    {
        if (hitFloor)
        {
            return;
        }
        hitFloor = true;
        _rigidbody.useGravity = true;

        pickupTrigger.SetActive(true);
        GetComponent<TrailRenderer>().enabled = false;

        GetComponent<Renderer>().material.SetFloat("_LocalEffectAmount", 1);

        if (instantly)
        {
            ChangeColor(notDangerous);
        }
        else if (gameObject.activeInHierarchy)
        {
            StartCoroutine(ChangeColorOverTime(GetComponent<Renderer>().material.color, notDangerous));
        }
    }

    void ChangeColor(Color color)
    {
        GetComponent<Renderer>().material.SetColor("_Color", color);
    }

    IEnumerator ChangeColorOverTime(Color fromColor, Color toColor)
    {
        Color newColor = Color.white;
        // The step divides deltaTime by timeScale, so the fade takes about the same real time
        // whatever the game speed.
        for (float f = 0; f < colorChangeTime; f += Time.deltaTime / Time.timeScale)
        {
            newColor = Color.Lerp(fromColor, toColor, f / colorChangeTime);
            ChangeColor(newColor);
            yield return null;
        }
        ChangeColor(toColor);
    }

    IEnumerator FadeOutLight()
    {
        for (float f = 0; f < 0.33f; f += Time.deltaTime)
        {
            // The clamped value stays at 1, giving intensity 2, until f = 0.165, then falls
            // linearly to 0 at 0.33 s.
            float intensity = Mathf.Clamp01(2 * (1 - f / 0.33f));
            ballLight.intensity = intensity * 2;
            yield return null;
        }
        ballLight.enabled = false;
    }

    /// <summary>
    /// Marks the ball pooled, removes it from the static list and returns both smoke systems to the
    /// pool with the extra argument 2, after unparenting them.
    /// </summary>
    void OnPool()
    {
        pooled = true;
        if (balls.Contains(this))
        {
            balls.Remove(this);
        }

        pickupTrigger.SetActive(false);

        iTween.Stop(gameObject);

        if (smokeParticles)
        {
            smokeParticles.enableEmission = false;
            smokeParticles.transform.parent = null;
            ObjectPool.instance.PoolObject(smokeParticles.gameObject, 2);
            smokeParticles = null;
        }

        if (smokeParticles2)
        {
            smokeParticles2.enableEmission = false;
            smokeParticles2.transform.parent = null;
            ObjectPool.instance.PoolObject(smokeParticles2.gameObject, 2);
            smokeParticles2 = null;
        }
    }

    /// <summary>
    /// Rolls for a critical hit. Stun balls, special or unable AI senders, balls that already hit
    /// or killed someone, and balls slower than 34 never qualify. Example with a reset ball:
    /// distance 35 and curved 0.6 give (0.08 + 0.02 + 0.05) × 3 = 0.45, capped at 0.33.
    /// </summary>
    public bool CheckCrit(PlayerMove target)
    {
        if (stunBall)
        {
            return false;
        }

        if (!GameManager.gameManager.inStoryMode && !Options.currentMatchOptions.nutshot)
        {
            return false;
        }

        //Allow at most 1 consecutive nut shot
        if (GameManager.gameManager.lastNutHit)
        {
            GameManager.gameManager.lastNutHit = false;
            return false;
        }        

        int bonusMultiplier = 1;
        float ballVelocity = _rigidbody.velocity.magnitude;

        if (!sender)
        {
            return false;
        }

        if (sender)
        {
            if (sender.specialPlayer)
            {
                return false;
            }
            else if (sender.IsAI && !sender.AIscript.difficulty.canNutShot)
            {
                return false;
            }

        }

        if (ballInfo.kills > 0)
        {
            return false;
        }
        if (ballInfo.hits > 0)
        {
            return false;
        }
        if (ballVelocity < CH_MinSpeed)
        {
            return false;
        }

        if (target != null && sender != null)
        {
            float distance = Vector3.Distance(sender.transform.position, target.transform.position);
            if (distance > DistBonusMinDist)
            {
                critQualify = true;
                criticalChance += DistanceBonus;
            }
            if (distance > longShotBonusDist)
            {
                criticalChance += longShotBonus;
                bonusMultiplier++;
            }
        }

        if (curved > CurveBonusMinCurve && critQualify)
        {
            criticalChance += CurveBonus;
            bonusMultiplier++;

        }

        // Each bonus beyond the distance bonus raises the multiplier by one, so the sum is
        // multiplied by 1, 2 or 3.
        criticalChance *= bonusMultiplier;

        if (criticalChance > maxCritChance)
        {
            criticalChance = maxCritChance;
        }
        //limit crits
        if (criticalChance != 0 && Random.Range(0f, 1f) < criticalChance)
        {
            GameManager.gameManager.lastNutHit = true;
            return true;
        }
        else
        {
            return false;
        }
    }

    /// <summary>
    /// Deflects the ball sideways, and less the farther it has travelled: at distance 10 the angle
    /// is 20–40°, at 40 it is 0–10°, and from 50 on there is no turn. The sign is a coin flip.
    /// </summary>
    public void RandomJumpBack()
    {
        float distance = Vector3.Distance(_transform.position, shotPosition);

        float minAngle = Mathf.Clamp(30 - distance, 0, 30);
        float maxAngle = Mathf.Clamp(50 - distance, 0, 50);

        float randomAngle = Random.Range(minAngle, maxAngle);
        if (Random.Range(0, 2) == 0)
        {
            randomAngle = -randomAngle;
        }

        _rigidbody.velocity = Quaternion.Euler(new Vector3(0, randomAngle, 0)) * _rigidbody.velocity;
    }

    /// <summary>
    /// Used when the ball touches its own sender right after launch: it nudges the ball one step
    /// along shootDirection and restores the launch velocity and super state.
    /// </summary>
    IEnumerator ResetVelocity()
    {
        yield return new WaitForEndOfFrame();
        _transform.position += shootDirection;
        _rigidbody.velocity = shootDirection * maxSpeed;
        SetSuperBall(startPowerBall);
    }

    private void HalfVelocity()
    {
        _rigidbody.velocity = _rigidbody.velocity / 2;
    }

    /// <summary>
    /// Scales the velocity by 3/4.
    /// </summary>
    private void TwoThirdsVelocity()
    {
        _rigidbody.velocity = _rigidbody.velocity * 3 / 4;
    }

    /// <summary>
    /// Gives the ball full launch speed along ±forward, restores gravity and ends pass mode.
    /// </summary>
    void EndTweening(int dir)
    {
        _rigidbody.velocity = dir * _transform.forward * maxSpeed;
        _rigidbody.useGravity = true;
        tweening = false;
        receiver = null;
        wasPassBall = false;
    }

    void OnCollisionEnter(Collision collision)
    {
        // Within 0.1 s of launch, touching the sender is ignored and the throw is re-issued.
        if (Time.time < spawnTime + 0.1f && sender && collision.gameObject == sender.gameObject && gameObject.activeInHierarchy)
        {
            StartCoroutine(ResetVelocity());
            return;
        }

        // An interrupted pass leaves away from the receiver at half the launch speed.
        if (tweening)
        {
            EndTweening(1);
            HalfVelocity();
        }
        // Any contact ends curving and the speed cap.
        curveBall = false;

        if (stunBall && GameManager.gameManager.challengeManager.currentChallenge && !collision.gameObject.CompareTag("Player"))
        {
            GameManager.gameManager.challengeManager.currentChallenge.B_MissHit(sender);
        }

        // A super ball loses its power on the first wall. A still-dangerous ball sends TakeDamage
        // with its velocity unless it carries the jellyfish overlay.
        if (collision.gameObject.CompareTag("Wall"))
        {
            _rigidbody.useGravity = true; //  wall friction makes ball stop
            if (superBall && !stunBall)
            {
                SetSuperBall(false);
                ballmanager.SpawnHitParticle(lastBallPosition, collision.contacts[0].point);
            }

            if (!hitFloor && overlayGraphicsType != "JellyFishGraphic")
            {
                collision.gameObject.BroadcastMessage("TakeDamage", _rigidbody.velocity, SendMessageOptions.DontRequireReceiver);
            }
        }
        else if (collision.gameObject.CompareTag("Player"))
        {
            if (!hitFloor && !stunBall)
            {
                ballmanager.SpawnHitParticle(lastBallPosition, collision.contacts[0].point);
                RandomJumpBack();
            }
        }
        else if (collision.gameObject.CompareTag("Floor"))
        {
            if (!hitFloor)
            {
                GameObject hit = ObjectPool.instance.GetObjectForType("BallHit", false);
                hit.transform.position = _transform.position;
                if (GameManager.gameManager.currentLevel.slowBallMaterial)
                {
                    _rigidbody.velocity = new Vector3(_rigidbody.velocity.x * 0.8f, _rigidbody.velocity.y * 0.2f, _rigidbody.velocity.z * 0.8f);
                }
            }
            else if (GameManager.gameManager.currentLevel.slowBallMaterial)
            {
                GameManager.gameManager.currentLevel.BallHitGround(transform.position);
                if (_rigidbody.velocity.sqrMagnitude > 100)
                {
                    _rigidbody.velocity = new Vector3(_rigidbody.velocity.x * 0.8f, _rigidbody.velocity.y * 0.2f, _rigidbody.velocity.z * 0.8f);
                }
            }
            HitFloor(false);
        }
        else if (collision.gameObject.CompareTag("Challenge"))
        {
            if (!hitFloor)
            {
                RandomJumpBack();
                if (collision.gameObject.GetComponent<PlayerEvent_Boner>())
                {
                    collision.gameObject.GetComponent<PlayerEvent_Boner>().EndChallenge(lastBallPosition);
                    ballmanager.SpawnHitParticle(lastBallPosition, collision.contacts[0].point);
                    ballmanager.PlayBallHit(overlayGraphicsType, false);
                }
                else if (collision.gameObject.transform.parent.GetComponent<PlayerEvent_Streaker>())
                {
                    collision.gameObject.transform.parent.GetComponent<PlayerEvent_Streaker>().EndChallenge(true);
                    ballmanager.SpawnHitParticle(lastBallPosition, collision.contacts[0].point);

                    HalfVelocity();

                    ballmanager.PlayBallHit(overlayGraphicsType, false);
                }
                else if (collision.gameObject.transform.parent.GetComponent<PlayerEvent_Swan>())
                {
                    collision.gameObject.transform.parent.GetComponent<PlayerEvent_Swan>().EndChallenge(lastBallPosition, null);
                    ballmanager.SpawnHitParticle(lastBallPosition, collision.contacts[0].point);

                    HalfVelocity();

                    ballmanager.PlayBallHit(overlayGraphicsType, false);
                }
                else if (collision.gameObject.transform.parent.GetComponent<PlayerEvent_Arm>())
                {
                    collision.gameObject.transform.parent.GetComponent<PlayerEvent_Arm>().EndChallenge(lastBallPosition);
                    ballmanager.SpawnHitParticle(lastBallPosition, collision.contacts[0].point);

                    ballmanager.PlayBallHit(overlayGraphicsType, false);
                } 
            }
        }
        else if (collision.gameObject.CompareTag("Target"))
        {
            if (!hitFloor && !stunBall)
            {
                ballmanager.SpawnHitParticle(lastBallPosition, collision.contacts[0].point);
                RandomJumpBack();
                StartCoroutine("SetSuperBallFalse");
            }
        }
        else if (collision.gameObject.CompareTag("BeachBall"))
        {
            if (!hitFloor && !stunBall)
            {
                collision.gameObject.BroadcastMessage("TakeDamage", SendMessageOptions.DontRequireReceiver);
                ballmanager.SpawnHitParticle(lastBallPosition, collision.contacts[0].point);
                TwoThirdsVelocity();
                RandomJumpBack();
                if (gameObject.activeInHierarchy)
                {
                    StartCoroutine("SetSuperBallFalse");
                }
            }
            else
            {
                // A harmless ball picks up half of the beach ball's velocity, with the vertical
                // part cut to a tenth; (4, 10, 0) adds (2, 1, 0).
                Vector3 bounceVelocity = collision.gameObject.GetComponent<Rigidbody>().velocity / 2f;
                bounceVelocity.y = bounceVelocity.y / 5;
                _rigidbody.velocity += bounceVelocity;
            }

        }
        else if (collision.gameObject.CompareTag("Goal"))
        {
            // Scores only for a dangerous, non-stun ball that has a sender.
            if (!hitFloor && sender && !stunBall)
            {
                ballmanager.SpawnHitParticle(lastBallPosition, collision.contacts[0].point);

                if (GameManager.gameManager.challengeManager.currentChallenge)
                {
                    GameManager.gameManager.challengeManager.currentChallenge.B_AddPoints(collision.gameObject);
                }
            }

        }
        else if (collision.gameObject.CompareTag("ChallengeHit"))
        {
            if (!hitFloor && !stunBall)
            {
                if (GameManager.gameManager.challengeManager.currentChallenge)
                {
                    GameManager.gameManager.challengeManager.currentChallenge.B_Hit(this, collision.gameObject);
                }
                ballmanager.SpawnHitParticle(lastBallPosition, collision.contacts[0].point);
                SetSuperBall(false);
            }
        }

        // A stun ball is destroyed on any contact. Only this block reports ChallengeHit for it,
        // because the branch above excludes stun balls.
        if (stunBall)
        {
            if (collision.gameObject.CompareTag("ChallengeHit"))
            {
                if (GameManager.gameManager.challengeManager.currentChallenge)
                {
                    GameManager.gameManager.challengeManager.currentChallenge.B_Hit(this, collision.gameObject);
                }
            }

            if (collision.gameObject.CompareTag("Floor"))
            {
                GameObject hit = ObjectPool.instance.GetObjectForType("BallHit", false);
                hit.transform.position = _transform.position;
            }
            else
            {
                ballmanager.SpawnHitParticle(lastBallPosition, collision.contacts[0].point);
            }
            DestroyStunBall();
        }


        // The integer range excludes its upper end, so with 4 balls the sound plays half the time
        // and with 6 a third. With fewer than 4, the range is empty and Unity returns 0, so the
        // sound always plays.
        if (Random.Range(0, ballmanager.balls.Count / 2) == 0)
        {
            s_Hit.PlaySound(0, false);
        }
        // Bounces off anything but players are recorded in BallInfo.
        if (collision.gameObject.tag != "Player")
        {
            GetComponent<BallInfo>().AddBounce(_transform.position);
        }
    }

    void OnTriggerEnter(Collider other)
    {
        if (other.gameObject.tag == "Push")
        {
            // Entering a "Push" trigger marks the ball as in fire; FixedUpdate then launches it
            // once it lies low, slow or still.
            inFireList.Add(other.gameObject);
            inFire = true;
        }
    }

    void OnTriggerExit(Collider other)
    {
        if (other.gameObject.tag == "Push")
        {
            if (inFireList.Contains(other.gameObject))
            {
                inFireList.Remove(other.gameObject);
            }
            // inFire clears only when the last overlapping "Push" trigger has been left.
            if (inFireList.Count == 0)
            {
                inFire = false;
            }
        }
    }
}
