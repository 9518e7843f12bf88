using UnityEngine;

public class TridentMeleeHit : MonoBehaviour {

	public SoundScript s_ImpactSound;

	// Use this for initialization
	void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
	
	}

	/// <summary>
	/// Plays the impact sound only on touching an object tagged Player, once per entry.
	/// </summary>
	void OnTriggerEnter (Collider other) {
		if (other.gameObject.CompareTag ("Player")) {
			s_ImpactSound.PlaySound(0.0f, false);
		}
	}
}
