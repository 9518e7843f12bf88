using UnityEngine;

/// <summary>
/// A bench that live balls break: each "TakeDamage" a ball sends to a wall costs one health, and
/// at 0 the intact model gives way to the broken one and the collider goes. The level resets or
/// removes the benches between rounds.
/// </summary>
public class Breakable : MonoBehaviour {

	public int health = 3;
	public GameObject intactObj;
	public GameObject brokenObj;
	public SoundScript s_Break;

	private int currentHealth;
	private bool broken;
	private Vector3 startScale;

	void Awake () {
		currentHealth = health;
		startScale = transform.localScale;
	}

	void TakeDamage (Vector3 velocity) {
		if (broken)
			return;

		currentHealth--;
		if (currentHealth <= 0) {
			Break();
		}
	}

	void Break () {
		broken = true;
		GetComponent<Collider>().enabled = false;
		intactObj.SetActive(false);
		brokenObj.SetActive(true);
		s_Break.PlaySound(0, false);
	}

	public bool IsBroken () {
		return broken;
	}

	/// <summary>
	/// fast hides the bench at once; otherwise it shrinks away over half a second.
	/// </summary>
	public void RemoveBench (bool fast) {
		LeanTween.cancel(gameObject);
		if (fast) {
			gameObject.SetActive(false);
		}
		else {
			LeanTween.scale(gameObject, startScale * 0.01f, 0.5f).setEase(LeanTweenType.easeInOutCubic).setOnComplete(() => gameObject.SetActive(false));
		}
	}

	public void ResetBench () {
		// Switched on first, so Awake has stored the start scale on a bench that began inactive.
		gameObject.SetActive(true);
		LeanTween.cancel(gameObject);
		transform.localScale = startScale;

		broken = false;
		currentHealth = health;
		GetComponent<Collider>().enabled = true;
		intactObj.SetActive(true);
		brokenObj.SetActive(false);
	}
}
