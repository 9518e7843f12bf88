/*
 * Runs one player's ball handling: holding a ball, charging and releasing shots or passes, and
 * reacting when a ball or hazard hits them. FixedUpdate reads trigger and bumper input each
 * physics step and feeds CheckShoot, which moves through charge states until ShootBall spawns a
 * pooled ball aimed by AutoAim. GetBall sets the held-ball state and ShootBall, RemoveBall or Die
 * clear it. Collisions go from OnCollisionEnter to PlayerHitByBall, which catches the ball,
 * bounces the player, stuns them, or kills them through CheckKill and Die. Most methods share
 * hasBall, shooting, passing, shootPower, stunBall and superCharged, so changing one path usually
 * affects the others.
 */
using UnityEngine;
using System.Collections;

public class PlayerShoot : MonoBehaviour {
    public GameObject ballPrefab;
    public GameObject trompetPrefab;
    public AudioSource trompetKill;

    /// <summary>
    /// Stays -1 unless set elsewhere. Die and GetBall(GameObject) compare it with 1 or 2 to decide
    /// the single-player hand-off, and Die treats values above 2 as story-mode bots.
    /// </summary>
    public int playerIndex = -1;

    public GameObject graphics;
    /// <summary>
    /// GetBall picks one of these as the held graphic from a type string. Any non-empty type that
    /// matches none of the known names falls back to stunballGraphics.
    /// </summary>
    public GameObject ballGraphics, stunballGraphics, beehiveGraphics, rockGraphics, stalagRockGraphics, sausageGraphic, jellyfishGraphics,
        devilBallGraphics, mushroomGraphics;
    public GameObject trompetGraphics;
    /// <summary>
    /// Type string from the last GetBall call. ShootBall passes it to SetStunBall when a stun ball
    /// is thrown and then clears it.
    /// </summary>
    string graphicsName = string.Empty;
    public bool hasTrompet;

    public ParticleSystem startBurst;

    public StatisticsManager sm;

    public float catchTime = 0.5f;
    public float reloadCatch = 5f;
    /// <summary>
    /// For this many seconds after shootTime, a ball that touches the player is pushed away in
    /// OnCollisionEnter instead of counting as a hit.
    /// </summary>
    float reloadTime = 0.05f;

    /// <summary>
    /// Zero means no charge. UpdateAimArrow hides every arrow only when the value is exactly 0, and
    /// FixedUpdate forces it back to 0 whenever the player holds no ball.
    /// </summary>
    public float shootPower = 0f;
    /// <summary>
    /// ShootBall turns the thrown ball into a super ball when shootPower is strictly above this and
    /// the player is not being pushed.
    /// </summary>
    public float powerShotThreshold = 0.9f;
    /// <summary>
    /// Throw speed is direction * shootSpeed * shootPower / 50. For example, 10000 * 0.8 / 50 gives
    /// 160.
    /// </summary>
    public int shootSpeed = 10000;
    public float startShootTime;

    public bool shooting;
    public bool passing;
    public float startPassTime;
    public bool catching;
    /// <summary>
    /// ShootBall does nothing and returns false unless this is true or forceDropball is passed.
    /// </summary>
    bool canShoot = true;
    public float timer = 0f;
    public bool hasBall = false;

    /// <summary>
    /// Damage from a ball is ignored until this many seconds have passed since lastBallHit.
    /// </summary>
    public float spawnInvulnerability = 0.1f;

    public bool catchBall = true;
    /// <summary>
    /// When true, a charge that overshoots is released automatically at 0.8 power. When false, the
    /// release threshold is randomised each step.
    /// </summary>
    public bool autoShoot = true;

    float shootTime;
    /// <summary>
    /// Set once the sine-driven power passes 0.95. From then on the oscillation speed creeps up by
    /// 0.01 every physics step until a forced release.
    /// </summary>
    bool shotAimSpeedUp;
    public float shotAimSpeed = 2f;

    public PlayerMove playerMove;
    public Transform aim;
    public GameObject aimArrow1, aimArrow2, aimArrow3, aimArrow4;
    /// <summary>
    /// Toggled every 0.132 s during a full charge, so the arrows alternate between white and the
    /// player colour.
    /// </summary>
    bool aimFlash;
    float aimFlashLast;

    /// <summary>
    /// Set by ShootBall. FixedUpdate stops the throw animation 0.3 s after shootTime and then
    /// clears it.
    /// </summary>
    public bool stopAnimation;

    public float lastBallHit = 0f;

    public bool friendlyAutoAim;
    /// <summary>
    /// Set by AutoAim only when the chosen target is AI. ShootBall warns that target of the
    /// incoming ball and then clears it.
    /// </summary>
    PlayerMove autoAimedPlayer;

    public Transform target;

    public AnnouncerScript announcer;

    /// <summary>
    /// True for a short window after a catch, set by SuperCharge. While true, charging shows full
    /// power and can release at once. ShootBall clears it.
    /// </summary>
    bool superCharged;

    /// <summary>
    /// Marks the held ball as a special pickup. It blocks passing and is used up by the next
    /// ShootBall.
    /// </summary>
    public bool stunBall;
    Vector3 passDirection;

    public bool wasPassBall = false;

    /// <summary>
    /// While true, holding the trigger above 0.5 fires a full-power stun ball every 0.2 s, without
    /// any ball having to be held.
    /// </summary>
    public bool ballCannon;
    float lastBallCannon;

    /// <summary>
    /// Caches the announcer and statistics manager from the global GameManager and the child
    /// transform named "crosshair" used as the aim marker. It starts with the plain ball graphic.
    /// </summary>
    void Start() {
        announcer = GameManager.gameManager.announcer;
        sm = GameManager.gameManager.statisticsManager;
        aim = transform.Find("crosshair");
        graphics = ballGraphics;

        if (playerMove == null)
            playerMove = GetComponent<PlayerMove>();
    }

    /// <summary>
    /// Order per physics step: finish the throw animation, process input, drop the ball if pushed,
    /// refresh the aim arrows, then clear power when empty-handed.
    /// </summary>
    void FixedUpdate() {
        if (stopAnimation && Time.time > shootTime + 0.3f) {
            playerMove.playerAnimator.StopThrow();
            stopAnimation = false;
        }


        // AI players read the trigger from their AI script but the bumper from PlayerMove. Human
        // players only get the bumper in team mode, so passing is off otherwise.
        if (playerMove.IsAI) {
            CheckShoot(playerMove.AIscript.rightTrigger, playerMove.RB);
        } else {
            CheckShoot(playerMove.RT, (GameManager.gameManager.teamMode ? playerMove.RB : false));
        }


        // Being pushed while holding a ball makes the player drop it at once.
        if (playerMove.pushed && hasBall) {
            ShootBallOnPush();
        }

        UpdateAimArrow();

        if (!hasBall)
            shootPower = 0f;
    }

    /// <summary>
    /// Drops the held ball through ShootBall's pushed branch, which picks a random direction from
    /// the push vector. The 0.1 power stays under powerShotThreshold, so the drop is never a super
    /// ball. Afterwards every charge flag is cleared.
    /// </summary>
    public void ShootBallOnPush() {
        if (hasBall) {
            shootPower = 0.1f;
            ShootBall(false);
            shootPower = 0f;
            shooting = false;
            passing = false;
        }
    }

    public float GetShotPower() {
        return shootPower;
    }

    /// <summary>
    /// Runs once per physics step as a small state machine. A bumper press starts a pass that fires
    /// on bumper release. A trigger press starts a charge that fires on trigger release after 0.35
    /// s, or on an automatic release when the charge overshoots. When ShootBall returns false the
    /// flags stay set, so the release is tried again next step.
    /// </summary>
    void CheckShoot(float trigger, bool rb) {
        // The cannon sets stunBall before ShootBall, so each cannon shot is thrown as a stun ball.
        if (ballCannon && trigger > 0.5f && Time.time > lastBallCannon + 0.2f) {
            shootPower = 1f;
            stunBall = true;
            ShootBall(false);
            lastBallCannon = Time.time;
        }

        // Cleared every step and set again only during the early window of a tapped shot, which
        // keeps the facing fixed for that short time.
        playerMove.lockLookDir = false;
        //passing
        if (rb && hasBall && !passing && !shooting && !stunBall && playerMove.storyCanPass) {
            playerMove.playerAnimator.StartThrowing();
            passing = true;
            startPassTime = Time.time;
        } else if (!rb && hasBall && passing && !stunBall && Time.time > startPassTime + 0.1f) {
            if (ShootBall(true)) {
                passing = false;
            }
        }

        // A new charge needs the trigger above 0.5, a held ball, no charge or pass already
        // running, and no punch in progress.
        if (trigger > 0.5f && hasBall && !shooting && !playerMove.playerPush.publicPuching && !passing) {
            playerMove.playerAnimator.StartThrowing();
            shooting = true;
            startShootTime = Time.time;
            shootPower = 0f;
            shotAimSpeed = 2f;
            shotAimSpeedUp = false;
            StartCoroutine(ColorRingHasBallThrow());
        } else if ((Time.time < startShootTime + 0.35f || trigger > 0.5f) && hasBall && shooting) {
            if (Time.time < startShootTime + 0.35f) {
                if (trigger < 0.5f) {
                    playerMove.lockLookDir = true;
                }
            }
            if (shotAimSpeedUp) {
                shotAimSpeed += 0.01f;
            }
            // Power swings between 0.4 and 1.1. For example, 0.5 s into the charge at speed 2
            // gives sin(1) = 0.84, so 0.4 + 0.84 * 0.7 = 0.99. The first peak of 1.1 comes near
            // 0.79 s.
            shootPower = 0.4f + Mathf.Abs(Mathf.Sin((Time.time - startShootTime) * shotAimSpeed)) * 0.7f;
            if (shootPower > 0.95) {
                shotAimSpeedUp = true;
            }
            // Starting from speed 2, 26 increments of 0.01 take it past 2.25. The ball is then
            // thrown at a fixed 0.8 power and the charge state resets.
            if (autoShoot) {
                if (shotAimSpeed > 2.25f) {
                    shotAimSpeed = 2.25f;
                    shootPower = 0.8f;
                    if (ShootBall(false)) {
                        shootPower = 0f;
                        shooting = false;
                        shotAimSpeed = 2f;
                        shotAimSpeedUp = false;
                    }
                }
            } else {
                // Without autoShoot, the overshoot limit is drawn anew each step between 3.2 and
                // 3.4, and the ball is released at whatever power the sine gives at that moment.
                if (shotAimSpeed > (3.1f + Random.Range(0.1f, 0.3f))) {
                    shotAimSpeed = 3.1f;
                    if (ShootBall(false)) {
                        shootPower = 0f;
                        shooting = false;
                        shotAimSpeed = 2f;
                        shotAimSpeedUp = false;
                    }
                }
            }
            // A catch-charged player always shows and throws full power, whatever the sine gives.
            if (superCharged) {
                shootPower = 1f;
            }
        } else if ((Time.time > startShootTime + 0.35f || superCharged) && trigger < 0.5f && hasBall && shooting) {
            if (ShootBall(false)) {
                shootPower = 0f;
                shooting = false;
                shotAimSpeed = 2f;
                shotAimSpeedUp = false;
            }
        }
    }

    /// <summary>
    /// Raises blend shape 1 of the has-ball ring at 500 per second for 0.2 s, ending near a weight
    /// of 100. The local timer hides the field of the same name.
    /// </summary>
    IEnumerator ColorRingHasBallThrow() {
        float timer = 0f;
        while (timer < 0.2f) {
            playerMove.colorRingHasBall.SetBlendShapeWeight(1, timer * 500f);
            yield return 0;
            timer += Time.deltaTime;
        }
    }

    /// <summary>
    /// Maps shootPower to arrow bands: below 0.6 shows arrow 1, below 0.8 adds arrow 2, below 0.95
    /// adds arrow 3, and anything higher flashes all four. Arrows are switched off only when power
    /// is exactly 0, so arrows lit in a lower band stay lit as the power rises.
    /// </summary>
    void UpdateAimArrow() {
        if (shootPower == 0) {
            aim.GetComponent<Renderer>().enabled = false;
            aimArrow1.transform.parent.gameObject.SetActive(false);
            aimArrow1.SetActive(false);
            aimArrow2.SetActive(false);
            aimArrow3.SetActive(false);
            aimArrow4.SetActive(false);
        } else {
            aim.GetComponent<Renderer>().enabled = true;
            aimArrow1.transform.parent.gameObject.SetActive(true);
            // Controller rumble grows with the charge, at half the current power.
            playerMove.StartRumble(0, shootPower / 2);
            if (shootPower < .6f) {
                aim.GetComponent<Renderer>().material.SetTextureOffset("_MainTex", new Vector2(0f, 0f));
                aimArrow1.SetActive(true);
                aimArrow1.GetComponent<Renderer>().material.SetColor("_Color", playerMove.playerColor);
            } else if (shootPower < .8f) {
                aim.GetComponent<Renderer>().material.SetTextureOffset("_MainTex", new Vector2(0.2f, 0f));
                aimArrow2.SetActive(true);
                aimArrow2.GetComponent<Renderer>().material.SetColor("_Color", playerMove.playerColor);
            } else if (shootPower < .95) {
                aim.GetComponent<Renderer>().material.SetTextureOffset("_MainTex", new Vector2(0.4f, 0f));
                aimArrow3.SetActive(true);
                aimArrow3.GetComponent<Renderer>().material.SetColor("_Color", playerMove.playerColor);
            }
            //super shot
            else {
                playerMove.StartRumble(0, .5f);
                // Each 0.132 s all four arrows swap between white and the player colour to signal
                // a super shot.
                if (Time.time > aimFlashLast + .132f) {
                    if (aimFlash) {
                        aimArrow1.SetActive(true);
                        aimArrow2.SetActive(true);
                        aimArrow3.SetActive(true);
                        aimArrow4.SetActive(true);
                        aimArrow1.GetComponent<Renderer>().material.SetColor("_Color", new Color(1, 1, 1));
                        aimArrow2.GetComponent<Renderer>().material.SetColor("_Color", new Color(1, 1, 1));
                        aimArrow3.GetComponent<Renderer>().material.SetColor("_Color", new Color(1, 1, 1));
                        aimArrow4.GetComponent<Renderer>().material.SetColor("_Color", new Color(1, 1, 1));
                    } else {
                        aimArrow1.SetActive(true);
                        aimArrow2.SetActive(true);
                        aimArrow3.SetActive(true);
                        aimArrow4.SetActive(true);
                        aimArrow1.GetComponent<Renderer>().material.SetColor("_Color", playerMove.playerColor);
                        aimArrow2.GetComponent<Renderer>().material.SetColor("_Color", playerMove.playerColor);
                        aimArrow3.GetComponent<Renderer>().material.SetColor("_Color", playerMove.playerColor);
                        aimArrow4.GetComponent<Renderer>().material.SetColor("_Color", playerMove.playerColor);
                    }

                    aimFlash = !aimFlash;
                    aimFlashLast = Time.time;
                }
            }
        }
    }

    /// <summary>
    /// Cancels any running tween and ScaleCircle first so repeated calls do not stack scale
    /// animations. It then swaps between the full and empty ring textures. ScaleCircle is started
    /// by name so StopCoroutine("ScaleCircle") can stop it, and only when the object is active,
    /// because Unity cannot start coroutines on inactive objects.
    /// </summary>
    public void SetColorCircle(bool active) {
        LeanTween.cancel(playerMove.colorRing);
        StopCoroutine("ScaleCircle");

        if (active) {
            playerMove.colorRing.GetComponent<Renderer>().material.mainTexture = GameManager.gameManager.playerCircleFull;
            playerMove.colorRingHasBall.enabled = true;
            playerMove.colorRingHasBall.SetBlendShapeWeight(1, 0f);
            // Records when the ring was filled, which PlayerMove can use for timing.
            playerMove.colorRingStart = Time.time;

            playerMove.colorRingStar.SetBlendShapeWeight(1, 50f);
        } else {
            playerMove.colorRing.GetComponent<Renderer>().material.mainTexture = GameManager.gameManager.playerCircle;
            playerMove.colorRingHasBall.enabled = false;
        }

        if (gameObject.activeInHierarchy)
            StartCoroutine("ScaleCircle");
    }

    /// <summary>
    /// Pops the colour ring up to scale 3.5 over 0.15 s, then settles it at 2.85 over 0.1 s.
    /// </summary>
    IEnumerator ScaleCircle() {
        LeanTween.scale(playerMove.colorRing, new Vector3(3.5f, 3.5f, 3.5f), 0.15f).setEase(LeanTweenType.easeInOutBounce);
        yield return new WaitForSeconds(0.15f);
        LeanTween.scale(playerMove.colorRing, new Vector3(2.85f, 2.85f, 2.85f), 0.1f).setEase(LeanTweenType.easeInOutBounce);
    }

    /// <summary>
    /// Darkens each channel on its own: values above 0.6 are divided by 3, others by 5, and alpha
    /// is kept. For example, (0.9, 0.3, 0.6) becomes (0.3, 0.06, 0.12), since 0.6 is not above the
    /// limit.
    /// </summary>
    Color DarkColor(Color orgColor) {
        Color newColor = orgColor;
        if (newColor.r > 0.6f) {
            newColor.r = newColor.r / 3;
        } else {
            newColor.r = newColor.r / 5;
        }
        if (newColor.g > 0.6f) {
            newColor.g = newColor.g / 3;
        } else {
            newColor.g = newColor.g / 5;
        }
        if (newColor.b > 0.6f) {
            newColor.b = newColor.b / 3;
        } else {
            newColor.b = newColor.b / 5;
        }
        return newColor;
    }

    /// <summary>
    /// Spawns a pooled ball, sets its colour, speed and direction, and clears the held-ball state.
    /// It returns false without side effects when canShoot is false and no drop is forced, so
    /// callers keep their charge flags and retry.
    /// </summary>
    public bool ShootBall(bool pass, bool forceDropball = false) {
        if (canShoot || forceDropball) {
            if (superCharged) {
                superCharged = false;
            }

            bool shotFromCloseBy = false;

            Vector3 direction;
            // AI players without auto-aim throw straight ahead. Other AI players use auto-aim,
            // with their difficulty deciding whether special objects count. Human players always
            // include special objects.
            if (playerMove.IsAI && !playerMove.AIscript.difficulty.useAutoAim) {
                direction = transform.forward;
            } else if (playerMove.IsAI) {
                direction = AutoAim(playerMove.AIscript.difficulty.useAutoAimSpecial);
            } else {
                direction = AutoAim(true);
            }

            // The ball normally appears 2 units ahead and 2.5 up. If that point is more than 28.5
            // from the world origin, the shot counts as made from close by.
            Vector3 hitPosition = transform.position + direction * 2.0f + new Vector3(0f, 2.5f, 0f);

            //shot out of field
            if (hitPosition.magnitude > 28.5f) {
                shotFromCloseBy = true;
            }

            // Casts 1.45 units forward against layers 9 and 17. Hitting a collider tagged Wall
            // also counts as a close shot and sets the AI flag cannotShootMoveForward.
            int layerMask = (1 << 9) | (1 << 17);
            //shot near the wall
            RaycastHit hit;
            if (Physics.Raycast(transform.position, direction, out hit, 1.45f, layerMask) && hit.collider.gameObject.CompareTag("Wall")) {
                playerMove.AIscript.cannotShootMoveForward = true;
                shotFromCloseBy = true;
            }

            // Close shots spawn at the player's own position plus 2.5 up, so the ball does not
            // start past a wall or the field edge.
            hitPosition = transform.position + direction * (shotFromCloseBy ? 0.0f : 2.0f) + new Vector3(0f, 2.5f, 0f);

            PlayerMove targetPlayer = null;

            // The holding state is cleared before the ball exists, so nothing reading hasBall
            // during the spawn still sees a held ball.
            SetColorCircle(false);
            playerMove.playerAnimator.StopThrowing();
            playerMove.playerAnimator.StartThrow();
            hasBall = false;
            GameObject objBall = ObjectPool.instance.GetObjectForType("Ball", false);
            BallScript script = objBall.GetComponent<BallScript>();
            objBall.transform.position = hitPosition;
            Color color;
            if (GameManager.gameManager.teamMode) {
                color = PlayerPublic.playerPublic.teamFakeBallColors[playerMove.playerTeam];
            } else {
                color = playerMove.playerColor;
            }

            // The drop direction is the push vector turned by a random whole-degree yaw from -100
            // to 99. If the drop point lands more than 28 from the origin, the direction is
            // reversed. The ball leaves at 5 to 10 units per second, and non-stun drops are marked
            // as already on the floor.
            if (playerMove.pushed || forceDropball) {
                direction = Quaternion.Euler(new Vector3(0, Random.Range(-100, 100), 0)) * new Vector3(playerMove.pushX, 0f, playerMove.pushZ);
                objBall.transform.position = transform.position + direction * (shotFromCloseBy ? 0.0f : 2.0f) + new Vector3(0f, 2.5f, 0f);

                if(objBall.transform.position.magnitude > 28f) {
                    direction = -direction;
                    objBall.transform.position = transform.position + direction * (shotFromCloseBy ? 0.0f : 2.0f) + new Vector3(0f, 2.5f, 0f);
                }

                script.InitializeBall(10f, direction, color, playerMove);
                objBall.transform.forward = direction;
                objBall.GetComponent<Rigidbody>().velocity = direction * Random.Range(5f, 10f);
                if (!stunBall)
                    script.HitFloor(true);
            } else {
                if (!playerMove.IsAI)
                    AchievementManager.achievementManager.AddBallsThrown();
                // Aimed throws never go below 0.64 power, so a tap still travels: 10000 * 0.64 /
                // 50 = 128.
                if (shootPower < 0.64f)
                    shootPower = 0.64f;
                // A team-mode pass targets the teammate FindTeamPlayer picks, uses a fixed 0.75
                // power (speed 150), and aims with the friendly lead calculation.
                if (GameManager.gameManager.teamMode && pass && !stunBall) {
                    targetPlayer = FindTeamPlayer();
                    shootPower = 0.75f;
                    direction = AutoAim(false, true);
                }

                float wallTime = 0f;

                // With a target teammate, the ball gets its speed and the target through
                // InitializeBall and no velocity is set here. Without one, the velocity is set
                // directly. Pass balls are always marked as on the floor and have gravity off, so
                // they never damage anyone.
                if (pass) {
                    if (targetPlayer) {
                        script.InitializeBall((direction * (float)shootSpeed * shootPower / 50f).magnitude, direction, color, playerMove, wallTime, targetPlayer);
                    } else {
                        script.InitializeBall((direction * (float)shootSpeed * shootPower / 50f).magnitude, direction, color, playerMove, wallTime);
                        objBall.GetComponent<Rigidbody>().velocity = direction * (float)shootSpeed * shootPower / 50f;
                        objBall.transform.forward = direction;
                    }
                    script.HitFloor(true);
                    objBall.GetComponent<Rigidbody>().useGravity = false;
                    if (GameManager.gameManager.challengeManager.currentChallenge) {
                        GameManager.gameManager.challengeManager.currentChallenge.B_Pass(playerMove, objBall.GetComponent<BallScript>());
                    }
                } else {
                    // Close shots travel at half speed. For example, 0.8 power gives 160 normally
                    // and 80 up against a wall.
                    script.InitializeBall((direction * (float)shootSpeed * shootPower / 50f * (shotFromCloseBy ? 0.5f : 1f)).magnitude, direction, color, playerMove, wallTime);
                    objBall.GetComponent<Rigidbody>().velocity = direction * (float)shootSpeed * shootPower / 50f * (shotFromCloseBy ? 0.5f : 1f);
                    objBall.transform.forward = direction;

                    // Only throws in the 0.64 to 0.65 band are marked as on the floor and
                    // therefore harmless.
                    if (shootPower < .65f) {
                        script.HitFloor(true);
                    }
                }

                if (playerMove.IsAI) {
                    playerMove.AIscript.ShotBall(objBall);
                }
            }

            // The smoke burst uses the player's facing, not the auto-aimed direction.
            if (shootPower > powerShotThreshold && !playerMove.pushed) {
                script.SetSuperBall(true);
                EmitSmokeCloud(transform.forward);
                playerMove.s_PowerShot.PlaySound();
            }

            GameManager.gameManager.ballmanager.AddBall(objBall);

            shootTime = Time.time;

            graphics.SetActive(false);

            // Stops the repeating reminder arrow started by GetBall, since the player no longer
            // holds the ball.
            StopCoroutine("SpawnHasBallArrow");

            // Only real throws warn the auto-aimed AI target. Passes and push drops do not.
            if (autoAimedPlayer != null && !playerMove.pushed && !pass) {
                autoAimedPlayer.AIscript.GetShootAt(objBall);
                if (autoAimedPlayer.AIscript.broadCastWhenShotAt && GameManager.gameManager.challengeManager.currentChallenge) {
                    GameManager.gameManager.challengeManager.currentChallenge.B_AutoAimed(autoAimedPlayer, script);
                }
            }

            // Stun status moves from the player to the ball along with its graphic type, and both
            // are then reset here.
            if (stunBall) {
                stunBall = false;
                script.SetStunBall(graphicsName);
                graphicsName = string.Empty;
            }

            autoAimedPlayer = null;
            // FixedUpdate ends the throw animation 0.3 s after this shot.
            stopAnimation = true;
            playerMove.lastShoot = Time.time;

            return true;
        } else {
            return false;
        }
    }

    /// <summary>
    /// Turns the horizontal facing into a signed angle from (0, -1) in the range 0 to 360.
    /// Vector3.Cross on the two 2D vectors gives z = -x, so a negative x flips the angle. The
    /// particle's start rotation is then set in radians: facing +x gives an angle of 90 and a
    /// rotation of 1.5 pi, while facing -x gives 270 and 0.5 pi.
    /// </summary>
    public void EmitSmokeCloud(Vector3 direction) {
        Vector2 playerDirection = new Vector2(direction.x, direction.z);
        Vector2 up = new Vector2(0f, -1f);

        float angle = Vector2.Angle(playerDirection, up);

        Vector3 cross = Vector3.Cross(playerDirection, up);

        if (cross.z > 0) {
            angle = 360 - angle;
        }

        startBurst.startRotation = ((360 - angle) / 180f) * Mathf.PI;

        startBurst.Emit(1);
    }

    /// <summary>
    /// Clears every held-ball and charge flag and hides the held graphic without spawning a ball.
    /// The throw animations are stopped only if a ball was actually held.
    /// </summary>
    public void RemoveBall() {
        if (hasBall) {
            playerMove.playerAnimator.StopThrowing(true);
            playerMove.playerAnimator.StopThrow(true);
        }


        hasBall = false;
        shootPower = 0f;
        shooting = false;
        passing = false;
        SetColorCircle(false);
        stopAnimation = false;
        shootTime = Time.time;
        graphics.SetActive(false);
    }

    /// <summary>
    /// Candidates are living teammates other than this player within 35 degrees of the horizontal
    /// facing. Among them it keeps the one with the smallest sqrMagnitude computed below, which
    /// must be under the starting 1000. The chosen teammate is told to look at the passer. A team
    /// pass calls this twice, once in ShootBall and once in AutoAim.
    /// </summary>
    PlayerMove FindTeamPlayer() {
        float closestDistance = 1000f;
        PlayerMove closestPlayer = null;
        for (int i = 0; i < GameManager.gameManager.Characters.Count; i++) {
            if (GameManager.gameManager.Characters[i] != null && GameManager.gameManager.Characters[i] != playerMove && !GameManager.gameManager.Characters[i].ragdoll && GameManager.gameManager.Characters[i].playerTeam == playerMove.playerTeam) {
                Vector3 direction = GameManager.gameManager.Characters[i].animatorObj.transform.position - playerMove.animatorObj.transform.position;
                direction.y = 0f;
                Vector3 lookingForward = transform.forward;
                float angle = Vector2.Angle(new Vector2(lookingForward.x, lookingForward.z), new Vector2(direction.x, direction.z));
                if (angle <= 35) {
                    float distance = (GameManager.gameManager.Characters[i].animatorObj.transform.position - GameManager.gameManager.Characters[i].transform.position).sqrMagnitude;
                    if (distance < closestDistance) {
                        closestDistance = distance;
                        closestPlayer = GameManager.gameManager.Characters[i];
                    }
                }
            }
        }
        if (closestPlayer) {
            closestPlayer.SetLookAtCharacter(playerMove);
            return closestPlayer;
        } else {
            return null;
        }
    }

    /// <summary>
    /// Returns the first match in list order, not the closest. Friendly aim looks only for a
    /// teammate. Otherwise it checks special characters, then normal characters, then, when
    /// CheckForSpecial is true, auto-aim objects. If nothing qualifies, including a friendly aim
    /// with no teammate found, it falls back to transform.forward.
    /// </summary>
    Vector3 AutoAim(bool CheckForSpecial, bool friendly = false) {
        Transform characterPos = playerMove.animatorObj.transform;

        if (friendly) {
            PlayerMove teamPlayer = FindTeamPlayer();
            if (teamPlayer) {
                // Leads the target by adding its movement vector scaled by half the distance. At a
                // distance of 10 the offset is 5 times speedDirectionVector.
                Vector3 direction = teamPlayer.animatorObj.transform.position + teamPlayer.speedDirectionVector * Vector3.Distance(characterPos.position, teamPlayer.animatorObj.transform.position) / 2 - characterPos.position;
                return direction.normalized;
            }
        } else {
            //AutoAim to possible special players
            for (int i = 0; i < GameManager.gameManager.CharactersSpecial.Count; i++) {
                if (GameManager.gameManager.CharactersSpecial[i] != null && GameManager.gameManager.CharactersSpecial[i] != playerMove && !GameManager.gameManager.CharactersSpecial[i].ragdoll) {
                    Transform otherCharacterTransform = GameManager.gameManager.CharactersSpecial[i].animatorObj.transform;
                    Vector3 direction = otherCharacterTransform.position - characterPos.position;

                    float angle = Vector2.Angle(new Vector2(transform.forward.x, transform.forward.z), new Vector2(direction.x, direction.z));

                    // The aim cone narrows with distance and is clamped to 10 to 35 degrees. A
                    // target 10 away gives (56 - 10) * 0.66 = 30.4 degrees, one 2 away gives 35.6
                    // clamped to 35, and one 45 away gives 7.3 raised to 10.
                    float maxAutoAimAngle = (56f - Vector3.Distance(characterPos.position, otherCharacterTransform.position)) * 0.66f;
                    maxAutoAimAngle = Mathf.Clamp(maxAutoAimAngle, 10f, 35f);
                    // Teammates get a cone two thirds as wide. Setting it to -1 removes them
                    // entirely, because Vector2.Angle is never negative.
                    if (GameManager.gameManager.CharactersSpecial[i].playerTeam == playerMove.playerTeam) {
                        maxAutoAimAngle *= 0.66f;

                        if (playerMove.IsAI && !playerMove.AIscript.difficulty.canFriendlyFire) {
                            maxAutoAimAngle = -1;
                        }
                    }

                    if (angle < maxAutoAimAngle) {
                        direction = otherCharacterTransform.position + GameManager.gameManager.CharactersSpecial[i].speedDirectionVector * Vector3.Distance(characterPos.position, otherCharacterTransform.position) / 2 - characterPos.position;
                        direction.y = 0f;

                        if (GameManager.gameManager.CharactersSpecial[i].IsAI) {
                            // Only AI targets are recorded, so ShootBall can warn them about the
                            // ball.
                            autoAimedPlayer = GameManager.gameManager.CharactersSpecial[i];
                        }
                        return direction.normalized;
                    }
                }
            }

            //AutoAim to normal players
            for (int i = 0; i < GameManager.gameManager.Characters.Count; i++) {
                if (GameManager.gameManager.Characters[i] != null && GameManager.gameManager.Characters[i] != playerMove && !GameManager.gameManager.Characters[i].ragdoll) {
                    Transform otherCharacterTransform = GameManager.gameManager.Characters[i].animatorObj.transform;
                    Vector3 direction = otherCharacterTransform.position - characterPos.position;

                    float angle = Vector2.Angle(new Vector2(transform.forward.x, transform.forward.z), new Vector2(direction.x, direction.z));

                    float maxAutoAimAngle = (56f - Vector3.Distance(characterPos.position, otherCharacterTransform.position)) * 0.66f;
                    maxAutoAimAngle = Mathf.Clamp(maxAutoAimAngle, 10f, 35f);
                    if (GameManager.gameManager.Characters[i].playerTeam == playerMove.playerTeam) {
                        maxAutoAimAngle *= 0.66f;
                        if (playerMove.IsAI && !playerMove.AIscript.difficulty.canFriendlyFire) {
                            maxAutoAimAngle = -1;
                        } else if (!playerMove.IsAI && !friendlyAutoAim) {
                            maxAutoAimAngle = -1;
                        }
                    }

                    if (angle < maxAutoAimAngle) {
                        direction = otherCharacterTransform.position + GameManager.gameManager.Characters[i].speedDirectionVector * Vector3.Distance(characterPos.position, otherCharacterTransform.position) / 2 - characterPos.position;
                        direction.y = 0f;
                        if (GameManager.gameManager.Characters[i].IsAI) {
                            autoAimedPlayer = GameManager.gameManager.Characters[i];
                        }
                        return direction.normalized;
                    }
                }
            }

            //AutoAim on special instances
            if (CheckForSpecial) {
                for (int i = 0; i < GameManager.gameManager.AutoAimObjects.Count; i++) {
                    if (GameManager.gameManager.AutoAimObjects[i]) {
                        Transform otherObject = GameManager.gameManager.AutoAimObjects[i].transform;
                        Vector3 direction = otherObject.position - characterPos.position;

                        float angle = Vector2.Angle(new Vector2(transform.forward.x, transform.forward.z), new Vector2(direction.x, direction.z));

                        direction.y = 0;



                        float maxAutoAimAngle = (56f - Vector3.Distance(characterPos.position, otherObject.position)) * 0.66f;
                        maxAutoAimAngle = Mathf.Clamp(maxAutoAimAngle, 10f, 35f);

                        if (angle < maxAutoAimAngle) {
                            direction = otherObject.position + GameManager.gameManager.AutoAimObjects[i].speedDirection * Vector3.Distance(characterPos.position, otherObject.position) / 2 - characterPos.position;

                            return direction.normalized;
                        }
                    }
                }
            }
        }

        return transform.forward;
    }

    /// <summary>
    /// Kills the player: it plays sounds, turns them into a ragdoll pushed by the ball's impact,
    /// clears their held ball and stun state, and reports the death to challenges and statistics.
    /// Callers in this class pass this object's own playerMove as player.
    /// </summary>
    public void Die(PlayerMove player, GameObject ball, bool blood, PlayerMove.KillSound killSound = PlayerMove.KillSound.NONE) {
        GameManager.gameManager.lastDead = playerMove;

        // In single-player, when the controlled human in slot 1 or 2 dies, control switches to the
        // other slot.
        if (GameManager.gameManager.singlePlayer) {
            if(playerIndex == 1 || playerIndex == 2) {
                if(GameManager.gameManager.singlePlayerPlayer == playerMove) {
                    GameManager.gameManager.ChangeSinglePlayer();
                }
            }
        }

        // A sound plays only when one is requested and the character defines sounds.
        if (killSound != PlayerMove.KillSound.NONE && playerMove.character != null && playerMove.character.hasSounds) {
            switch (killSound) {
                case PlayerMove.KillSound.ELIMINATED:
                    player.s_Eliminated.PlaySound();
                    break;
                case PlayerMove.KillSound.FALL:
                    player.s_Fall.PlaySound();
                    break;
                case PlayerMove.KillSound.KILLED:
                    player.s_Killed.PlaySound();
                    break;
            }
        }

        player.playerShoot.StartCoroutine(player.playerShoot.StopThrowingWhenDead());

        player.playerShoot.shooting = false;

        // Dying while holding a stun ball on the Roundabout level lets that level spawn a bee
        // again.
        if (player.playerShoot.stunBall && GameManager.gameManager.currentLevel is Level_Roundabout) {
            (GameManager.gameManager.currentLevel as Level_Roundabout).canSpawnBee = true;
        }

        // The ragdoll force is twice the ball's velocity. A Challenge_Bus reverses it and triples
        // it, so a velocity of (10, 0, 0) becomes (-60, 0, 0). Without a rigidbody, the player is
        // thrown toward the world origin with force 100.
        if (ball && ball.GetComponent<Rigidbody>()) {
            if (ball.GetComponent<BallScript>() && ball.GetComponent<BallScript>().sender && !ball.GetComponent<BallScript>().sender.IsAI) {
                AchievementManager.achievementManager.AddEliminations();
            }

            Vector3 impactForce = ball.GetComponent<Rigidbody>().velocity * 2;
            if (ball.GetComponent<Challenge_Bus>()) {
                impactForce *= -3;
            }
            player.StartRagdoll(impactForce, ball.transform.position, ball.GetComponent<BallInfo>());
        } else {
            player.StartRagdoll(-transform.position.normalized * 100, transform.position, null);
        }
        player.playerShoot.stunBall = false;

        if(blood)
            GameManager.gameManager.bloodmanager.SpawnBlood(player.transform.position);

        // Special players get a short, weaker shake. Everyone else gets a full 5-strength shake.
        if (playerMove.specialPlayer) {
            CameraScript.cameraScript.StartShake(0.2f, 1f);
        } else {
            CameraScript.cameraScript.StartShake(0f, 5f);
        }

        // The trompet sound is this component's own AudioSource, while the flag and graphic belong
        // to the dying player.
        if (player.playerShoot.hasTrompet) {
            trompetKill.Play();
            player.playerShoot.hasTrompet = false;
            player.playerShoot.trompetGraphics.SetActive(false);
        }

        if (player.playerShoot.hasBall) {
            player.playerShoot.graphics.SetActive(false);
            player.playerShoot.hasBall = false;
        }

        playerMove.StartDecay();

        if (GameManager.gameManager.challengeManager.currentChallenge) {
            if (playerMove.specialPlayer) {
                GameManager.gameManager.challengeManager.currentChallenge.B_SpecialPlayerKilled(playerMove, ball);
            } else {
                GameManager.gameManager.challengeManager.currentChallenge.B_PlayerKilled(playerMove, ball);
            }

            // Story-mode bots, meaning indexes above 2, also report their death through BotDie.
            if (GameManager.gameManager.inStoryMode && playerIndex > 2) {
                GameManager.gameManager.challengeManager.currentChallenge.BotDie();
            }
        }

        sm.AddDeath();
    }

    /// <summary>
    /// Stops the throw pose, plays one throw 0.5 s later, and stops it after another 0.5 s. This
    /// makes the ragdolling body look as if it lets go of the ball.
    /// </summary>
    IEnumerator StopThrowingWhenDead() {
        stopAnimation = false;
        playerMove.playerAnimator.StopThrowing(true);
        yield return new WaitForSeconds(0.5f);
        playerMove.playerAnimator.StartThrow();
        yield return new WaitForSeconds(0.5f);
        playerMove.playerAnimator.StopThrow(true);
        yield return new WaitForSeconds(0.5f);
    }

    /// <summary>
    /// Switches back to plain-ball graphics and clears the stun state without changing whether a
    /// ball is held.
    /// </summary>
    public void ForceNotStunball() {
        graphics = ballGraphics;
        graphicsName = string.Empty;
        stunBall = false;
    }

    /// <summary>
    /// Makes the player hold a ball. An empty type without forceStunball gives a normal ball and
    /// starts the reminder arrow after 5 s. Any other case, including an empty type with
    /// forceStunball, gives a stun ball with the graphic chosen by name.
    /// </summary>
    public void GetBall(string type, bool forceStunball = false) {
        SetColorCircle(true);
        playerMove.closestBall = null;
        graphicsName = type;
        playerMove.StartRumble(0.1f, 1);

        if (graphicsName == string.Empty && !forceStunball) {
            graphics = ballGraphics;
            graphicsName = string.Empty;
            stunBall = false;
            StartCoroutine("SpawnHasBallArrow", 5);
        } else {
            if (graphicsName == "BeehiveGraphic") {
                graphics = beehiveGraphics;
            } else if (graphicsName == "RockGraphic") {
                graphics = rockGraphics;
            } else if (graphicsName == "StalagRockGraphic") {
                graphics = stalagRockGraphics;
            } else if (graphicsName == "SausageGraphic") {
                graphics = sausageGraphic;
            } else if (graphicsName == "JellyFishGraphic") {
                graphics = jellyfishGraphics;
            } else if (graphicsName == "DevilBallGraphic") {
                graphics = devilBallGraphics;
            } else if (graphicsName == "MushroomGraphic") {
                graphics = mushroomGraphics;
            } else {
                graphics = stunballGraphics;
            }

            stunBall = true;
        }

        playerMove.lookAtCharacter = null;
        hasBall = true;

        // The held graphic follows the hand through BallFollow. GetBall(GameObject) turns that off
        // again to animate the ball flying into the hand.
        graphics.gameObject.SetActive(true);
        graphics.GetComponent<BallFollow>().enabled = true;

        if (playerMove.IsAI) {
            playerMove.AIscript.GotBall();
        }

        // Picking up a ball cancels a punch that is in progress.
        if (playerMove.playerPush.pushing) {
            playerMove.playerAnimator.StopPunch();
            playerMove.playerPush.stopAnimation = false;
            playerMove.playerPush.pushing = false;
        }
    }

    /// <summary>
    /// Accepts either a stun pickup or a ball not yet picked up. The pickedup flag stops a second
    /// player from also taking the same ball. The world ball leaves the ball manager and returns to
    /// the pool, while the held graphic starts where the ball was and slides to the hand.
    /// </summary>
    public void GetBall(GameObject ball) {
        if (ball.CompareTag("StunPickup") || (ball.GetComponent<BallScript>() && !ball.GetComponent<BallScript>().pickedup)) {
            playerMove.usedBallsThisRound = true;
            if (ball.CompareTag("StunPickup")) {
                GetBall(ball.GetComponent<BallGraphics>().ballGraphics, true);
            } else {
                GetBall(string.Empty);
            }

            if (ball) {
                GameManager.gameManager.ballmanager.balls.Remove(ball);

                if (ball.GetComponent<BallScript>()) {
                    ball.GetComponent<BallScript>().pickedup = true;

                    if (GameManager.gameManager.singlePlayer) {
                        if(playerIndex == 1 || playerIndex == 2) {
                            // In single-player, a human slot receiving a pass from a teammate
                            // takes over control.
                            if(GameManager.gameManager.singlePlayerPlayer != playerMove && ball.GetComponent<BallScript>().wasPassBall) {
                                if(ball.GetComponent<BallScript>().sender && ball.GetComponent<BallScript>().sender.playerTeam == playerMove.playerTeam) {
                                    GameManager.gameManager.ChangeSinglePlayer();
                                }
                            }
                        }
                    }
                }

                graphics.GetComponent<BallFollow>().enabled = false;
                graphics.transform.position = ball.transform.position;
                StartCoroutine(MoveBallToHand());
                ObjectPool.instance.PoolObject(ball);
            }
        }
    }

    /// <summary>
    /// Shows the has-ball indicator after the wait, then again every 4 s while the ball is held and
    /// the round is running. It is started by name so ShootBall can stop it by name.
    /// </summary>
    IEnumerator SpawnHasBallArrow(float wait) {
        yield return new WaitForSeconds(wait);
        if (hasBall && !GameManager.gameManager.roundEnded && !GameManager.gameManager.starting) {
            playerMove.ShowColorIndicator(2.0f, 0.0f, false);
            StartCoroutine("SpawnHasBallArrow", 4);
        }
    }

    /// <summary>
    /// Slerps the held graphic from the pickup point to the hand over 0.2 s, then hands control
    /// back to BallFollow.
    /// </summary>
    IEnumerator MoveBallToHand() {
        graphics.gameObject.SetActive(true);
        Transform hand = graphics.GetComponent<BallFollow>().hand;
        Vector3 startPos = graphics.gameObject.transform.position;

        float timer = 0f;
        while (timer < 0.2f) {
            float alpha = Mathf.Clamp01(timer / 0.2f);
            if (hand && graphics) {
                graphics.transform.position = Vector3.Slerp(startPos, hand.position, alpha);
            }
            yield return 0;
            timer += Time.deltaTime;
        }

        graphics.GetComponent<BallFollow>().enabled = true;
    }

    /// <summary>
    /// Balls already on the floor are ignored. The first branch runs when balls can kill, or the
    /// player is special, and the player is outside spawn invulnerability, was not already hit by
    /// this ball, and is not story-invulnerable. Otherwise the second branch only allows a catch or
    /// a push.
    /// </summary>
    void PlayerHitByBall(BallScript ball) {
        if (ball.hitFloor) {
            return;
        }

        if ((GameManager.gameManager.ballKills || playerMove.specialPlayer) && Time.time > lastBallHit + spawnInvulnerability && !ball.hits.Contains(playerMove) && !playerMove.storyInvulnerable) {
            GameManager.gameManager.slowMotionManager.StopTime();

            // Recording the player in the ball's hit list makes each ball affect a player at most
            // once.
            ball.hits.Add(playerMove);
            //Catch ball
            if (catchBall && playerMove.catching && !ball.stunBall && playerMove.canUseBalls && !hasBall) {
                if (GameManager.gameManager.challengeManager.currentChallenge) {
                    GameManager.gameManager.challengeManager.currentChallenge.B_PlayerCatch(playerMove, ball);
                }

                GetBall(ball.gameObject);

                if (!playerMove.IsAI) {
                    AchievementManager.achievementManager.AddCatches();
                }

                GameManager.gameManager.slowMotionManager.SlowDown(.2f, 0.1f);
                playerMove.s_Catch.PlaySound();
                StartCoroutine(SuperCharge());

                playerMove.SetExpression(BaseAnimator.FacialExpressions.Happy, 1);
            } else if (!GameManager.gameManager.inStoryMode && GameManager.gameManager.teamMode && !Options.currentMatchOptions.friendlyFire && ball.sender && ball.sender.playerTeam == playerMove.playerTeam) {
                //Bounce of friendly hits
                BallManager.ballManager.PlayBallHit(ball.overlayGraphicsType, false);
                playerMove.SetPush(true, new Vector2((playerMove.transform.position - ball.transform.position).normalized.x, (playerMove.transform.position - ball.transform.position).normalized.z));
            } else {
                //Else player gets hit by a ball
                playerMove.AIscript.GotHit();
                // Special players lose one HP per hit and die at zero. Until then they are only
                // pushed.
                if (playerMove.specialPlayer) {
                    playerMove.specialHP--;
                    if (playerMove.specialHP <= 0) {
                        CheckKill(ball.gameObject, false);
                    } else {
                        playerMove.SetPush(true, new Vector2((playerMove.transform.position - ball.transform.position).normalized.x, (playerMove.transform.position - ball.transform.position).normalized.z));

                        if (GameManager.gameManager.challengeManager.currentChallenge) {
                            GameManager.gameManager.challengeManager.currentChallenge.B_SpecialPlayerHit(playerMove);
                        }
                    }
                } else {
                    if (GameManager.gameManager.challengeManager.currentChallenge) {
                        GameManager.gameManager.challengeManager.currentChallenge.B_PlayerHit(playerMove, ball);
                        // A challenge callback may already have killed the player, or made them
                        // invulnerable, in which case only a push is applied.
                        if (playerMove.ragdoll) {
                            return;
                        }

                        if (playerMove.storyInvulnerable) {
                            playerMove.SetPush(true, new Vector2((playerMove.transform.position - ball.transform.position).normalized.x, (playerMove.transform.position - ball.transform.position).normalized.z));
                            return;
                        }
                    }

                    // Kills outright when the player is semi-stunned, or outside story mode when
                    // hit stars are off, unless the ball is a stun ball. Otherwise a critical hit
                    // kills and a normal hit stuns.
                    if (((playerMove.semiStunned) || (!GameManager.gameManager.inStoryMode && !Options.currentMatchOptions.hitStars)) && !ball.stunBall) {
                        CheckKill(ball.gameObject, false);
                    } else {
                        if (ball.CheckCrit(playerMove)) {
                            CheckKill(ball.gameObject, true);
                            GameManager.gameManager.currentLevel.NutShot();
                            if (ball.sender && !ball.sender.IsAI) {
                                AchievementManager.achievementManager.AddNutshot();
                            }
                        } else {
                            BallManager.ballManager.PlayBallHit(ball.overlayGraphicsType, ball.superBall);

                            playerMove.SetPush(true, new Vector2((playerMove.transform.position - ball.transform.position).normalized.x, (playerMove.transform.position - ball.transform.position).normalized.z));

                            // Beehive balls and balls flagged broadcastOnHit push the player but
                            // do not stun them.
                            if (!ball.beeHive && !ball.broadcastOnHit) {
                                playerMove.SetStunned(true, 0);

                                if (!GameManager.gameManager.inStoryMode && !Options.currentMatchOptions.hitStars) {
                                    playerMove.stunnedStars.SetActive(false);
                                }
                            }

                            announcer.CheckShot(playerMove, ball.GetComponent<BallInfo>(), false);
                            GameManager.gameManager.lastNutHit = false;
                            lastBallHit = Time.time;

                            playerMove.StartRumble(0.3f, 0.5f);

                            playerMove.AIscript.lastHitPlayer = ball.sender;
                        }
                    }
                }
            }
        } else {
            // A ball that cannot damage still allows a catch. Otherwise it only pushes the player
            // and restarts the invulnerability timer.
            GameManager.gameManager.slowMotionManager.StopTime();

            if (catchBall && playerMove.catching && !ball.stunBall && playerMove.canUseBalls && !hasBall) {
                if (GameManager.gameManager.challengeManager.currentChallenge) {
                    GameManager.gameManager.challengeManager.currentChallenge.B_PlayerCatch(playerMove, ball);
                }

                GetBall(ball.gameObject);

                StartCoroutine(SuperCharge());
            } else {
                if (GameManager.gameManager.challengeManager.currentChallenge) {
                    GameManager.gameManager.challengeManager.currentChallenge.B_PlayerHit(playerMove, ball);
                }
                lastBallHit = Time.time;

                playerMove.SetPush(true, new Vector2((playerMove.transform.position - ball.transform.position).normalized.x, (playerMove.transform.position - ball.transform.position).normalized.z));

                playerMove.StartRumble(0.3f, 0.5f);
            }
        }
    }

    /// <summary>
    /// Ragdolled players ignore collisions. Within reloadTime of this player's own throw, a
    /// touching ball gains 40 units per second of horizontal velocity away from them instead of
    /// hitting.
    /// </summary>
    void OnCollisionEnter(Collision collision) {
        if (!playerMove.ragdoll) {
            if (collision.gameObject.CompareTag("Ball")) {
                if (Time.time > shootTime + reloadTime) {
                    PlayerHitByBall(collision.gameObject.GetComponent<BallScript>());
                }
                //Counter Hit
                else {
                    Vector3 direction = transform.position - collision.gameObject.transform.position;
                    direction.y = 0;
                    direction.Normalize();
                    collision.gameObject.GetComponent<Rigidbody>().velocity += direction * 40.0f;
                }
            } else if (collision.gameObject.CompareTag("Challenge")) {
                // Challenge hazards kill unless the player is dodging with dodge invulnerability.
                // A child rigidbody's object is used as the source of the ragdoll force when there
                // is one.
                if ((!playerMove.dodgeInvulnerability || !playerMove.dodging)) {
                    if (GameManager.gameManager.challengeManager.currentChallenge) {
                        GameManager.gameManager.challengeManager.currentChallenge.B_KilledByChallenge(playerMove);
                    }

                    Rigidbody colRigid = collision.gameObject.GetComponentInChildren<Rigidbody>();
                    if (colRigid) {
                        Die(playerMove, colRigid.gameObject, true, PlayerMove.KillSound.KILLED);
                    } else {
                        Die(playerMove, collision.gameObject, true, PlayerMove.KillSound.KILLED);
                    }

                    GameManager.gameManager.PlayGameInstanceHit(collision.gameObject, transform.position);
                }
            }
        }
    }

    /// <summary>
    /// Announces the kill unless the ball was thrown by this player, kills the player and spawns
    /// the hit text. The ball's direction is then scattered while its speed is kept: a velocity of
    /// (100, 0, 0) plus a random (20, 0, -20) gives about (98.6, 0, -16.4).
    /// </summary>
    void CheckKill(GameObject ball, bool criticalHit) {
        if (ball.GetComponent<BallScript>().sender != null) {
            PlayerMove sender = ball.GetComponent<BallScript>().sender;
            if (sender != playerMove) {
                announcer.CheckShot(playerMove, ball.GetComponent<BallInfo>(), true);
            }
        }

        Die(playerMove, ball, true, PlayerMove.KillSound.ELIMINATED);

        if (criticalHit) {
            GameManager.gameManager.slowMotionManager.QuickSlowDown();

            GameManager.gameManager.textmanager.SpawnText(transform.position, LanguageManager.languageManager.l.g_nutshot, true);
            playerMove.s_CriticalHit.PlaySound();
        } else {
            GameManager.gameManager.textmanager.SpawnText(transform.position, BallManager.ballManager.GetBam(), true);
            GameManager.gameManager.slowMotionManager.QuickSlowDown();
        }

        float speed = ball.GetComponent<Rigidbody>().velocity.magnitude;
        ball.GetComponent<Rigidbody>().velocity += new Vector3(Random.Range(-20f, 20f), 0f, Random.Range(-20f, 20f));
        ball.GetComponent<Rigidbody>().velocity = ball.GetComponent<Rigidbody>().velocity.normalized * speed;

        if (ball.GetComponent<BallScript>().superBall) {
            BallManager.ballManager.PlayBallHit(ball.GetComponent<BallScript>().overlayGraphicsType, true);
        } else {
            BallManager.ballManager.PlayBallHit(ball.GetComponent<BallScript>().overlayGraphicsType, true);
        }
        ball.GetComponent<BallInfo>().AddBounce(transform.position);
    }

    /// <summary>
    /// The integer Random.Range excludes its upper bound, so the result is -1 or 1 with equal
    /// chance.
    /// </summary>
    float RandomMinusOne() {
        return Random.Range(0, 2) == 0 ? -1 : 1;
    }

    /// <summary>
    /// Flashes the colour ring nine times, about 0.15 s each, alternating between white and the
    /// original colour by swapping nextColor and tempCol. Each fade divides by 0.15 but runs for
    /// only 0.05 s, so it reaches about a third of the way before the colour is set outright. If a
    /// shot clears superCharged early, the remaining steps just restore the original colour. At the
    /// end the charge ends and shootPower returns to 0.
    /// </summary>
    IEnumerator SuperCharge() {
        superCharged = true;
        playerMove.StartRumble(0.5f, 0.25f);

        Color originalCol = playerMove.colorRing.GetComponent<Renderer>().material.color;
        Color tempCol = playerMove.colorRing.GetComponent<Renderer>().material.color;
        Color nextColor = Color.white;

        for (int i = 0; i < 9; i++) {
            if (superCharged) {
                Material colorRingMaterial = playerMove.colorRing.GetComponent<Renderer>().material;
                float timer = 0f;
                while (timer < 0.05f) {
                    colorRingMaterial.color = Color.Lerp(originalCol, nextColor, timer / 0.15f);
                    yield return 0;
                    timer += Time.deltaTime;
                }
                colorRingMaterial.color = nextColor;
                nextColor = tempCol;
                tempCol = playerMove.colorRing.GetComponent<Renderer>().material.color;
                yield return new WaitForSeconds(0.1f);
            } else {
                playerMove.colorRing.GetComponent<Renderer>().material.color = originalCol;
            }
        }

        playerMove.colorRing.GetComponent<Renderer>().material.color = originalCol;
        superCharged = false;
        shootPower = 0f;
    }
}
