/*
 * A fireball in a coach challenge. A ball that hits it before touching the floor removes it,
 * reporting to challenge09 if set, otherwise to challenge10.
 */
using UnityEngine;

public class CoachFireball : MonoBehaviour {

    public ChallengeG09DemonCoach challenge09;
    public ChallengeG10SuperDemon challenge10;

    void OnCollisionEnter(Collision collision) {
        if(collision.gameObject.CompareTag("Ball") && !collision.gameObject.GetComponent<BallScript>().hitFloor) {
            if(challenge09) {
                challenge09.DestroyMine(transform.parent.gameObject, collision.gameObject.GetComponent<BallScript>());
            } else if(challenge10) {
                challenge10.DestroyPersistentFireBall(transform.parent.gameObject, 0f, false, true);
            }
        }
    }
}
