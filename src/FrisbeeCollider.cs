/*
 * Routes frisbee collisions. A BeachBall-tagged ball is pushed and damaged and counts as a hit.
 * Another FrisbeeCollider counts as a hit, and a Wall-tagged object with PlayerEvent_Stalag calls
 * HitPlayer(false, true). TakeDamage ignores its vector and forwards to FrisbeeTakeDamage.
 */
using UnityEngine;

public class FrisbeeCollider : MonoBehaviour {

    public PlayerEvent_Frisbee firsbee;

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}

    /// <summary>
    /// Only the beach ball branch is limited to one hit per 0.1 seconds, so a burst of contacts
    /// counts once.
    /// </summary>
    private float lastHit = 0;
    void OnCollisionEnter(Collision collision)
    {
        if (collision.collider.gameObject.CompareTag("BeachBall") && Time.time > lastHit + 0.1f)
        {
            // The push direction runs from the frisbee to the ball and is not normalized.
            collision.collider.gameObject.GetComponent<BeachBall>().Push(transform.position, collision.collider.transform.position-transform.position);
            collision.collider.gameObject.GetComponent<BeachBall>().TakeDamage();
            firsbee.HitPlayer();
            lastHit = Time.time;
        }
        else if (collision.collider.gameObject.GetComponent<FrisbeeCollider>())
        {
            firsbee.HitPlayer();
        }
        else if (collision.collider.gameObject.CompareTag("Wall") && collision.collider.gameObject.GetComponent<PlayerEvent_Stalag>())
        {
            firsbee.HitPlayer(false,true);
        }
    }

    public void TakeDamage(Vector3 v)
    {
        firsbee.FrisbeeTakeDamage();
    }
}
