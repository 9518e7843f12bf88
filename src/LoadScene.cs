using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class LoadScene : MonoBehaviour
{

	void Awake ()
	{
		// Runs a collection before the splash, so the load that follows does not start with
		// leftover garbage.
		System.GC.Collect ();

		//Fade all the splash sprites into alpha
		Color c = Color.white;
		c.a = 0;

		for (int i = 0; i < splashScreens.Count; i++) {
			//Set the color
			splashScreens [i].color = c;
			//Set the text color
			splashScreens [i].transform.GetChild (0).GetComponent<tk2dTextMesh> ().color = c;
		}
	}

	void Start ()
	{
		//Play fullscreen video
		Handheld.PlayFullScreenMovie ("nvidia.mp4", Color.black, FullScreenMovieControlMode.Hidden);
		StartCoroutine (FadeOutAndIn ());
	}

	/// <summary>
	/// Code that fades a single splashscreen in, waits for a period and then fades back out.
	/// </summary>
	/// <returns>The splash screen.</returns>
	/// <param name="sprite">Sprite.</param>
	IEnumerator FadeSplashScreen (tk2dSprite sprite)
	{
		tk2dTextMesh textMesh = sprite.transform.GetChild (0).GetComponent<tk2dTextMesh> ();
		Color c = Color.white;
		
		//Fade in
		for (float f = 0; f < fadein; f += Time.deltaTime) {
			float a = Mathf.Clamp01 (f / fadein);
			c.a = a;
			sprite.color = c;
			// The text fades on its own colour, textColor; only the alpha changes, so its RGB
			// stays as set in the inspector.
			textColor.a = a;
			textMesh.color = textColor;
			yield return 0;
		}
		
		//Make sure its faded in
		c.a = 1;
		sprite.color = c;
		
		textColor.a = 1;
		textMesh.color = textColor;
		
		//Wait for a period of time
		yield return new WaitForSeconds (1.8f);
		
		//Fade out
		for (float f = 0; f < fadein; f += Time.deltaTime) {
			float a = Mathf.Clamp01 (1 - f / fadein);
			c.a = a;
			sprite.color = c;
			textColor.a = a;
			textMesh.color = textColor;
			yield return 0;
		}
		
		//Make sure its faded out
		c.a = 0;
		sprite.color = c;

		textColor.a = 0;
		textMesh.color = textColor;

	}

	/// <summary>
	/// Coroutine shows the splash screens, loads the main menu in the background,
	/// then fades out the screen and activates it.
	/// </summary>
	IEnumerator FadeOutAndIn ()
	{
		//Fetch the async operation
		AsyncOperation async = new AsyncOperation ();

		//Wait for logos
		yield return new WaitForSeconds (2.5f);

		for (int i = 0; i < splashScreens.Count; i++) {
			//Fade in/out all but the last one
			if (i != splashScreens.Count - 1) {
				yield return StartCoroutine (FadeSplashScreen (splashScreens [i]));
				yield return new WaitForSeconds (0.3f);
			} else {
				//Just fade the last one
				StartCoroutine (FadeSplashScreen (splashScreens [i]));
				yield return new WaitForSeconds (2.3f);
			}

			//Load the scene over at the time at the second card
			if (i == 1) {

				//Start loading but dont activate
				async = Application.LoadLevelAsync (2);
				// The loaded scene is held back from activating until the mask and the loading
				// text have had time to animate.
				async.allowSceneActivation = false;
				async.priority = 0;
			}
		}

		StartCoroutine ("ChangeLevelMusic");

		//Scale off of the screen.
		LeanTween.scale (mask, Vector3.zero, 0.8f).setIgnoreTimeScale (true).setEase (LeanTweenType.easeInOutCubic);

		//Spawn a loading text that matches the color and eases down at the same time as the mask/

		List<GameObject> texts = new List<GameObject> ();
		yield return new WaitForSeconds (0.4f);

		texts.Add (text3DManager.SpawnText3D (LanguageManager.languageManager.l.loading, changeLevelColor, new Vector3 (75, 37, 0), 0, 1, Text3DManager.Text3DAlign.Right, true));
		texts [0].transform.localScale = new Vector3 (texts [0].transform.localScale.x, texts [0].transform.localScale.y, 0.05f); 

		yield return new WaitForSeconds (0.5f);

		//Load the game
		async.allowSceneActivation = true;
	}

	/// <summary>
	/// Updates the music visuals and pulses the renderers with them
	/// while the game is loading.
	/// </summary>
	/// <returns>The level music.</returns>
	IEnumerator ChangeLevelMusic ()
	{
		while (true) {
			//Update music sequence

			if (musicManager) {
				musicManager.UpdateVisuals ();	
			}
				
			//For every renderer, use the visual element
			for (int i = 0; i < changeLevelRenders.Count; i++) {
				if (musicManager) {
					// Renderers take turns using the six visual channels; the weight is scaled by
					// 16 to reach the blend-shape range.
					changeLevelRenders [i].SetBlendShapeWeight (0, musicManager.visualSix [i % 6] * 16);
				}
			}
			yield return 0;
		}
	
	}

	/// <summary>
	/// Current precentage of the game that is loaded.
	/// </summary>
	public float percentageLoaded;

	/// <summary>
	/// The mask object, used to cover the entire screen.
	/// </summary>
	public GameObject mask;

	/// <summary>
	/// Used to spawn text, used in this script to spawn the "loading" text.
	/// </summary>
	public Text3DManager text3DManager;

	/// <summary>
	/// A list of splash screens cards that will ease in and out.
	/// </summary>
	public List<tk2dSprite> splashScreens = new List<tk2dSprite>();

	/// <summary>
	/// How long the splash screens will be given to fade in and out.
	/// This two is the same and called at the same time.
	/// </summary>
	float fadein = 0.5f, fadeout = 0.5f;

	/// <summary>
	/// The color of the text3d effect.
	/// </summary>
	public Color changeLevelColor;

	/// <summary>
	/// The color of the loading text.
	/// </summary>
	public Color textColor;

	/// <summary>
	/// A list of renders on the objects that react with the light
	/// to animate and pulsate.
	/// </summary>
	public List<SkinnedMeshRenderer> changeLevelRenders = new List<SkinnedMeshRenderer>();

	/// <summary>
	/// Change level music sequence that will play while the music is loading.
	/// </summary>
	public MusicManager musicManager;
}
