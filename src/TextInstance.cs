/*
 * Shows a floating label that stays over a world point while a separate text camera draws it, as a
 * colored "White" text mesh over a "Black" shadow mesh. InstantiateText places a pooled object,
 * tweens it up from a tenth scale and sets its text and color. When fading is asked for, it starts
 * MoveUp to drift the anchor upward and PopIn to shrink the label and hand it to ObjectPool.
 * ResetObj restores scale and layer 26 for reuse.
 */
using UnityEngine;
using System.Collections;

public class TextInstance : MonoBehaviour {

	public Color textColor;
	
	public bool flashing;	
	public bool fade = true;
	public tk2dTextMesh white;
	public tk2dTextMesh shadow;
	private Vector3 startPosition;
	private Camera textCamera;
	private Camera mainCamera;


	/// <summary>
	/// Caches the children's layer so SetLayer can skip work when the layer has not changed.
	/// </summary>
	int currentLayer = 26;
	
	public void ResetObj () {
		transform.localScale = Vector3.one;
		if (currentLayer != 26) {	
			SetLayer (26);
		}
	}
	
	public void SetLayer (int layer) {
		if (currentLayer != layer) {	
			// Only the direct children get the layer; the object itself keeps its own.
			for (int i = 0; i < transform.childCount; i++) {
				transform.GetChild(i).gameObject.layer = layer;
			}
			currentLayer = layer;
		}
	}
	
	public void UpdateText(string text) {
		// Finds the meshes by child name on first use; Commit then rebuilds each mesh with the new
		// string.
		if (white == null || shadow == null) {
			white = transform.FindChild("White").GetComponent<tk2dTextMesh>();
			shadow = transform.FindChild("Black").GetComponent<tk2dTextMesh>();
		}
		white.text = text;
		white.Commit();
		shadow.text = text;
		shadow.Commit();		
	}
	
	void SkrewText () {
		Mesh mesh = white.GetComponent<MeshFilter>().mesh;
		Vector3[] vertices = new Vector3[mesh.vertexCount];
		int i = 0;
		// The counter runs 0, 1, -2, -1 and then repeats, so the first two vertices of every four
		// move 1.5 units in x, which slants each glyph quad.
		for(int z = 0; z < mesh.vertexCount; z++) {
			vertices[z] = mesh.vertices[z];
			if (i >= 0) {
				vertices[z] += new Vector3(1.5f, 0, 0);
			}
			i++;
			if (i > 1) {
					i-= 4;
			}
		}
		white.GetComponent<MeshFilter>().mesh.vertices = vertices;
		shadow.GetComponent<MeshFilter>().mesh.vertices = vertices;
	}
	
	public void InstantiateText (string _text, Color _color, float _fadeTime, bool _flashing, bool _fade, float _fadeDelay, bool _regularText, Camera _mainCamra, Camera _textCamera, Vector3 _startPosition, bool rotate) {
		// Pops in to the scale the caller gave (one as pooled, smaller for tips).
		Vector3 scale = transform.localScale;
		textCamera = _textCamera;
		mainCamera = _mainCamra;
		startPosition = _startPosition;
		// Projects the world anchor to screen space through the main camera, then back into world
		// space through the text camera, so the label sits over that point.
		Vector3 screenPos = mainCamera.WorldToScreenPoint(startPosition);
		Vector3 textPos = textCamera.ScreenToWorldPoint(screenPos);
		transform.position = textPos;
		transform.parent = textCamera.transform;
		transform.localEulerAngles = new Vector3(0, 0, rotate ? Random.Range(-10.0f, 10.0f) : 0);
		// After parenting, forward is the camera's forward, so this moves the label 10 units
		// toward the text camera.
		transform.position -= transform.forward*10;
		transform.localScale = new Vector3(0.1f, 0.1f, 0.1f);
		LeanTween.scale(gameObject, scale, 0.25f).setIgnoreTimeScale(true).setEase(LeanTweenType.easeSpring);

		textColor = _color;
		UpdateText(_text);

		white.color = _color;
		white.GetComponent<Renderer>().enabled = true;
		shadow.GetComponent<Renderer>().enabled = true;
		if (_fade)
		{
			StartCoroutine(MoveUp ());
			StartCoroutine(PopIn(_fadeTime, _fadeDelay));
		}
	}
	
	IEnumerator FadeOut (float _fadeTime, float _fadeDelay) {
		yield return new WaitForSeconds(_fadeDelay);
	
		float fadeTime = _fadeTime;
		Color c1 = white.color;
		Color c2 = shadow.color;
		float changeColor = 0.85f;
		bool isWhite = false;
		float fadeTimer = 0;
		while (fadeTimer < fadeTime) {
			if (flashing) {
				if (fadeTimer > changeColor) {
					changeColor += 0.85f;
					float old_alpha = c1.a;
					if (isWhite) {
						c1 = textColor;
					} else {
						c1 = Color.white;
					}
					c1.a = old_alpha;
					isWhite = !isWhite;
				}
			}
			startPosition += new Vector3(0.0f, 5.0f, 0.0f) * Time.deltaTime;
			Vector3 screenPos = mainCamera.WorldToScreenPoint(startPosition);
			Vector3 textPos = textCamera.ScreenToWorldPoint(screenPos);
			transform.position = textPos;
			// Alpha stays 1 for the first half and then falls linearly; at 75% of the fade time it
			// is 2*(1-0.75) = 0.5.
			float alpha = Mathf.Clamp01(2*(1-fadeTimer/fadeTime));
			c1.a = alpha;
			// The shadow is kept 0.2 more transparent than the text.
			c2.a = alpha-0.2f;
			white.color = c1;
			shadow.color = c2;
			yield return 0;
			fadeTimer += Time.deltaTime;
		}
		white.GetComponent<Renderer>().enabled = false;
		shadow.GetComponent<Renderer>().enabled = false;
		transform.parent = null;
		ObjectPool.instance.PoolObject(gameObject);
	}

	IEnumerator PopIn(float _fadeTime, float _fadeDelay)
	{
		// Starts the 0.25 s shrink early so that it ends exactly at delay plus fade time.
		yield return new WaitForSeconds(_fadeDelay + _fadeTime - 0.25f);

		LeanTween.scale(gameObject, new Vector3(0.01f, 0.01f, 0.01f), 0.25f).setIgnoreTimeScale(true).setEase(LeanTweenType.easeInExpo);
		// Waits in real time to match the tween, which ignores time scale.
		float pauseEndTime = Time.realtimeSinceStartup + 0.25f;

		while (Time.realtimeSinceStartup < pauseEndTime)
		{
			yield return 0;
		}
		white.GetComponent<Renderer>().enabled = false;
		shadow.GetComponent<Renderer>().enabled = false;
		transform.parent = null;
		ObjectPool.instance.PoolObject(gameObject);
	}

	IEnumerator MoveUp()
	{
		while (true)
		{
			startPosition += new Vector3(0.0f, 5.0f, 0.0f) * Time.deltaTime;
			Vector3 screenPos = mainCamera.WorldToScreenPoint(startPosition);
			Vector3 textPos = textCamera.ScreenToWorldPoint(screenPos);
			// Re-applies the 10-unit offset each frame, because the projected position does not
			// include it.
			transform.position = textPos - transform.forward*10;
			yield return 0;
		}
	}
}
