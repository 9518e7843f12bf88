using UnityEngine;

/// <summary>
/// Hit area of the cart; it forwards hits to PoelsevognScript and does not count health itself.
/// </summary>
public class PoelsevognCollider : MonoBehaviour
{
	public PoelsevognScript poelsevognScript;	// Reference to PoelsevognScript, this is the part of the vogn that can take hits
	
	void OnCollisionEnter (Collision collision)
	{
		if (collision.gameObject.CompareTag ("Challenge")) {	// active if player has pickup
			// The direction from hitter to cart sets which way the cart tilts, though Destroy ends
			// the cart in one hit anyway.
			poelsevognScript.Destroy (transform.position - collision.transform.position);

			// The achievement is only given when the thrower is a human player, not an AI.
			if (collision.gameObject.GetComponent <PlayerEvent_Boner>() && collision.gameObject.GetComponent<PlayerEvent_Boner>().gameInstance.sender && !collision.gameObject.GetComponent<PlayerEvent_Boner>().gameInstance.sender.GetComponent<PlayerMove>().IsAI) {
				AchievementManager.achievementManager.SetAchievement (37);
			}


		} else if (collision.gameObject.CompareTag ("Streaker")) {		// stop challenge when streaker hits the vogn
			// Sent to the streaker's parent; DontRequireReceiver stops an error when nothing
			// handles it.
			collision.transform.parent.BroadcastMessage ("EndChallenge", false, SendMessageOptions.DontRequireReceiver);
		}
	}
}
