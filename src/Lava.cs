/*
 * Clears the child fire particles on every enable after Start has found them.
 */
using UnityEngine;

public class Lava : MonoBehaviour {
	
	ParticleSystem fireParticle;
	
	void Start () {
		fireParticle = GetComponentInChildren<ParticleSystem>();
	}
	
	void FixedUpdate () {
	}
	
	void OnEnable () {
		if (fireParticle) {
			fireParticle.Clear();
		}
	}
}
