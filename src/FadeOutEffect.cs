using UnityEngine;
using System.Collections;

/// <summary>
/// An effect left behind by its owner (feathers, a hose splash): fades its renderers out over
/// fadeTime and then destroys itself.
/// </summary>
public class FadeOutEffect : MonoBehaviour {

	public float fadeTime = 2f;

	/// <summary>
	/// Starts the fade from full, stopping one already running.
	/// </summary>
	public void ResetObj () {
		StopCoroutine("FadeOut");
		StartCoroutine("FadeOut");
	}

	IEnumerator FadeOut () {
		Renderer[] renders = GetComponentsInChildren<Renderer>();
		float t = 0f;
		while (t < fadeTime) {
			float alpha = 1f - t / fadeTime;
			for (int i = 0; i < renders.Length; i++) {
				Color c = renders[i].material.color;
				c.a = alpha;
				renders[i].material.color = c;
			}
			yield return 0;
			t += Time.deltaTime;
		}
		Destroy(gameObject);
	}
}
