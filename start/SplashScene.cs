using UnityEngine;

/// <summary>
/// Build index 0, the splash scene: the splash cards (a sprite with its caption as child 0), the
/// options and language for the "loading" text, and the music manager that lives on into the
/// main scene.
/// </summary>
public static class SplashScene
{
	public static void Build ()
	{
		Scene.AddOptions ();
		LoadScene load = Scene.Add<LoadScene> ("LoadScene");
		load.musicManager = Scene.AddMusic (Scene.Object ("MusicManager"));
		for (int i = 1; i <= 2; i++) {
			tk2dSprite card = Scene.Add<tk2dSprite> ("Splash" + i, load.transform);
			Scene.Add<tk2dTextMesh> ("Caption", card.transform).text = "Splash card " + i;
			load.splashScreens.Add (card);
		}
	}
}
