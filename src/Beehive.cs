using UnityEngine;

/// <summary>
/// A hive hanging on the roundabout. It stays idle until the level picks it to drop: Activate
/// hands it to physics and switches on its pickup, so once down it can be picked up as a
/// beehive ball (the pickup's BallGraphics destroys the hive).
/// </summary>
public class Beehive : MonoBehaviour {

	public GameObject pickup;

	public void Activate () {
		// Gravity and the launch come from the level a moment later.
		GetComponent<Rigidbody>().isKinematic = false;
		pickup.SetActive(true);
	}
}
