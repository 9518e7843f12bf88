/*
 * Trigger body that bobs around its starting local position and passes fireballs that hit it to
 * whichever challenge reference is set.
 */
using UnityEngine;

public class StalagRigidbodyCollider : MonoBehaviour {
	#region Variables
	public PlayerEvent_Stalag stalag;
	public ChallengeG09DemonCoach challengeG09;
	public ChallengeG10SuperDemon challengeG10;

	private Rigidbody rb;
	
	private Vector3 localPos;
	#endregion
	#region Methods
	void OnTriggerEnter (Collider other) {
		if (other.CompareTag ("PushAndKill")) {
			// The fireball component may sit on the collider's parent or on the collider itself;
			// challengeG09 checks the parent first.
			if (challengeG09 && other.transform.parent && other.transform.parent.GetComponent<FireBall>()) {
				challengeG09.FireBallStalagCollision(other.transform.parent.gameObject, stalag);
			} else if (challengeG09 && other.GetComponent<FireBall>()) {
				challengeG09.FireBallStalagCollision(other.gameObject, stalag);
			} else if (challengeG10 && other.GetComponent<FireBall>()) {
				// A big fireball is destroyed with its horizontal angle from world forward, spawns
				// a hit particle and pushes the stalag back with 50 units of damage along that
				// direction; a small one is just destroyed.
				if (other.GetComponent<FireBall>().big) {
					Vector3 dir = transform.position - other.transform.position;
					dir.y = 0;
					challengeG10.DestroyPersistentFireBall(other.gameObject, PriritixMath.FullAngleV3(new Vector3(0,0,1), dir), true, false);
					BallManager.ballManager.SpawnHitParticle(other.transform.position, other.transform.position + dir);
					stalag.TakeDamage(dir.normalized*50);
				} else {
					challengeG10.DestroyPersistentFireBall(other.gameObject, 0, false, false);
				}
			}
		}
	}
	// Use this for initialization
	void Start () {
		rb = GetComponent<Rigidbody>();
		// A negative sleep threshold keeps the rigidbody from ever sleeping while FixedUpdate
		// moves it through its transform.
		rb.sleepThreshold = -1.0f;
		localPos = transform.localPosition;
	}
	
	void FixedUpdate () {
		// Sin(Time.time) / 5 bobs the body up to 0.2 units above and below its start, with one
		// full cycle every 2π seconds.
		transform.localPosition = localPos + new Vector3(0.0f, Mathf.Sin(Time.time)/5.0f, 0.0f);
	}
	#endregion
}
