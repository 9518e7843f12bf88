using UnityEngine;
using System.Collections;

/// <summary>
/// A hit or splash effect: plays its particles and animation, then goes back to the pool after
/// lifeTime. Callers tint graphics to the colour of what hit.
/// </summary>
public class BallHitScript : MonoBehaviour {

	public Renderer graphics;
	public float lifeTime = 1f;

	/// <summary>
	/// Sent by the pool when the effect is handed out.
	/// </summary>
	void ResetObj () {
		StartUp();
	}

	public void StartUp () {
		ParticleSystem[] systems = GetComponentsInChildren<ParticleSystem>();
		for (int i = 0; i < systems.Length; i++) {
			systems[i].Clear();
			systems[i].Play();
		}
		Animation anim = GetComponent<Animation>();
		if (anim) {
			anim.Play();
		}

		StopCoroutine("Despawn");
		StartCoroutine("Despawn");
	}

	/// <summary>
	/// An effect that is not from the pool, like the whale's land blast, is only switched off.
	/// </summary>
	IEnumerator Despawn () {
		yield return new WaitForSeconds(lifeTime);
		ObjectPool.instance.PoolObject(gameObject);
	}
}
