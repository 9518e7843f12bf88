/*
 * Drives a streaker character through its whole life: it runs forward and can be steered for a
 * short time, may grab a target player and hang off them as a ragdoll, and then fades out and
 * destroys its parent object. Instantiate sets up the look and starts the DetatchAndDecay timer.
 * FixedUpdate then picks one of three phases from the ragDoll and jumping flags: running, dashing
 * at the target, or hanging as a ragdoll. StartChallenge starts the dash through JumpToTarget,
 * which pins the hands through RigidbodyFollowPlayer. Update counts how often the grabbed player
 * circles a stick, so they can shake the streaker off. Every ending goes through DetatchAndDecay
 * or EndChallenge into Decay, and the shared `ended` flag stops each path from running twice.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class PlayerEvent_Streaker : PlayerEvent
{
    public Texture2D streakerTexture;
    /// <summary>
    /// Set in Instantiate; together with manipulateTime it bounds the window in which the streaker
    /// can still be steered.
    /// </summary>
    private float spawnTime;

    /// <summary>
    /// True when the sender uses custom animators; it selects the skeleton renderers here and the
    /// material fade path in Decay.
    /// </summary>
    private bool isSkeleton;

    [SerializeField]
    private Material skeletonMaterial;
    /// <summary>
    /// Built in Instantiate as a copy of the band material, so tinting and fading it affects this
    /// streaker only.
    /// </summary>
    private Material headBandMaterial;

    public GameObject streakerAnimator, streakerRagdoll;
    public PlayerVisuals pvAnimator, pvRagdoll;
    public PlayerAnimator playerAnimator;

    public HingeJoint leftHand, rightHand;
    public Transform lRigidbody, rRigidbody;
    public Transform head, shadow, ragdollShadow;
    public ParticleSystem heartParticles;

    public GameObject ballCollider, instanceCollider;

    public Transform target;
    private PlayerMove targetPlayerMove;
    private PlayerMove sender;

    public float speed = 10;
    public int despawnTime = 15;
    public float manipulateTime = 3;

    /// <summary>
    /// ragDoll turns true on StartChallenge or EndChallenge, jumping is true only during the dash
    /// to the target, and ended marks a finished event so later end paths return early.
    /// </summary>
    private bool ragDoll = false, jumping = false, ended = false;

    /// <summary>
    /// -1 means no z has been recorded yet; the first Instantiate stores the local z, and later
    /// calls reset the position to (0, 0, zPos).
    /// </summary>
    private float zPos = -1;
    private Vector3 lastAIPos = Vector3.zero;

    /// <summary>
    /// lastAngle of 0 counts as "no previous reading"; angleCheck of 90 degrees is both the
    /// crossover band and the largest per-frame jump accepted as a real swing.
    /// </summary>
    private float lastAngle, totalSwing, angleCheck = 90;
    /// <summary>
    /// Counts full 360 degree swings by the grabbed player; FixedUpdate ends the event once it
    /// exceeds 5.
    /// </summary>
    private int fallOffRounds = 0;

    public List<Renderer> skeletonRenderers = new List<Renderer>();
    public List<Renderer> skeletonRagdollRenderers = new List<Renderer>();

    public List<Renderer> skeletonBands = new List<Renderer>();

    public List<Renderer> humanRenderers = new List<Renderer>();

    public List<CharacterJoint> characterJoints = new List<CharacterJoint>();
    public GameObject skeletonHead;

    public SoundScript s_grab;

    private void Instantiate()
    {
        if(zPos == -1)
        {
            zPos = transform.localPosition.z;
        }
        else
        {
            transform.localPosition = new Vector3(0, 0, zPos);
        }
        transform.localEulerAngles = new Vector3(0, 0, 0);
        spawnTime = Time.time;

        // Falls back to the first character when the sender has no PlayerMove.
        PlayerPublic.Character character = PlayerPublic.playerPublic.characters[0];

        if (transform.parent.GetComponent<GameInstance>().sender.GetComponent<PlayerMove>())
        {
            sender = transform.parent.GetComponent<GameInstance>().sender.GetComponent<PlayerMove>();
            PlayerVisuals sPV = transform.parent.GetComponent<GameInstance>().sender.GetComponent<PlayerMove>().animatorObj.GetComponent<PlayerVisuals>();
            character = sPV.character;
            if (sender.customAnimators)
            {
                isSkeleton = true;
                // Fresh material copies so that Decay's alpha fade does not change other streakers
                // that share the source materials.
                skeletonMaterial = new Material(skeletonRagdollRenderers[0].material);
                headBandMaterial = new Material(skeletonBands[0].material);
                for(int i = 0; i < humanRenderers.Count; i++)
                {
                    humanRenderers[i].enabled = false;
                }
                // skeletonRagdollRenderers is indexed with skeletonRenderers.Count, so it must be
                // at least as long.
                for (int i = 0; i < skeletonRenderers.Count; i++)
                {
                    skeletonRenderers[i].enabled = true;
                    skeletonRagdollRenderers[i].enabled = true;
                    skeletonRagdollRenderers[i].material = skeletonMaterial;
                }
                for (int i = 0; i < skeletonBands.Count; i++)
                {
                    skeletonBands[i].enabled = true;
                    skeletonBands[i].material = headBandMaterial;
                }
                if (GameManager.gameManager.teamMode)
                {
                    headBandMaterial.mainTexture = PlayerPublic.playerPublic.teamColorsTextures[sender.playerTeam];
                }
            }
            else
            {
                // In team mode the nude texture is chosen by the sender's team index; otherwise
                // the character's unique one is used.
                streakerTexture = GameManager.gameManager.teamMode ? character.teamNude[sender.playerTeam] : character.uniqueNude;
            }
        }
        // The ragdoll shadow stays hidden until the ragdoll itself is shown.
        ragdollShadow.GetComponent<Renderer>().enabled = false;

        if (!isSkeleton)
        {
            // Update animator
            pvAnimator.UpdateColor(character, streakerTexture, true, true);
            pvAnimator.ForceDeactivateNonFaceAccessory();
            pvAnimator.ForceExpression(BaseAnimator.FacialExpressions.Happy,false);

            // Update ragdoll
            pvRagdoll.UpdateColor(character, streakerTexture, true, true);
            pvRagdoll.ForceDeactivateNonFaceAccessory();
            pvRagdoll.ForceExpression(BaseAnimator.FacialExpressions.Happy,false);
        }

        // Started by name so FixedUpdate can stop it with StopCoroutine("DetatchAndDecay") and
        // restart it with despawnTime 0.
        StartCoroutine("DetatchAndDecay");
    }

    /// <summary>
    /// Measures the grabbed player's stick swinging; it only runs once targetPlayerMove is set by
    /// StartChallenge and stops once ended.
    /// </summary>
    void Update()
    {
        if (ended)
            return;

        if (!targetPlayerMove)
            return;

        // Stick deflection must exceed 0.4, and the right stick wins when both are pushed.
        if (targetPlayerMove.LS.magnitude > .4f || targetPlayerMove.RS.magnitude > .4f)
        {
            Vector2 direction;
            if(targetPlayerMove.RS.magnitude > .4f)
            {
                direction = targetPlayerMove.RS.normalized;
            }
            else
            {
                direction = targetPlayerMove.LS.normalized;
            }
            
            Vector2 n = new Vector2(0, -1);

            // Vector2.Angle gives 0 to 180 degrees from straight down, and the cross product sign
            // widens it to 0 to 360: for (1,0) the cross z is -1, so the angle stays 90; for
            // (-1,0) the z is 1, so it becomes 270.
            float angle = (Vector2.Angle(direction, n));

            if (Vector3.Cross(direction, n).z > 0)
                angle = 360 - angle;

            // we dont want to change when we cross over, therefore, we check if the there is a large change(more than 180)
            if (lastAngle != 0)
            {
                // Crossing the 0/360 seam, for example from 350 to 10, sets lastAngle to the new
                // angle so that frame adds 0 instead of -340. After that, only steps within ±90
                // degrees are added to totalSwing.
                if (angle < angleCheck && lastAngle > 360 - angleCheck) // positive crossover
                    lastAngle = angle;
                else if (lastAngle < angleCheck && angle > 360 - angleCheck) // negative crossover
                    lastAngle = angle;

                // make sure we don't get swing with bad data
                if (angle < lastAngle + angleCheck && angle > lastAngle - angleCheck)
                    totalSwing += (angle - lastAngle);

                // check if heavy swinging
                if (totalSwing > 360 || totalSwing < -360)
                {
                    // Each 360 degrees of accumulated swing in either direction resets the total
                    // and counts one round.
                    totalSwing = 0;
                    fallOffRounds += 1;
                }
            }

            // The first reading only sets lastAngle, because the swing logic above needs a nonzero
            // previous angle.
            lastAngle = angle;
        }
    }

    /// <summary>
    /// Produces a smoothed steering vector for AI control. Each call moves the last result 5%
    /// toward the direction of the AI target, or toward zero once the target is within 8 degrees of
    /// forward. With no AI target it returns zero.
    /// </summary>
    private Vector3 AIStreaker()
    {
        if (gameInstance.AItarget)
        {
            Vector3 diff = gameInstance.AItarget.transform.position - transform.position;
            if (Vector3.Angle(diff, transform.forward) < 8)
            {
                return Vector3.Lerp(lastAIPos, Vector3.zero, .05f);
            }
            else
            {
                // World x and z are packed into x and y to match the layout of the player stick
                // vectors that FixedUpdate uses in the other branch.
                return Vector3.Lerp(lastAIPos, new Vector3(diff.x, diff.z, 0), .05f);
            }
            
        }
        else
        {
            return Vector3.zero;
        }
    }

    /// <summary>
    /// Runs the three phases in order of the flags: running while not ragdolled, dashing while
    /// jumping, and otherwise hanging on the target as a ragdoll.
    /// </summary>
    private void FixedUpdate()
    {
        if (!ragDoll)
        {
            // Steering only works for manipulateTime seconds after spawn (3 by default); running
            // forward continues after that.
            if (Time.time < spawnTime + manipulateTime)
            {
                if ((sender && (sender.RS.magnitude > .8f || sender.LS.magnitude > .8f)) || gameInstance.AI)
                {
                    Vector3 dir = Vector3.zero;
                    
                    if (gameInstance.AI)
                    {
                        dir = AIStreaker();
                        lastAIPos = dir;
                    }
                    else
                    {
                        // Both sticks are summed, so pushing them in opposite directions can
                        // cancel to zero and skip the turn.
                        dir = sender.RS + sender.LS;
                    }

                    if (dir != Vector3.zero)
                    {
                        dir.Normalize();
                        // The dead zone is ±15 for a player and ±3 for AI; outside it the yaw
                        // changes by 1 degree per fixed step, scaled by timeScale, with the sign
                        // of FullAngle picking the direction.
                        if (PriritixMath.FullAngle(dir, new Vector2(transform.forward.x, transform.forward.z)) < (gameInstance.AI ? -3 : -15))
                            transform.eulerAngles += new Vector3(0, -1, 0) * Time.timeScale;
                        else if (PriritixMath.FullAngle(dir, new Vector2(transform.forward.x, transform.forward.z)) > (gameInstance.AI ? 3 : 15))
                            transform.eulerAngles += new Vector3(0, 1, 0) * Time.timeScale;
                    }
                }
            }
            playerAnimator.Run();
            playerAnimator.Streaker(true);
            playerAnimator.SetLayerWeight(1, 1);
            // Moves speed/50 per fixed step, so at speed 10 that is 0.2 units per step, or 10
            // units per second at Unity's default 50 steps per second.
            transform.position += transform.forward * speed / 50 * Time.timeScale;
            // The shadow keeps a fixed ground offset and rotation and grows by 1/50 per unit of
            // height, for example ×1.1 at y = 5.
            shadow.position = new Vector3(transform.position.x - 0.8690778f, 0.01f, transform.position.z + 0.8448279f);
            shadow.eulerAngles = new Vector3(270, 136.267f, 0);
            shadow.localScale = new Vector3(3.180592f, 3.180592f, 3.180592f) * (1 + ( transform.position.y / 50 ));
            return;
        }
        else if (jumping)
        {
            // Dash phase: faces the target on the horizontal plane and moves at the speed
            // JumpToTarget has already doubled.
            playerAnimator.Streaker(false);
            playerAnimator.SetLayerWeight(1, 0);
            playerAnimator.StartDodge(0, true);
            Vector3 dir = target.position - transform.position;
            dir.y = 0;
            transform.forward = dir.normalized;
            transform.position += transform.forward * speed / 50 * Time.timeScale;
            ragdollShadow.position = new Vector3(head.position.x - 0.8690778f, 0.01f, head.position.z + 0.8448279f);
            ragdollShadow.eulerAngles = new Vector3(270, 136.267f, 0);
            ragdollShadow.localScale = new Vector3(3.180592f, 3.180592f, 3.180592f) * (1 + (head.position.y / 50));
        }
        else
        {
            if (!ended)
            {
                // The target can escape by more than 5 swing rounds, or by being ragdolled or
                // pushed. The timer is then restarted with despawnTime 0, so the detach runs after
                // a zero wait.
                if (fallOffRounds > 5 || (targetPlayerMove && targetPlayerMove.ragdoll || targetPlayerMove && targetPlayerMove.pushed))
                {
                    
                    StopCoroutine("DetatchAndDecay");
                    ended = true;
                    despawnTime = 0;
                    StartCoroutine("DetatchAndDecay");
                }
            }
            ragdollShadow.position = new Vector3(head.position.x - 0.8690778f, 0.01f, head.position.z + 0.8448279f);
            ragdollShadow.eulerAngles = new Vector3(270, 136.267f, 0);
            ragdollShadow.localScale = new Vector3(3.180592f, 3.180592f, 3.180592f) * (1 + (head.position.y / 50));
        }
    }

    /// <summary>
    /// Returns false once the streaker is already ragdolled, so it grabs at most one player. Its
    /// colliders are destroyed to stop further triggers.
    /// </summary>
    public bool StartChallenge(Transform playerTarget)
    {
        if (ragDoll) // checks to see if end challenge has already been called
            return false;

        Destroy(GetComponent<SphereCollider>());
        Destroy(ballCollider);
        Destroy(instanceCollider);

        target = playerTarget;
        targetPlayerMove = playerTarget.GetComponent<PlayerMove>();

        ragDoll = true;
        jumping = true;

        StartCoroutine(JumpToTarget());
        if (isSkeleton)
            StartCoroutine(SkeletonHeadFallOff());

        return true;
    }

    IEnumerator SkeletonHeadFallOff()
    {
        yield return new WaitForSeconds(4);
        // Random.Range(0, 2) returns 0 or 1, so the head drops in half of the cases, and only
        // while the streaker is still attached.
        if (!ended && target && UnityEngine.Random.Range(0, 2) == 0)
        {
            Destroy(skeletonHead.GetComponent<CharacterJoint>());

            // The head moves under the parent object, which Decay destroys, so it is removed
            // together with the rest.
            skeletonHead.transform.parent = transform.parent;
        }
    }

    /// <summary>
    /// Knocks the streaker down: it swaps the animated body for a ragdoll in the same pose and
    /// starts the fade. The ended guard makes any repeat call do nothing.
    /// </summary>
    public void EndChallenge(bool sound)
    {
        if (ended) // checks to see if end challenge has already been called
            return;

        if (sound)
            BallManager.ballManager.PlayBallHit();
        playerEventAI.gameObject.SetActive(false);
        Destroy(GetComponent<SphereCollider>());
        Destroy(leftHand);
        Destroy(rightHand);
        if (ballCollider)
            Destroy(ballCollider);
        if (instanceCollider)
            Destroy(instanceCollider);
        // The hurt text only shows when the streaker was not in mid-dash.
        if (!jumping)
            GameManager.gameManager.textmanager.SpawnSmallText(head.position, LanguageManager.languageManager.l.l1StreakerHurt);
        transform.parent.GetComponent<GameInstance>().ended = true;

        streakerRagdoll.SetActive(true);
        // The pose copy pairs Transforms by index, so both hierarchies must list bones in the same
        // order, and the ragdoll must have at least as many.
        Transform[] animatorChild = streakerAnimator.GetComponentsInChildren<Transform>();
        Transform[] ragdollChild = streakerRagdoll.GetComponentsInChildren<Transform>();
        for (int i = 0; i < animatorChild.Length; i++)
        {
            ragdollChild[i].rotation = animatorChild[i].rotation;
            ragdollChild[i].position = animatorChild[i].position;
        }
        streakerAnimator.SetActive(false);
        ragdollShadow.GetComponent<Renderer>().enabled = true;
        shadow.GetComponent<Renderer>().enabled = false;

        ragDoll = true;
        StartCoroutine(Decay());
        ended = true;
    }

    /// <summary>
    /// The dash lasts up to 0.2 seconds or until the streaker is within 2 units (a squared distance
    /// of 4). If the event has not ended, the streaker then snaps behind the target as a ragdoll.
    /// If it has ended, the streaker unregisters from the target and fades.
    /// </summary>
    IEnumerator JumpToTarget()
    {
        playerEventAI.gameObject.SetActive(false);
		s_grab.PlaySound ();
        GameManager.gameManager.textmanager.SpawnSmallText(head.position, LanguageManager.languageManager.l.l1StreakerLove);

        // The doubling persists and is read by the jumping branch of FixedUpdate.
        speed = speed * 2;
        float f = 0;
        while (f < .2f)
        {
            float distance = (transform.position - target.position).sqrMagnitude;
            if (distance < 2f * 2f)
            {
                break;
            }
            yield return 0;
            f += Time.deltaTime;
        }
        jumping = false;
        if (!ended)
        {
            transform.rotation = target.rotation;
            // target.forward is a unit vector, so the streaker lands one unit behind the target,
            // facing the same way.
            transform.position = target.position - new Vector3(0,0,0) - target.forward;
            streakerRagdoll.SetActive(true);
            Transform[] animatorChild = streakerAnimator.GetComponentsInChildren<Transform>();
            Transform[] ragdollChild = streakerRagdoll.GetComponentsInChildren<Transform>();
            for (int i = 0; i < animatorChild.Length; i++)
            {
                ragdollChild[i].rotation = animatorChild[i].rotation;
                ragdollChild[i].position = animatorChild[i].position;
            }
            ragdollShadow.GetComponent<Renderer>().enabled = true;
            shadow.GetComponent<Renderer>().enabled = false;
            ragdollShadow.position = new Vector3(head.position.x - 0.8690778f, 0.01f, head.position.z + 0.8448279f);
            // Parenting the hearts to the head lets them follow the ragdoll; OnDestroy detaches
            // them again.
            heartParticles.transform.parent = head.transform;

            streakerAnimator.SetActive(false);
            // Started by name so DetatchAndDecay can stop it by name.
            StartCoroutine("RigidbodyFollowPlayer");
        }
        else
        {
            if (target)
            {
                if (target.GetComponent<PlayerMove>().streakerList.Contains(gameObject))
                {
                    target.GetComponent<PlayerMove>().streakerList.Remove(gameObject);
                    // The target's inStreaker flag is cleared only when its last streaker leaves.
                    if (target.GetComponent<PlayerMove>().streakerList.Count == 0)
                        target.GetComponent<PlayerMove>().inStreaker = false;
                }
                StartCoroutine(Decay());
            }
        }
        
    }

    /// <summary>
    /// Each frame it places the hand anchors 1.5 units above the target, 0.7 to each side and 0.8
    /// behind, plus a random offset of length 0.2 chosen once. "Behind" follows the move direction
    /// when moving and the facing when still. It stops when target becomes null.
    /// </summary>
    IEnumerator RigidbodyFollowPlayer()
    {
        Vector3 loffset = UnityEngine.Random.insideUnitSphere.normalized * 0.2f;
        Vector3 roffset = UnityEngine.Random.insideUnitSphere.normalized * 0.2f;
        PlayerMove targetPM = target.GetComponent<PlayerMove>();
        while (target)
        {
            if(targetPM.moveDirectionVector.sqrMagnitude > 0)
            {
                rRigidbody.position = target.position + new Vector3(0, 1.5f, 0) + target.right * .7f - targetPM.moveDirectionVector * .8f + loffset;
                lRigidbody.position = target.position + new Vector3(0, 1.5f, 0) - target.right * .7f - targetPM.moveDirectionVector * .8f + roffset;
            }
            else
            {
                rRigidbody.position = target.position + new Vector3(0, 1.5f, 0) + target.right * .7f - target.forward * .8f + loffset;
                lRigidbody.position = target.position + new Vector3(0, 1.5f, 0) - target.right * .7f - target.forward * .8f + roffset;
            }
            
            yield return 0;
        }
        
    }

    /// <summary>
    /// The particles are detached so they outlive the streaker, stop emitting, and are destroyed 3
    /// seconds later.
    /// </summary>
    void OnDestroy()
    {
        heartParticles.transform.parent = null;
        heartParticles.enableEmission = false;
        Destroy(heartParticles.gameObject, 3);
        target = null;
    }

    /// <summary>
    /// Waits despawnTime seconds (15 by default, 0 when forced). If a player was grabbed, it drops
    /// the hands, unregisters and fades. Otherwise the parent is destroyed at once, without fading.
    /// </summary>
    IEnumerator DetatchAndDecay()
    {
        yield return new WaitForSeconds(despawnTime);
        ended = true;
        if (target)
        {
            StopCoroutine("RigidbodyFollowPlayer");
            Destroy(leftHand);
            Destroy(rightHand);
            if (target.GetComponent<PlayerMove>().streakerList.Contains(gameObject))
            {
                target.GetComponent<PlayerMove>().streakerList.Remove(gameObject);
                if (target.GetComponent<PlayerMove>().streakerList.Count == 0)
                    target.GetComponent<PlayerMove>().inStreaker = false;
            }
            StartCoroutine(Decay());
        }
        else
        {
            Destroy(transform.parent.gameObject);
        }
    }

    /// <summary>
    /// Switches the materials to alpha shaders, then fades over 3 seconds before destroying the
    /// parent.
    /// </summary>
    IEnumerator Decay()
    {
        if (isSkeleton)
        {
            skeletonMaterial.shader = GameManager.gameManager.alphaShader;
            headBandMaterial.shader = GameManager.gameManager.alphaShader;

            for (int i = 0; i < characterJoints.Count; i++)
            {
                // Random.Range(0, 3) returns 0, 1 or 2, so each joint is removed with a chance of
                // two in three and the bones scatter.
                if (UnityEngine.Random.Range(0, 3) != 0)
                {
                    Destroy(characterJoints[i]);
                }
            }
        }
        else {
            streakerRagdoll.GetComponent<PlayerVisuals>().UpdateShader("Priritix/AlphaVertexLitZ");
        }
        heartParticles.enableEmission = false;
        Color shadowColor = Color.white;
        float alpha = 0;
        Material shadowMaterial = ragdollShadow.GetComponent<Renderer>().material;
        float f = 0;
        while (f < 3)
        {
            // Alpha holds at 1 for the first 1.5 seconds and then falls linearly: at f = 2.25 it
            // is 2 × 0.25 = 0.5, and at f = 3 it is 0.
            alpha = Mathf.Clamp01(2 * (1 - (f / 3)));
            if (isSkeleton)
            {
               
                shadowColor.a = alpha;
                skeletonMaterial.color = shadowColor;
                headBandMaterial.color = shadowColor;
                
            }
            else
            {
                streakerRagdoll.GetComponent<PlayerVisuals>().UpdateAlpha(alpha);
            }
            // The shadow fades at half the body's alpha.
            shadowColor.a = alpha/2;
            shadowMaterial.color = shadowColor;
            yield return 0;
            f += Time.deltaTime;
        }
		Destroy (transform.parent.gameObject);
    }
}
