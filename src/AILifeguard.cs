/*
 * Drives a lifeguard to the beach toy and punches it when close. For half a second after being
 * pushed, each physics step zeroes its stick input. Otherwise, while canRunEverywere is set, it
 * runs toward the arena centre. Once that flag is off, it steers to the toy and, within a squared
 * distance of 10, starts a PushToy coroutine, with only one running at a time.
 */
using UnityEngine;
using System.Collections;

public class AILifeguard : AIExtension {

    ChallengeG05Beachtoy challenge;
    bool hasBeachToy;

    public GameObject doubleHit;

    public float baseSpeed;

    int randomPush;

    bool pushing;

    /// <summary>
    /// Time of the last push; starting at -10 lets the first steps act at once.
    /// </summary>
    float wait = -10f;

    public override void StartExtension()
    {
        base.StartExtension();
        challenge = (GameManager.gameManager.challengeManager.currentChallenge as ChallengeG05Beachtoy);
        randomPush = Random.Range(0,2);
    }

    public override void FixedUpdateExtension()
    {
        base.FixedUpdateExtension();
        if(playerMove.pushed)
        {
            wait = Time.time;
        }
        if(Time.time > wait + .5f)
        {
            float distance = (transform.position - challenge.beachToy.transform.position).sqrMagnitude;
            TryPush(distance);
        }
        else
        {
            aiScript.leftStick = Vector2.zero;
        }
    }

    void TryPush(float distance)
    {
        if (playerMove.canRunEverywere)
        {
            aiScript.leftStick = aiScript.GetDirection2D(Vector3.zero);
            // This is a squared distance from the world origin, so the free run ends within about
            // 26.5 units of it.
            if(transform.position.sqrMagnitude < 700)
            {
                playerMove.canRunEverywere = false;
                aiScript.OverrideLastDirection();
            }
        }
        else
        {
            aiScript.MoveToPosition(challenge.beachToy.transform.position, 3f, false);
            if (distance < 10)
            {
                if (!pushing)
                {
                    StartCoroutine(PushToy());
                }
            }
        }
    }

    IEnumerator PushToy()
    {
        pushing = true;
        playerMove.playerAnimator.StartPunch();
        yield return new WaitForSeconds(1f);
        playerMove.playerAnimator.StopPunch();
        // Rechecks the range after the one-second punch, and skips the push if the lifeguard was
        // knocked into ragdoll in the meantime.
        if ((transform.position - challenge.beachToy.transform.position).sqrMagnitude < 10f && !playerMove.ragdoll)
        {
            yield return new WaitForSeconds(.1f);

            challenge.PushToy();
            yield return new WaitForSeconds(1f);
        }
        pushing = false;
    }
}
