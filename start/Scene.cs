using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

/// <summary>
/// Shapes the scene builders repeat: an object carrying a script, a prefab (kept under an inactive
/// holder, so its scripts wake only in the copies Instantiate makes), a script's own parts and
/// sounds, and sound clips.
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
	/// Each SoundScript field the builder left empty gets a SoundScript on a child of its own (the
	/// placeholder rule would hand it the scene's first SoundScript, some other object's sound),
	/// with that many clips.
	/// </summary>
	public static void OwnSounds (MonoBehaviour script, int clips = 0)
	{
		foreach (FieldInfo field in script.GetType ().GetFields ())
			if (field.FieldType == typeof (SoundScript) && field.GetValue (script) == null) {
				SoundScript sound = Add<SoundScript> (field.Name, script.transform);
				sound.audioClips = Clips (clips);
				field.SetValue (script, sound);
			}
	}

	/// <summary>
	/// The object, transform or component a field names, on a child of the script's own (the
	/// placeholder would be one object that every copy of a prefab shares).
	/// </summary>
	public static void OwnPart (MonoBehaviour script, string field)
	{
		FieldInfo info = script.GetType ().GetField (field);
		GameObject part = Object (field, script.transform);
		info.SetValue (script, info.FieldType == typeof (GameObject) ? part : info.FieldType == typeof (Transform) ? (object)part.transform : part.AddComponent (info.FieldType));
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
