/*
 * Turns a falling brimstone ball into its landed state once it drops below y = 1: emission stops
 * on the in-air particles and their first two children, the ground object appears, and the fall
 * sound plays if set.
 */
using UnityEngine;

public class BrimstoneBall : MonoBehaviour {

	public GameObject	brimstoneInAir;
	public GameObject	brimstoneOnGround;

	public SoundScript s_Fall;

	void Start () {
	
	}
	
	void Update () {
		if (gameObject.transform.position.y < 1.0f) {
			BrimstoneBallLand();
		}
	}
	
	public void BrimstoneBallLand () {
		brimstoneInAir.GetComponent<ParticleSystem>().enableEmission = false;
		brimstoneInAir.transform.GetChild(0).GetComponent<ParticleSystem>().emissionRate = 0.0f;
		brimstoneInAir.transform.GetChild(1).GetComponent<ParticleSystem>().emissionRate = 0.0f;
		brimstoneOnGround.SetActive(true);
		if (s_Fall != null) {
			s_Fall.PlaySound(0.0f, false);
		}
	}
	
	public void DisableSmoke () {
		brimstoneOnGround.transform.GetChild(0).GetComponent<ParticleSystem>().enableEmission = false;
	}
	
}
