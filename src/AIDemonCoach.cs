/*
 * Runs an AI-controlled boss character in a challenge by writing its AIScript stick and trigger
 * inputs during scripted attacks. FixedUpdateExtension forces a throw once a ball has been held
 * for more than 4 seconds. Charge, AttackMelee and AttackPuke set the story override to OVERRIDE,
 * raise a flag on the shared challenge object, and start a coroutine that steers the character. At
 * the end, the coroutine sets the override back to NONE and stamps the challenge's last-attack
 * times. Melee and puke attacks can chain into a charge through challenge.chargeAfterAttack. A
 * charge that hits a raised stalag leads to a stun, then a jump to the world origin and timed
 * fireball volleys.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using System.Collections;

public class AIDemonCoach : AIExtension
{
    /// <summary>
    /// Shared state with the challenge. This class reads and writes its charging, stunned,
    /// meleeAttack and fireballAttack flags, its timestamps, and its sound objects.
    /// </summary>
    public ChallengeG09DemonCoach challenge;
    private Transform _transform;
    /// <summary>
    /// Seconds the current ball has been held. It grows every physics step while hasBall is true
    /// and drops back to zero on the first step without the ball.
    /// </summary>
    private float holdingBallTime;
    /// <summary>
    /// Half-width of the random square around the target where each puke fireball lands: 7 gives x
    /// and z offsets anywhere in -7..7.
    /// </summary>
    private float attackSpread = 7f;

    public override void StartExtension()
    {
        base.StartExtension();
        // Cached transform, used by CanRotate, HitStalag, SpawnLava and the jump in
        // AttackShootEnumerator.
        _transform = transform;

        playerMove.playerAnimator.IsMutant(true);
    }

    public override void FixedUpdateExtension()
    {
        // A character without an AIScript gets no forced throw, and its held-ball timer never
        // runs.
        if (aiScript)
        {
            if (playerMove.playerShoot.hasBall)
            {
                // After more than 4 s of holding, take over the inputs: aim the right stick at the
                // target if it still exists and keep the trigger fully pressed until the ball has
                // left.
                if (holdingBallTime > 4f)
                {
                    aiScript.currentStoryOverride = AIScript.StoryOverride.OVERRIDE;
                    if (aiScript.target != null && aiScript.target.exists)
                    {
                        aiScript.rightStick = aiScript.GetDirection2D(aiScript.target.transform.position);
                    }
                    aiScript.rightTrigger = 1;
                }
                else
                {
                    holdingBallTime += Time.deltaTime;
                }
            }
            else if (holdingBallTime > 0)
            {
                // Runs once after the ball is gone. Control is handed back only when no charge is
                // running, because ChargeAfter owns the override and clears it itself at its end.
                if (!challenge.charging)
                {
                    aiScript.currentStoryOverride = AIScript.StoryOverride.NONE;
                }
                holdingBallTime = 0;
                aiScript.rightTrigger = 0;
            }
        }
    }

    public void Charge(PlayerMove target)
    {
        // A charge at itself is ignored.
        if (target == playerMove) {
            return;
        }

        if(GameManager.gameManager.singlePlayer)
        {
            Vector3 dirPlayer = (target.transform.position - playerMove.transform.position);
            // Rotates the vector to the target by +90° or -90° around world up, with equal odds.
            // For a target straight ahead on +z, the dodge is along +x or -x, across the charge
            // line.
            Vector3 newDir = Quaternion.AngleAxis(UnityEngine.Random.value > .5f ? 90 : -90, Vector3.up) * dirPlayer;
            target.AIscript.DodgeDirection(new Vector2(newDir.x, newDir.z));
        }
        challenge.charging = true;
        aiScript.currentStoryOverride = AIScript.StoryOverride.OVERRIDE;
        // Consumes any queued follow-up. The melee and puke coroutines check chargeAfterAttack at
        // their end, so clearing it keeps them from starting a second charge.
        challenge.chargeAfterAttack = null;

        // Any held ball is shot away first. ChargeAfter then blocks ball use until the whole
        // charge sequence is over.
        if(playerMove.playerShoot.hasBall)
        {
            playerMove.playerShoot.ShootBall(false, true);
        }

        StartCoroutine(ChargeAfter(target));

    }

    /// <summary>
    /// Sweeps a sphere of radius 4 from the coach toward the position, reaching 10 units past it,
    /// against physics layer 25 only. A hit returns false, and the charge then keeps its first
    /// heading instead of curving.
    /// </summary>
    private bool CanRotate(Vector3 position)
    {
        Vector3 direction = position - _transform.position;
        // Zeroing y keeps the cast horizontal, whatever the height difference to the target.
        direction.y = 0;
        direction.Normalize();

        RaycastHit hit;

        // check if there is a wall between me and the target
        float distance = (_transform.position - position).magnitude + 10f;
        Debug.DrawRay(_transform.position, direction * distance, Color.blue, 2);
        if (Physics.SphereCast(_transform.position, 4f, direction, out hit, distance, 1 << 25))
        {
            return false;
        }
        return true;
    }

    /// <summary>
    /// Order of phases: punch wind-up, turn toward the target, a straight run that drops lava, then
    /// either a stun on a stalag hit or a slowdown and walk toward the origin. After that comes a
    /// hover and, only after a stalag hit, the fireball barrage. canUseBalls stays false from the
    /// wind-up until the end.
    /// </summary>
    private IEnumerator ChargeAfter(PlayerMove target)
    {
        playerMove.playerAnimator.SetFacialExpression(BaseAnimator.FacialExpressions.Shouting1);

        Transform targetTransform = target.transform;
        // The heading at the start of the charge. Later steering is measured against it.
        Vector2 runDir = aiScript.GetDirection2D(targetTransform.position).normalized;
        Vector2 currentDir = aiScript.rightStick;
        aiScript.leftStick = Vector2.zero;
        aiScript.rightStick = Vector2.zero;
        bool hitStalag = false;

        playerMove.playerAnimator.StartPunch();
        playerMove.canUseBalls = false;
        yield return new WaitForSeconds(.1f);
        float startRotationSpeed = playerMove.rotationSpeed;
        playerMove.SetSpecialRotationSpeed(0.15f);
        // For 0.4 s the rotation speed is lowered to 0.15 while the stick is aimed.
        for (float wTime = 0; wTime < .4f; wTime += Time.deltaTime)
        {
            // The Lerp factor 0.4/wTime is infinite at wTime 0 and at least 1 while wTime < 0.4.
            // Vector2.Lerp clamps it to 1, so the stick equals runDir on every frame of this loop.
            aiScript.rightStick = Vector2.Lerp(currentDir, runDir, .4f / wTime);
            yield return 0;
        }

        playerMove.SetSpecialRotationSpeed(0.5f);
        // Started by name so that the two StopCoroutine("SpawnLava") calls below can stop it. A
        // coroutine started by name can only be stopped by name.
        StartCoroutine("SpawnLava");
        playerMove.playerAnimator.StopPunch();
        yield return new WaitForSeconds(.1f);
        playerMove.storyForceWalk = false;
        // Decided once, from the position at launch: if layer 25 blocks the straight path, the run
        // never curves.
        bool rotate = CanRotate(targetTransform.position);

        Vector2 newRunDir = runDir;
        aiScript.rightStick = Vector2.zero;

        float currentMagnetude = transform.position.sqrMagnitude;
        float nextMagnetude = (transform.position + transform.forward).sqrMagnitude;

        challenge.s_Charge.PlaySound(.2f);
        bool keepRunning = true;
        while (keepRunning)
        {

            if (rotate)
            {
                // Each frame the heading eases toward the target's current direction by
                // deltaTime*3, which is about 0.05 at 60 fps. Once it has turned more than 20°
                // from runDir, steering switches off for the rest of the run.
                newRunDir = Vector2.Lerp(newRunDir, aiScript.GetDirection2D(targetTransform.position), Time.deltaTime * 3).normalized;
                if (Vector2.Angle(newRunDir, runDir) > 20)
                {
                    rotate = false;
                }
            }
            aiScript.leftStick = newRunDir;
            // Checked before the yield, so a stalag hit ends the run in the same frame.
            hitStalag = HitStalag();
            if (hitStalag)
            {
                break;
            }

            yield return 0;

            currentMagnetude = transform.position.sqrMagnitude;
            nextMagnetude = (transform.position + transform.forward).sqrMagnitude;
            // Ends the run once the coach is more than sqrt(700), about 26.5 units, from the world
            // origin and one unit further along its facing would be further out still. A coach
            // outside that radius that is still heading inward keeps running.
            if (currentMagnetude > 700 && nextMagnetude > currentMagnetude)
            {
                keepRunning = false;
            }
        }
        // The charge sound stops looping, so it ends after its current play.
        challenge.s_Charge.GetComponent<AudioSource>().loop = false;
        StarsScripts starsScript = playerMove.stunnedStars.GetComponent<StarsScripts>();
        if (hitStalag)
        {
            // Stores a time 10 s ahead rather than the current time.
            challenge.lastHitStalag = Time.time + 10f;
            challenge.stalagHits++;
            StopCoroutine("SpawnLava");
            aiScript.leftStick = Vector2.zero;
            playerMove.playerAnimator.SetFacialExpression(BaseAnimator.FacialExpressions.Hurt);
            playerMove.playerAnimator.MutantHit(true);

            challenge.stunned = true;
            playerMove.stunnedStars.SetActive(true);
            starsScript.ShowAllStars();
            // The stun lasts challenge.stunTime seconds. ShowStars gets the total and the elapsed
            // time every frame.
            for (float t = 0; t < challenge.stunTime; t += Time.deltaTime)
            {
                starsScript.ShowStars(challenge.stunTime, t);
                yield return 0;
            }
            playerMove.playerAnimator.MutantHit(false);

            playerMove.stunnedStars.SetActive(false);
            challenge.stunned = false;
            playerMove.storyForceWalk = true;
        }
        else
        {
            // Slowdown: the stick length falls linearly from 1 at t=0 to 0.05 at t=0.3. At t=0.15
            // it is 0.5*0.95+0.05 = 0.525.
            playerMove.SetSpecialRotationSpeed(0.1f);
            for (float t = 0; t < .3f; t += Time.deltaTime)
            {
                aiScript.leftStick = aiScript.leftStick.normalized * (((1f - t / .3f) * .95f) + .05f);
                yield return 0;
            }
            StopCoroutine("SpawnLava");
            playerMove.storyForceWalk = true;
            // For 0.45 s after that, with storyForceWalk on, the stick points toward the world
            // origin.
            for (float t = 0; t < .45f; t += Time.deltaTime)
            {
                aiScript.leftStick = aiScript.GetDirection2D(Vector3.zero);
                yield return 0;
            }
        }
        playerMove.SetSpecialRotationSpeed(startRotationSpeed);


        playerMove.playerAnimator.SetFacialExpression(BaseAnimator.FacialExpressions.Angry);
        playerMove.playerAnimator.MutantHover(true);

        // This loop has no yield, so it runs to the end within one frame. Because the factor is
        // always at least 1, it leaves rightStick equal to runDir.
        for (float wTime = 0; wTime < .75f; wTime += Time.deltaTime)
        {
            aiScript.rightStick = Vector2.Lerp(currentDir, runDir, .75f / wTime);
        }
        if (hitStalag)
        {

            // The hover animation stays on until the barrage coroutine has finished.
            yield return StartCoroutine(AttackShootEnumerator());

        }
        playerMove.playerAnimator.MutantHover(false);

        playerMove.canUseBalls = true;

        // Setting charging back to false lets FixedUpdateExtension clear the override again after
        // a throw.
        aiScript.currentStoryOverride = AIScript.StoryOverride.NONE;
        challenge.lastCharge = Time.time;
        challenge.lastAttack = Time.time;
        challenge.charging = false;
    }

    /// <summary>
    /// The camera shakes if the list has any entries at all, checked before destroyed ones are
    /// pruned. Each remaining stalag then takes a push of 100 from its flattened position toward
    /// the world origin: a stalag at (10,0,0) gets (-100,0,0).
    /// </summary>
    private void PushEverything()
    {
        if (PlayerEvent_Stalag.stalags.Count > 0)
        {
            CameraScript.cameraScript.StartShake(-.1f, 2f);
        }

        PlayerEvent_Stalag.stalags.RemoveAll(item => item == null);

        Vector3 dir;
        for (int i = 0; i < PlayerEvent_Stalag.stalags.Count; i++)
        {
            dir = PlayerEvent_Stalag.stalags[i].transform.position;
            dir.y = 0;
            dir.Normalize();
            PlayerEvent_Stalag.stalags[i].TakeDamage(-dir * 100);
        }
    }

    /// <summary>
    /// Plays a laugh and schedules a taunt. It then faces -z for 0.2 s, jumps to the origin along
    /// an iTween path, and fires volleys at random living players.
    /// </summary>
    private IEnumerator AttackShootEnumerator()
    {
        challenge.s_Laugh.PlaySound(1.5f);
        challenge.coachAnimator.SetTalk(true, challenge.s_Laugh.GetAudioSource());
        challenge.s_Taunt.PlaySound(2f + challenge.s_Laugh.GetAudioSource().clip.length);
        // The coach's talk animation switches to the taunt source 1.5 s plus the laugh clip's
        // length after now.
        StartCoroutine(SetCoachTalkAfter(1.5f + challenge.s_Laugh.GetAudioSource().clip.length, challenge.s_Taunt.GetAudioSource()));
        for (float wTime = 0; wTime < .2f; wTime += Time.deltaTime)
        {
            aiScript.rightStick = aiScript.GetDirection2D(new Vector3(0, 0, -100f));
            yield return 0;
        }
        aiScript.leftStick = Vector2.zero;



        // PlayerMove is turned off while iTween moves the object along the path. It is turned back
        // on when the coach is near the origin.
        playerMove.enabled = false;

        List<Vector3> jumpPos = new List<Vector3>();
        jumpPos.Add(_transform.position);

        Vector3 lavaEndPos = Vector3.zero;
        // Example: starting at (20,0,10), 80% of the way to the origin gives (4,0,2), and y=8
        // lifts it to (4,8,2).
        Vector3 airPos = Vector3.Lerp(_transform.position, Vector3.zero, .8f);
        airPos.y = 8;

        jumpPos.Add(airPos);
        jumpPos.Add(lavaEndPos);

        iTween.MoveTo(gameObject, iTween.Hash("path", jumpPos.ToArray(), "speed", 65f, "easetype", iTween.EaseType.easeInOutQuad));



        // Waits until the coach is within sqrt(5), about 2.24 units, of the origin. With
        // PlayerMove off, the shadow is placed by hand each frame.
        while (_transform.position.sqrMagnitude > 5)
        {
            aiScript.leftStick = Vector2.zero;
            aiScript.rightStick = aiScript.GetDirection2D(new Vector3(0, 0, -100f));
            playerMove.UpdateShadowPosition();
            yield return 0;
        }

        playerMove.enabled = true;
        aiScript.leftStick = Vector2.zero;
        yield return new WaitForSeconds(.5f);
        float wait = 0;
        bool animationStart = false;
        PlayerMove targetPlayerMove = challenge.GetRandomAlivePlayer();
        if (targetPlayerMove)
        {
            Transform target = targetPlayerMove.transform;

            challenge.s_Rumble.PlaySound();
            // The loop runs for challenge.shotgunShots seconds, used here as a duration. The aim
            // leads the target by its moveDirectionVector. The fissure animation starts half a
            // second into each cycle, except in the last 0.5 s. A volley fires each time wait
            // passes 1 s.
            for (float wTime = 0; wTime < challenge.shotgunShots; wTime += Time.deltaTime)
            {

                aiScript.rightStick = aiScript.GetDirection2D(target.position + targetPlayerMove.moveDirectionVector);
                wait += Time.deltaTime;
                if (wait > .5f && !animationStart && wTime < challenge.shotgunShots - .5f)
                {
                    challenge.coach.playerAnimator.MutantFissure();
                    animationStart = true;
                }
                if (wait > 1f)
                {
                    wait = 0;
                    animationStart = false;
                    challenge.ShotgunShootFireballs();
                    // In single player, after each volley, the target's first AI teammate is told
                    // to re-evaluate its direction.
                    if (GameManager.gameManager.singlePlayer && targetPlayerMove && targetPlayerMove.AIscript.teammates[0])
                    {
                        targetPlayerMove.AIscript.teammates[0].AIscript.SDemonCoachEvaluateDirection();
                    }
                    // Picks a new target after each volley. If no living player is returned, the
                    // previous target is kept.
                    PlayerMove newTarget = challenge.GetRandomAlivePlayer();
                    if (newTarget)
                    {
                        targetPlayerMove = newTarget;
                        target = targetPlayerMove.transform;
                    }
                }
                yield return 0;
            }
            challenge.s_Rumble.StopSound();
        }
    }

    private IEnumerator SetCoachTalkAfter(float after, AudioSource a)
    {
        yield return new WaitForSeconds(after);
        challenge.coachAnimator.SetTalk(true, a);
    }

    /// <summary>
    /// Sets the override and the meleeAttack flag, then starts the swing coroutine and the punch
    /// animation in the same call.
    /// </summary>
    public void AttackMelee(PlayerMove target)
    {
        challenge.s_MeleeSwing.PlaySound();
        aiScript.currentStoryOverride = AIScript.StoryOverride.OVERRIDE;
        challenge.meleeAttack = true;
        StartCoroutine(AttackMeleeIEnumerator(target));
        playerMove.playerAnimator.MutantPunch();
    }

    private IEnumerator AttackMeleeIEnumerator(PlayerMove target)
    {
        Transform targetTransform = target.transform;
        Vector2 currentDir = aiScript.rightStick;
        aiScript.leftStick = Vector2.zero;
        for (float wTime = 0; wTime < .4f; wTime += Time.deltaTime)
        {

            // As in ChargeAfter, the factor 0.4/wTime is at least 1, so the stick follows the
            // target's current direction every frame for 0.4 s.
            aiScript.rightStick = Vector2.Lerp(currentDir, aiScript.GetDirection2D(targetTransform.position), .4f / wTime);
            yield return 0;
        }
        // The hit sphere is placed 4 units ahead of the animator's facing and stays active for 0.1
        // s while the aim keeps tracking. Then there is 0.2 s of recovery before control is
        // released.
        challenge.meleeAttackSphere.transform.position = transform.position + (playerMove.animatorObj.transform.forward * 4f);
        challenge.meleeAttackSphere.SetActive(true);

        for (float wTime = 0; wTime < .1f; wTime += Time.deltaTime)
        {

            aiScript.rightStick = aiScript.GetDirection2D(targetTransform.position);
            yield return 0;
        }
        challenge.meleeAttackSphere.SetActive(false);

        yield return new WaitForSeconds(.2f);

        aiScript.currentStoryOverride = AIScript.StoryOverride.NONE;
        challenge.meleeAttack = false;
        challenge.lastAttack = Time.time;
        challenge.lastMelee = Time.time;

        // A queued follow-up charge runs only if its target is not ragdolled.
        if(challenge.chargeAfterAttack && challenge.chargeAfterAttack.ragdoll == false){
            Charge(challenge.chargeAfterAttack);
        }
    }

    public void AttackPuke(PlayerMove target)
    {
        // An active coach line is stopped so that the puke sound can drive the talk animation.
        if (challenge.talking && challenge.currentLine)
        {
            challenge.currentLine.Stop();
        }
        challenge.s_PukeAttack.PlaySound();
        challenge.coachAnimator.SetTalk(true, challenge.s_PukeAttack.GetAudioSource());
        aiScript.currentStoryOverride = AIScript.StoryOverride.OVERRIDE;
        challenge.fireballAttack = true;
        StartCoroutine(AttackPukEnumerator(target));
    }

    private IEnumerator AttackPukEnumerator(PlayerMove target)
    {
        Transform targetTransform = target.transform;
        Vector2 currentDir = aiScript.rightStick;
        aiScript.leftStick = Vector2.zero;
        aiScript.rightStick = Vector2.zero;
        playerMove.playerAnimator.MutantThrowUp(true);
        playerMove.canUseBalls = false;
        yield return new WaitForSeconds(.1f);
        float startRotationSpeed = playerMove.rotationSpeed;
        playerMove.SetSpecialRotationSpeed(0.5f);
        for (float wTime = 0; wTime < .4f; wTime += Time.deltaTime)
        {
            // The same clamped Lerp applies here: the aim snaps to the target's direction every
            // frame.
            aiScript.rightStick = Vector2.Lerp(currentDir, aiScript.GetDirection2D(targetTransform.position), .4f / wTime);
            yield return 0;
        }
        // The left stick points opposite the aim, so the coach backs away while throwing up.
        aiScript.leftStick = -aiScript.rightStick;
        // The landing point is taken once, so the shots scatter around where the target stood at
        // that moment, not where it moves afterwards.
        Vector3 endPos = targetTransform.position;
        for (int i = 0; i < challenge.shotgunShots; i++)
        {
            // Each shot starts 6.5±0.3 units above the coach and ±0.3 sideways. It lands within
            // ±attackSpread of endPos on x and z, with 0.05–0.2 s between shots, so here
            // shotgunShots is a count.
            challenge.SpawnFireBall(transform.position + new Vector3(0, 6.5f + UnityEngine.Random.Range(-.3f, .3f), 0) + transform.right * UnityEngine.Random.Range(-.3f, .3f), endPos + new Vector3(UnityEngine.Random.Range(-attackSpread, attackSpread), 0, UnityEngine.Random.Range(-attackSpread, attackSpread)), true);
            yield return new WaitForSeconds(UnityEngine.Random.Range(.05f, .2f));
        }

        playerMove.playerAnimator.MutantThrowUp(false);
        playerMove.SetSpecialRotationSpeed(startRotationSpeed);

        // Adds a 1 s pause before a queued charge starts.
        if (challenge.chargeAfterAttack && challenge.chargeAfterAttack.ragdoll == false)
        {
            yield return new WaitForSeconds(1f);
        }
        playerMove.canUseBalls = true;
        challenge.fireballAttack = false;

        aiScript.currentStoryOverride = AIScript.StoryOverride.NONE;
        challenge.lastFireBall = Time.time;
        challenge.lastAttack = Time.time;
        if (challenge.chargeAfterAttack && challenge.chargeAfterAttack.ragdoll == false)
        {
            Charge(challenge.chargeAfterAttack);
        }
    }

    /// <summary>
    /// Adds lava at the coach's position every 0.06 s until it is stopped by name.
    /// </summary>
    private IEnumerator SpawnLava()
    {
        while (true)
        {
            yield return new WaitForSeconds(.06f);
            challenge.AddLavaAt(_transform.position);
        }

    }

    /// <summary>
    /// Returns true for the first raised stalag within sqrt(40), about 6.3 units, measured in 3D.
    /// It then stops the charge sounds, plays the hit sounds with delays tied to stunTime, spawns
    /// rocks, pushes the stalag 100 along -forward and shakes the camera.
    /// </summary>
    private bool HitStalag()
    {
        for (int i = 0; i < PlayerEvent_Stalag.stalags.Count; i++)
        {
            if (PlayerEvent_Stalag.stalags[i].IsUp())
            {

                if ((PlayerEvent_Stalag.stalags[i].transform.position - _transform.position).sqrMagnitude < 40f)
                {
                    challenge.s_ChargeRoar.GetComponent<AudioSource>().Stop();
                    challenge.s_Charge.GetComponent<AudioSource>().Stop();
                    challenge.s_DemonPunch.PlaySound();
                    challenge.s_Hurt.PlaySound();
                    challenge.s_ShakeOffPain.PlaySound(challenge.stunTime - .2f);
                    challenge.s_SummonFireball.PlaySound(challenge.stunTime);
                    challenge.SpawnRocks(_transform.position, _transform.forward);
                    PlayerEvent_Stalag.stalags[i].TakeDamage(-_transform.forward * 100);
                    CameraScript.cameraScript.StartShake(-.1f, 2f);
                    return true;
                }
            }

        }
        return false;
    }


    /// <summary>
    /// Reacts with the stun-hit animation and two sounds only. It applies no movement.
    /// </summary>
    public void TakeDamage(Vector3 dir)
    {

        playerMove.playerAnimator.MutantStunHit();
        challenge.s_Impact.PlaySound();
        challenge.s_Hurt.PlaySound();
    }

    /// <summary>
    /// After 0.5 s, pushing is turned off for this character.
    /// </summary>
    private IEnumerator TakeDamageWait()
    {
        yield return new WaitForSeconds(.5f);
        playerMove.canBePushed = false;
    }

}
