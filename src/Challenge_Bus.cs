/*
 * A bus obstacle that stays in place and reacts to whatever runs into it. Start begins its engine
 * sound and, at the end of that frame, switches its smoke on. FixedUpdate zeroes both velocities
 * every physics step, so collisions never move it. OnCollisionEnter plays the horn and a text for
 * players, ends swan events and plays a sound for fast balls.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Rewired;
public class Challenge_Bus : MonoBehaviour {
    private GameInstance gameInstance;
    public BoxCollider busFront;
    public SoundScript s_Bus;
    public SoundScript s_Horn;
    public SoundScript s_HitByBall;
    public ParticleSystem particle1;
    public ParticleSystem particle2;
    public Transform pathAvoid2;

    void Start() 
	{
        gameInstance = transform.root.gameObject.GetComponent<GameInstance>();
        s_Bus.PlaySound(0, false);
        StartCoroutine(EnableSmoke(true));
    }

    IEnumerator EnableSmoke(bool active)
    {
        yield return new WaitForEndOfFrame();
        particle1.enableEmission = active;
        particle2.enableEmission = active;
    }

    void FixedUpdate()
    {
        GetComponent<Rigidbody>().velocity = Vector3.zero;
        GetComponent<Rigidbody>().angularVelocity = Vector3.zero;
    }

    void OnCollisionEnter(Collision collision)
    {
        if (collision.gameObject.tag == "Player")
        {
            s_Horn.PlaySound(0, false);
            GameManager.gameManager.textmanager.SpawnSmallText(collision.gameObject.transform.position, LanguageManager.languageManager.l.l2Bus);

            // This applies only outside a challenge. A hooked player counts when one of its hooks
            // comes from a fishing rod whose sender is not AI, and that sets achievement 45.
            if (GameManager.gameManager.challengeManager.currentChallenge == null)
            {
                PlayerMove gc = collision.gameObject.GetComponent<PlayerMove>();
                if (gc.inHook)
                {
                    for (int x = 0; x < gc.hookList.Count; x++)
                    {
                        if (gc.hookList[x])
                        {
                            if (gc.hookList[x].GetComponent<PlayerEvent_Fishingrod>())
                            {
                                if (!gc.hookList[x].GetComponent<PlayerEvent_Fishingrod>().sender.IsAI)
                                {
                                    AchievementManager.achievementManager.SetAchievement(45);
                                }
                            }
                        }
                    }
                }
            }
        }
        if(collision.gameObject.transform.parent && collision.gameObject.transform.parent.GetComponent<PlayerEvent_Swan>())
        {
            s_Horn.PlaySound(0, false);
            // A swan inside the front box gets a zero vector and the bus object. Any other swan
            // hit gets the bus position and null.
            if (busFront.bounds.Contains(collision.gameObject.transform.position))
            {
                collision.gameObject.transform.parent.GetComponent<PlayerEvent_Swan>().EndChallenge(Vector3.zero, gameObject);
            }
            else
            {
                collision.gameObject.transform.parent.GetComponent<PlayerEvent_Swan>().EndChallenge(transform.position, null);
            }
			
            
        }
        // Only balls faster than 25 play the hit sound.
        if (collision.gameObject.tag == "Ball" && collision.gameObject.GetComponent<BallInfo>().GetSpeed() > 25)
        {
            s_HitByBall.PlaySound(0, false);
        }
    }
}
