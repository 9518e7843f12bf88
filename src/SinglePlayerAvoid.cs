/*
 * Destroys itself once either player is gone. While fromPlayer is the single-player player,
 * toPlayer is not ragdolled and the round is running, the children span the gap between them.
 * Otherwise the children are parked at (1000, 1000, 1000).
 */
using UnityEngine;

// Spreads the children along the line from one player to another.
public class SinglePlayerAvoid : MonoBehaviour {

	public PlayerMove fromPlayer;
	public PlayerMove toPlayer;

	void Update () {
		if (fromPlayer == null || toPlayer == null) {
			Destroy(gameObject);
			return;
		}
		if (!toPlayer.ragdoll && GameManager.gameManager.singlePlayerPlayer == fromPlayer && !GameManager.gameManager.roundEnded && !GameManager.gameManager.starting) {
			// Child i sits at fraction i/(count-1) of the way: with three children, they land at
			// fromPlayer, midway and toPlayer.
			for (int i = 0; i < transform.childCount; i++) {
				Transform child = transform.GetChild(i);
				// Linear interpolate.
				child.position = fromPlayer.transform.position + (toPlayer.transform.position - fromPlayer.transform.position) * i/(transform.childCount - 1);
			}
		}
		else {
			for (int i = 0; i < transform.childCount; i++) {
				Transform child = transform.GetChild(i);
				child.position = Vector3.one * 1000;
			}
		}
	}
}
