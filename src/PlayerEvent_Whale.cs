/*
 * Scripts a whale that lands in the arena, stuns and shoves what is nearby, blocks movement for a
 * while, then sinks and removes itself. Start launches HandleWhale, one timeline coroutine that
 * fades in the shadow, enables the event AI, fires the landing blast, camera shake and a
 * short-lived kill collider, and pushes nearby boxes. It then keeps the wall collider on for
 * idleTime, dives, sets pullDown so FixedUpdate sinks the object, and destroys it. Attack can run
 * alongside, picking a tail whip or a bite by distance, while the attacking flag allows one attack
 * at a time.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class PlayerEvent_Whale : PlayerEvent
{
    public MeshCollider killCollider;
    public SphereCollider pushTrigger;
    public MeshCollider wallCollider;
    public BoxCollider biteCollider;
    public BoxCollider tailWhipCollider;

    public GameObject landBlast;
    public GameObject whaleAnimator;
    public GameObject shadow;
    private Vector3 shadowScale;

    public SoundScript s_Bump;
    public SoundScript s_Whale;
    public SoundScript s_Splash;
    private bool attacking;
    private float lastAttack = 0;

    /// <summary>
    /// Delay from spawn to landing; ShadowFadeIn starts 0.5 s earlier, so its fade finishes right
    /// at that moment.
    /// </summary>
    private float shakeTime = 1.28f;
    private float idleTime = 2.5f;
    private float attackDelay = 0.4f;

    private bool pullDown = false;

    void Start()
    {
        shadowScale = shadow.transform.localScale;
        s_Whale.PlaySound();
        StartCoroutine(HandleWhale());
    }

    void FixedUpdate()
    {
        // Sinks 0.4 units per physics step until HandleWhale destroys the object.
        if (pullDown)
        {
            transform.position = new Vector3(transform.position.x, transform.position.y - 0.4f, transform.position.z);
        }
        // Wakes the kill collider's Rigidbody whenever it falls asleep while active, so it keeps
        // taking part in collisions.
        if (killCollider.gameObject.activeInHierarchy && killCollider.GetComponent<Rigidbody>().IsSleeping())
        {
            killCollider.GetComponent<Rigidbody>().WakeUp();
        }
    }

    /// <summary>
    /// Ignored while an attack is running. Positions farther than ≈17.9 units (sqrMagnitude 320)
    /// from the world origin get the tail whip; nearer ones get the bite.
    /// </summary>
    public void Attack(Vector3 position)
    {
        if (attacking)
        {
            return;
        }

        if (position.sqrMagnitude > 320f)
        {
            StartCoroutine(Attack(tailWhipCollider));
        }
        else
        {
            StartCoroutine(Attack(biteCollider));
        }
    }

    IEnumerator Attack(BoxCollider attackType)
    {
        attacking = true;

        // The collider is enabled 1000 units below its place and moved back one physics step
        // later. It then stays on for 0.3 s while the animation plays, and attacking clears only
        // after a further attackDelay.
        attackType.transform.position -= new Vector3(0f, 1000f, 0f);
        yield return new WaitForSeconds(attackDelay);
        attackType.enabled = true;
        yield return new WaitForFixedUpdate();
        attackType.transform.position += new Vector3(0f, 1000f, 0f);

        if (attackType == biteCollider)
        {
            whaleAnimator.GetComponent<WhaleAnimator>().Head();
            yield return new WaitForSeconds(0.3f);
        }
        else
        {
            whaleAnimator.GetComponent<WhaleAnimator>().Tail();
            yield return new WaitForSeconds(0.3f);
        }

        attackType.enabled = false;
        yield return new WaitForSeconds(attackDelay);
        attacking = false;
    }

    IEnumerator ShadowFadeIn()
    {
        yield return new WaitForSeconds(shakeTime - .5f);
        for (float f = 0f; f < .5f; f += Time.deltaTime)
        {
            float alpha = Mathf.Clamp01(f / .5f);
            Color shadowColor = Color.white;
            shadowColor.a = alpha * 0.4f;
            shadow.GetComponent<Renderer>().material.color = shadowColor;
            // Scale factor (2 - alpha) / 2 + 0.5 runs from 1.5 at alpha 0 down to 1 at alpha 1, so
            // the shadow shrinks as it darkens; ShadowFadeOut runs the same curve back.
            shadow.transform.localScale = shadowScale * ((2f - alpha) / 2f + 0.5f);
            yield return 0;
        }
    }
    IEnumerator ShadowFadeOut()
    {
        yield return new WaitForSeconds(0.6f);
        for (float f = 0f; f < .5f; f += Time.deltaTime)
        {
            float alpha = Mathf.Clamp01(1 - f / .5f);
            Color shadowColor = Color.white;
            shadowColor.a = alpha * 0.4f;
            shadow.GetComponent<Renderer>().material.color = shadowColor;
            shadow.transform.localScale = shadowScale * ((2f - alpha) / 2f + 0.5f);
            yield return 0;
        }
        shadow.SetActive(false);
    }

    IEnumerator DisableKillCollider()
    {
        // The kill collider stays active for about one physics step plus 0.5 s.
        yield return new WaitForFixedUpdate();
        yield return new WaitForSeconds(.5f);
        killCollider.gameObject.SetActive(false);
    }

    IEnumerator HandleWhale()
    {
        StartCoroutine(ShadowFadeIn());
        yield return new WaitForSeconds(.5f);
        playerEventAI.gameObject.SetActive(true);
        yield return new WaitForSeconds(shakeTime - .5f);
        landBlast.SetActive(true);
        landBlast.GetComponent<BallHitScript>().StartUp();
        CameraScript.cameraScript.StartShake(0f, 10f);

        //Enable and disable the kill collider for sometime.
        killCollider.gameObject.SetActive(true);
        StartCoroutine(DisableKillCollider());

        // Switches the event AI to Stun after landing.
        playerEventAI.playerEventType = global::PlayerEventAI.PlayerEventType.Stun;
        s_Bump.PlaySound();
        //Push boxes out of the way.
        yield return new WaitForFixedUpdate();
        // pushTrigger is on for a single physics step. Boxes within ground radius ≈10.5
        // (sqrMagnitude 110) of the kill collider get a strong push.
        pushTrigger.enabled = true;
        for (int i = 0; i < Box.boxes.Count; i++)
        {
            Vector3 distance = Box.boxes[i].transform.position - new Vector3((killCollider.transform.position.x), 0f, killCollider.transform.position.z);
            if (distance.sqrMagnitude < 110f)
            {
                Box.boxes[i].Push(new Vector3(transform.position.x, 0f, transform.position.z), distance.normalized, 0.5f);
            }
        }
        yield return new WaitForFixedUpdate();
        pushTrigger.enabled = false;

        wallCollider.enabled = true;

        // After idleTime the whale dives: the wall drops and the shadow fades, sinking starts 1.5
        // s later, the splash plays 0.4 s after that, and the object is destroyed 4.6 s on.
        yield return new WaitForSeconds(idleTime);
        whaleAnimator.GetComponent<WhaleAnimator>().JumpDown();
        StartCoroutine(ShadowFadeOut());
        wallCollider.enabled = false;
        yield return new WaitForSeconds(1.5f);
        pullDown = true;
        yield return new WaitForSeconds(0.4f);
        s_Splash.PlaySound();
        yield return new WaitForSeconds(4.6f);
        Destroy(gameObject);
    }
}
