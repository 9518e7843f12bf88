/*
 * Handles this player's push. A trigger press plays a punch and then searches briefly for the
 * nearest player or pushable object in a forward cone. A player it hits is marked as pushed along
 * this player's facing, and a pushable object gets its own Push call. FixedUpdate reads input and
 * timers, Push starts one of two coroutines, and pushChecking keeps two searches from running at
 * once. pushTimer is set when a search starts, and it drives the reload delay and the two
 * animation flags.
 */
using UnityEngine;
using System.Collections;
using Maverick;

public class PlayerPush : MonoBehaviour
{
    public PlayerMove playerMove;
    /// <summary>
    /// Time.time at the start of the latest push or dodge search.
    /// </summary>
    float pushTimer;
    public float pushReload;
    public int playerIndex = -1;
    public float pushThreshold = 5.0f;
    float pushAnimationTime = 0.3f;

    public bool stopAnimation;
    public bool pushing;
    /// <summary>
    /// Stays true 0.2 s longer than pushing, so it clears 0.5 s after the push starts.
    /// </summary>
    public bool publicPuching;

    bool pushChecking;
    /// <summary>
    /// Starts true, so a trigger already held when the component starts does not push. The trigger
    /// must drop below 0.5 before the next push can fire.
    /// </summary>
    bool release = true;

    void FixedUpdate()
    {
        // stopAnimation is only set once the punch coroutine ends. pushing therefore clears at the
        // later of that moment and 0.3 s after pushTimer.
        if (Time.time > pushTimer + pushAnimationTime && stopAnimation)
        {
            stopAnimation = false;
            pushing = false;
        }

        if(Time.time > pushTimer + pushAnimationTime + 0.2f && publicPuching)
        {
            publicPuching = false;
        }

        // Re-arms only after the trigger is released.
        if (release && playerMove.RT < 0.5f)
        {
            release = false;
        }

		// Example with pushReload 1: a push started at t=10 blocks the next one until t>11, and
		// until pushing has cleared.
		if (!pushing && Time.time > pushTimer + pushReload && playerMove.RT > 0.5f && !GameManager.gameManager.moveToStartPos && !playerMove.ragdoll && !playerMove.stunned && !release)
        {
            // The press is used up here even when dodging or holding the ball stops the push.
            release = true;
            if (!playerMove.dodging && !playerMove.playerShoot.hasBall)
            {
                Push(true);
            }
        }
    }

    /// <summary>
    /// withAnimation true runs the punch search. False runs the dodge search, which sets no
    /// animation flags. Calls made while a search is running are ignored.
    /// </summary>
    public void Push(bool withAnimation)
    {
        if (!pushChecking)
        {
            if (withAnimation)
            {
                pushing = true;
                publicPuching = true;

                StartCoroutine(PushPlayer());
            }
            else
            {
                StartCoroutine(DodgePlayer());
            }
        }
    }

    IEnumerator PushPlayer()
    {
        pushChecking = true;

        int checks = 0;

        playerMove.playerAnimator.StartPunch();
        pushTimer = Time.time;

        GameObject pushPlayer = FindClosestPlayer(pushThreshold, true);
        GameObject pushPushable = FindClosestPushable(pushThreshold, true);

        // One check plus up to three retries 0.125 s apart, so targets are looked for over roughly
        // 0.375 s.
        while (!pushPlayer && !pushPushable && checks < 3)
        {
            yield return new WaitForSeconds(0.125f);
            checks++;

            pushPlayer = FindClosestPlayer(pushThreshold, true);
            pushPushable = FindClosestPushable(pushThreshold, true);
        }

        yield return new WaitForEndOfFrame();

        playerMove.playerAnimator.StopPunch();
        stopAnimation = true;

        // One push can hit both a player and a pushable object. The miss sound plays only when
        // neither was found.
        if (pushPlayer || pushPushable)
        {
            if (pushPlayer)
            {
                playerMove.s_Push.PlaySound(0.15f, false);

                PlayerMove moving = pushPlayer.GetComponent<PlayerMove>();
                // A player that is already pushed, or has canBePushed false, is left alone,
                // although the push sound still plays.
                if (moving && !moving.pushed && moving.canBePushed)
                {
                    moving.pushed = true;
                    moving.pushedBy = playerMove;
                    // Only the horizontal parts of this player's facing are handed over as the
                    // push direction.
                    float pushX = playerMove.transform.forward.x;
                    float pushZ = playerMove.transform.forward.z;

                    moving.pushX = pushX;
                    moving.pushZ = pushZ;
                }
            }

            if (pushPushable && pushPushable.GetComponent<PushableObj>())
            {
                pushPushable.GetComponent<PushableObj>().Push(playerMove.transform.position, playerMove.transform.forward);
            }
        }
        else
        {
            playerMove.s_PushAir.PlaySound(0.15f, false);
        }


        pushChecking = false;
    }

    IEnumerator DodgePlayer()
    {
        pushChecking = true;

        int checks = 0;

        pushTimer = Time.time;
        GameObject pushPlayer = FindClosestPlayer(pushThreshold, true);

        // One check plus up to ten retries 0.05 s apart. The first check uses the forward cone,
        // while the retries accept any player in range regardless of direction.
        while (!pushPlayer && checks < 10)
        {
            yield return new WaitForSeconds(0.05f);
            checks++;

            pushPlayer = FindClosestPlayer(pushThreshold, false);
        }

        yield return new WaitForEndOfFrame();

        if (pushPlayer)
        {
            playerMove.s_Push.PlaySound(0.15f, false);

            if (pushPlayer)
            {
                PlayerMove moving = pushPlayer.GetComponent<PlayerMove>();
                // This path ignores canBePushed and does not set pushedBy.
                if (moving && !moving.pushed)
                {
                    moving.pushed = true;
                    float pushX = playerMove.transform.forward.x;
                    float pushZ = playerMove.transform.forward.z;

                    moving.pushX = pushX;
                    moving.pushZ = pushZ;
                }
            }
        }
        else
        {
            playerMove.s_PushAir.PlaySound(0.15f, false);
        }

        pushChecking = false;
    }

    /// <summary>
    /// The range limit is the pushThreshold field, measured on the XZ plane. Ragdolled characters
    /// and this player are skipped.
    /// </summary>
    GameObject FindClosestPlayer(float threshold, bool angle)
    {
        GameObject closestPlayer = null;

        float minDist = float.MaxValue;

        for (int i = 0; i < GameManager.gameManager.Characters.Count; i++)
        {
            if (GameManager.gameManager.Characters[i] && GameManager.gameManager.Characters[i] != playerMove && !GameManager.gameManager.Characters[i].ragdoll)
            {
                Vector2 playerOther = new Vector2(GameManager.gameManager.Characters[i].transform.position.x, GameManager.gameManager.Characters[i].transform.position.z);
                Vector2 playerMe = new Vector2(transform.position.x, transform.position.z);
				
                float dist = Vector2.Distance(playerOther, playerMe);

                if (angle)
                {
                    if (dist < minDist && dist < pushThreshold)
                    {
						// The cone's tip sits 1.5 units behind the player along forward, which
						// widens it close up. Example: a target 1 unit directly to the side is 90°
						// from the player but about 34° from the tip, so it is accepted.
						if (Vector2.Angle(playerOther - (playerMe - new Vector2(transform.forward.x, transform.forward.z) * 1.5f), new Vector2(transform.forward.x, transform.forward.z)) < 70)
                        {
                            minDist = dist;
                            closestPlayer = GameManager.gameManager.Characters[i].gameObject;
                        }
                    }
                }
                else
                {
                    if (dist < minDist && dist < pushThreshold)
                    {
                        minDist = dist;
                        closestPlayer = GameManager.gameManager.Characters[i].gameObject;
                    }
                }
            }
        }


        // Special characters are only searched when no regular character qualified. A regular
        // character in range therefore wins even if a special one is closer.
        if (closestPlayer)
        {
            return closestPlayer;
        }

        for (int i = 0; i < GameManager.gameManager.CharactersSpecial.Count; i++)
        {
            if (GameManager.gameManager.CharactersSpecial[i] && GameManager.gameManager.CharactersSpecial[i] != playerMove && !GameManager.gameManager.CharactersSpecial[i].ragdoll)
            {
                Vector2 playerOther = new Vector2(GameManager.gameManager.CharactersSpecial[i].transform.position.x, GameManager.gameManager.CharactersSpecial[i].transform.position.z);
                Vector2 playerMe = new Vector2(transform.position.x, transform.position.z);

                float dist = Vector2.Distance(playerOther, playerMe);

                if (angle)
                {
                    if (dist < minDist && dist < pushThreshold)
                    {
                        if (Vector2.Angle(playerOther - (playerMe - new Vector2(transform.forward.x, transform.forward.z) * 1.5f), new Vector2(transform.forward.x, transform.forward.z)) < 70)
                        {
                            minDist = dist;
                            closestPlayer = GameManager.gameManager.CharactersSpecial[i].gameObject;
                        }
                    }
                }
                else
                {
                    if (dist < minDist && dist < pushThreshold)
                    {
                        minDist = dist;
                        closestPlayer = GameManager.gameManager.CharactersSpecial[i].gameObject;
                    }
                }
            }
        }

        return closestPlayer;
    }

    /// <summary>
    /// Uses the same cone as players, but each object's range is pushThreshold times its
    /// thresholdMultiply. For example, 5 × 2 gives 10 units.
    /// </summary>
    GameObject FindClosestPushable(float threshold, bool angle)
    {
        GameObject closestPushable = null;

        float minDist = float.MaxValue;

        var PushableObjects = GameManager.gameManager.PushableObjects;
        for (int i = 0; i < PushableObjects.Count; i++)
        {
            if (PushableObjects[i])
            {
                Vector2 pushable = new Vector2(PushableObjects[i].transform.position.x, PushableObjects[i].transform.position.z);
                Vector2 player = new Vector2(transform.position.x, transform.position.z);

                float dist = Vector2.Distance(pushable, player);

                if (angle)
                {
                    if (dist < minDist && dist < pushThreshold * PushableObjects[i].thresholdMultiply)
                    {
                        if (Vector2.Angle(pushable - (player - new Vector2(transform.forward.x, transform.forward.z) * 1.5f), new Vector2(transform.forward.x, transform.forward.z)) < 70)
                        {
                            minDist = dist;
                            closestPushable = PushableObjects[i].gameObject;
                        }
                    }
                }
                else
                {
                    if (dist < minDist && dist < pushThreshold * PushableObjects[i].thresholdMultiply)
                    {
                        minDist = dist;
                        closestPushable = PushableObjects[i].gameObject;
                    }
                }
            }
        }

        return closestPushable;
    }
}
