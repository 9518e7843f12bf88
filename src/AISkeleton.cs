/*
 * Makes a skeleton guard the devil while protectDevil is set. A coroutine refreshes this
 * skeleton's index and the skeleton count every 0.3 to 1 seconds. Each physics step, the skeleton
 * either leaves the normal AI to chase or hold a ball, or takes over movement. It pushes any
 * standing challengee near its guard point, or else holds a ring spot around the devil that is
 * spread by index and count, while aiming at the chosen enemy.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class AISkeleton : AIExtension
{

    public ChallengeG08Devil challenge;

    public bool protectDevil;

    public PlayerMove devil;

    private int skeletonindex;

    private int skeletonCount;

    private bool dodgeing;

    private float protectDistance = 5f;

    private Transform _transform;

    private bool goingForBall;

    public override void StartExtension()
    {
        base.StartExtension();
        // Each skeleton guards at its own random distance, between 4 and 10 units.
        protectDistance = Random.Range(4f, 10f);
        StartCoroutine(ReEvaluateIndex());
        _transform = transform;
        aiScript.GetComponent<SphereCollider>().radius *= 0.8f;
    }

    private IEnumerator Dodge()
    {
        dodgeing = true;
        float timer = 0;
        while (timer < 0.3f)
        {
            // Holds leftTrigger at -1 each frame for 0.3 seconds, then releases it.
            yield return 0;
            playerMove.AIscript.leftTrigger = -1;
            timer += Time.deltaTime;
        }
        playerMove.AIscript.leftTrigger = 0;
        dodgeing = false;
    }

    private IEnumerator ReEvaluateIndex()
    {
        while (true)
        {
            skeletonindex = challenge.skeletons.IndexOf(playerMove);
            skeletonCount = challenge.skeletons.Count;
            yield return new WaitForSeconds(Random.Range(0.3f, 1f));
        }
    }

    public override void FixedUpdateExtension()
    {
        base.FixedUpdateExtension();
        if (protectDevil)
        {
            // Returns control to the normal AI while catching, while holding a ball, or, after the
            // start, when no one is set as challenge.goingForBall and a ball is near.
            if (aiScript.currentAIReaction == AIScript.AIReaction.CatchBall || playerMove.playerShoot.hasBall ||
               !GameManager.gameManager.starting && challenge.goingForBall == null && aiScript.nearBalls.Count  > 0)
            {
                goingForBall = true;
                aiScript.currentStoryOverride = AIScript.StoryOverride.NONE;
            }
            else
            {
                if (goingForBall)
                {
                    goingForBall = false;
                    challenge.goingForBall = null;
                }
                aiScript.currentStoryOverride = AIScript.StoryOverride.OVERRIDE;
                var diff = _transform.position - devil.transform.position;

                for (int i = 0; i < challenge.challengee.Count; ++i)
                {
                    if (!challenge.challengee[i].ragdoll)
                    {

                        // This point lies half the guard distance from the devil, toward this
                        // skeleton; a challengee within about 6.3 units of it (squared 40) is
                        // pushed, which ends the step.
                        var p = challenge.challengee[i].transform.position -
                                        (devil.transform.position + diff.normalized * protectDistance / 2);
                        if (p.sqrMagnitude < 40f)
                        {
                            aiScript.PushTarget(challenge.challengee[i], default(Vector3), false);
                            return;
                        }
                    }
                }
                // Falls back to the first challengee when the devil has no last hit player. Any
                // live enemy holding a ball takes precedence, and the last such one in the list
                // wins.
                PlayerMove myEnemy = devil.AIscript.lastHitPlayer;

                if (myEnemy == null)
                {
                    myEnemy = challenge.challengee[0];
                }

                for (int i = 0; i < aiScript.enemies.Count; ++i)
                {
                    if (aiScript.enemies[i] && !aiScript.enemies[i].ragdoll && aiScript.enemies[i].playerShoot.hasBall)
                    {
                        myEnemy = aiScript.enemies[i];
                    }
                }

                if (myEnemy)
                {
                    Vector3 protectDiff = (myEnemy.transform.position - devil.transform.position).normalized*(GameManager.gameManager.starting ? 4 : protectDistance);

                    if (devil.playerShoot.hasBall)
                    {
                        protectDiff = devil.transform.forward * protectDistance*2;
                        if (skeletonCount != 0)
                        {
                            // While the devil holds the ball, the offset is doubled along its
                            // facing and turned by 90 + index*180/count degrees using integer
                            // division; with 2 skeletons this gives 90 and 180.
                            protectDiff = Quaternion.Euler(new Vector3(0, 90 + skeletonindex*180 / skeletonCount, 0))*protectDiff;
                        }
                        else
                        {
                            protectDiff = Quaternion.Euler(new Vector3(0, 90, 0))*protectDiff;
                        }

                        // Dodges when the devil's shot power is above 0.1 and this skeleton is
                        // within 20 degrees of the devil's facing.
                        if (!dodgeing && devil.playerShoot.GetShotPower() > 0.1f && Vector3.Angle(base.transform.position - devil.transform.position, devil.transform.forward) < 20)
                        {
                            StartCoroutine(Dodge());
                        }
                    }
                    else if (skeletonCount != 0)
                    {
                        // Without the ball, skeletons spread evenly: with 4 of them, index 2 turns
                        // the offset 180 degrees.
                        protectDiff = Quaternion.Euler(new Vector3(0, skeletonindex*360/skeletonCount, 0))*protectDiff;
                    }
                    
                    Vector3 pos = devil.transform.position + protectDiff;
                    float moveDist = aiScript.MoveToPosition(pos, .1f, false);
                    // Scales the stick down within 3 units so the skeleton slows on arrival; at
                    // 1.5 units it moves at half strength.
                    if (moveDist < 3)
                    {
                        aiScript.leftStick *= moveDist / 3;
                    }
                    aiScript.rightStick = aiScript.GetDirection2D(myEnemy.transform.position);
                }
            }
        }
    }
}
