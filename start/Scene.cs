using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Shapes the scene builders repeat: an object carrying a script, a prefab (kept under an inactive
/// holder, so its scripts wake only in the copies Instantiate makes), and sound clips.
/// </summary>
public static class Scene
{
	static GameObject prefabs;

	public static GameObject Object (string name, Transform parent = null)
	{
		GameObject go = new GameObject (name);
		if (parent != null)
			go.transform.parent = parent;
		return go;
	}

	public static T Add<T> (string name, Transform parent = null) where T : Component
	{
		return Object (name, parent).AddComponent<T> ();
	}

	public static GameObject Prefab (string name)
	{
		if (!prefabs) {
			prefabs = new GameObject ("Prefabs");
			prefabs.SetActive (false);
		}
		return Object (name, prefabs.transform);
	}

	public static T Prefab<T> (string name) where T : Component
	{
		return Prefab (name).AddComponent<T> ();
	}

	/// <summary>
	/// Clips of half a minute: music that plays on, sounds that are heard for a while.
	/// </summary>
	public static List<AudioClip> Clips (int count)
	{
		List<AudioClip> clips = new List<AudioClip> ();
		for (int i = 0; i < count; i++)
			clips.Add (AudioClip.Create ("clip" + i, 30 * 44100, 1, 44100, false));
		return clips;
	}

	/// <summary>
	/// The options with their language manager: every scene that reads texts holds them.
	/// </summary>
	public static void AddOptions ()
	{
		Options options = Add<Options> ("Options");
		options.languageManager = options.gameObject.AddComponent<LanguageManager> ();
	}

	/// <summary>
	/// The music manager (its sources are found by name among its children): menu, level, win
	/// (the fourth a story challenge's defeat), boss and dialog music.
	/// </summary>
	public static MusicManager AddMusic (GameObject go)
	{
		MusicManager music = go.AddComponent<MusicManager> ();
		music.menuMusic = Clips (2);
		music.level1Audio = Clips (2);
		music.level2Audio = Clips (2);
		music.level3Audio = Clips (2);
		music.level4Audio = Clips (2);
		music.level5Audio = Clips (2);
		music.finalbossAudio = Clips (4);
		music.winAudio = Clips (4);
		music.dialogAudioClips = Clips (5);
		return music;
	}
}
