using UnityEngine;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using System.Collections.Generic;

/// <summary>
/// Keeps the player's options and the quick match options in options.dat under
/// persistentDataPath. Sits in the splash scene and in the main scene: Awake loads the file and
/// starts the scene's language manager with the chosen language, before any screen reads its texts.
/// </summary>
public class Options : MonoBehaviour {

	public static Options options;
	public static OptionsData currentOptions;
	/// <summary>
	/// Static, so the match options outlive the reload of the main scene between matches.
	/// </summary>
	public static MatchOptions currentMatchOptions;

	public LanguageManager languageManager;

	public enum ScoreMethod { Winner, Survivor }

	#region Load + Save

	void Awake () {
		options = this;
		LoadOptions ();
		languageManager.StartUp (currentOptions.language);
	}

	/// <summary>
	/// The default match options are sized from the levels' lists, so they wait until every
	/// Awake has run. A scene without a GameManager (the splash) has no match options.
	/// </summary>
	void Start () {
		if (currentMatchOptions == null && GameManager.gameManager) {
			currentMatchOptions = new MatchOptions ();
		}
	}

	/// <summary>
	/// A missing file or one that cannot be read gives the default options; the match options are
	/// then made fresh in Start.
	/// </summary>
	public void LoadOptions(){
		currentOptions = null;
		currentMatchOptions = null;
		if (File.Exists (Application.persistentDataPath + "/options.dat")) {
			BinaryFormatter bf = new BinaryFormatter ();
			bf.Binder = new SaveFileBinder ("options data", typeof(OptionsData), typeof(MatchOptions), typeof(ScoreMethod), typeof(GameManager.Language), typeof(bool[][]), typeof(bool[]));
			FileStream file = File.Open (Application.persistentDataPath + "/options.dat", FileMode.Open);
			try {
				currentOptions = (OptionsData)bf.Deserialize (file);
				currentMatchOptions = (MatchOptions)bf.Deserialize (file);
			} catch (System.Exception){
				print ("ERROR LOADING THE OPTIONS - RESETTING THE OPTIONS");
				currentOptions = null;
				currentMatchOptions = null;
			}
			file.Close ();
		}
		if (currentOptions == null) {
			currentOptions = new OptionsData ();
		}

		QualitySettings.SetQualityLevel (currentOptions.qualityLevel, true);
		CameraAspectRatio.zoomValue = currentOptions.cameraZoom;
	}

	/// <summary>
	/// The options are written first, then the match options, in one file.
	/// </summary>
	public void SaveOptions(){
		if (currentOptions != null && currentMatchOptions != null) {
			BinaryFormatter bf = new BinaryFormatter ();
			FileStream file = File.Create (Application.persistentDataPath + "/options.dat");
			bf.Serialize (file, currentOptions);
			bf.Serialize (file, currentMatchOptions);
			file.Close ();
		}
	}

	#endregion

	/// <summary>
	/// NONE until a language is picked, which marks the first start. Volumes run 0 to 1 and the
	/// keyboard and mouse act for controller keyboardController (1-based).
	/// </summary>
	[System.Serializable]
	public class OptionsData {
		public GameManager.Language language = GameManager.Language.NONE;
		public int keyboardController = 1;
		public float sound_Music = 1;
		public float sound_Effects = 1;
		public float sound_Dialog = 1;
		public bool rumble = true;
		public int qualityLevel = 2;
		public float cameraZoom = 1;
		public bool screenFull = true;
	}

	/// <summary>
	/// stunTime: 0 normal, 1 off, 2 low (half). hazardCooldown: 0 normal, 1 slow (x1.5), 2 fast
	/// (x0.5). levelEventsOn and levelHazardsOn are indexed [level][slot], one entry per entry of
	/// that level's spawnInstances and levelHazards.
	/// </summary>
	[System.Serializable]
	public class MatchOptions {
		public int pointsToWin = 5;
		public ScoreMethod scoreMethod = ScoreMethod.Winner;
		public bool friendlyFire = true;
		public int stunTime;
		public bool hitStars = true;
		public int hazardCooldown;
		public bool nutshot = true;
		public bool[][] levelEventsOn;
		public bool[][] levelHazardsOn;

		public MatchOptions(){
			List<LevelOptions> levels = GameManager.gameManager.levels;
			levelEventsOn = new bool[levels.Count][];
			levelHazardsOn = new bool[levels.Count][];
			for (int i = 0; i < levels.Count; i++) {
				levelEventsOn[i] = AllOn(levels[i].spawnInstances.Count);
				levelHazardsOn[i] = AllOn(levels[i].levelHazards.Count);
			}
		}

		static bool[] AllOn(int count){
			bool[] on = new bool[count];
			for (int i = 0; i < count; i++) {
				on[i] = true;
			}
			return on;
		}

		/// <summary>
		/// Any rule variation, or any event or hazard switched off on this level. The points to win
		/// do not make a match custom.
		/// </summary>
		public bool isCustomMatch(int level){
			return HasVariations() || System.Array.IndexOf(levelEventsOn[level], false) != -1 || System.Array.IndexOf(levelHazardsOn[level], false) != -1;
		}

		/// <summary>
		/// True when anything differs from a fresh MatchOptions, the points to win and every level
		/// included.
		/// </summary>
		public bool IsNotDefault(){
			if (pointsToWin != 5 || HasVariations()) {
				return true;
			}
			for (int i = 0; i < levelEventsOn.Length; i++) {
				if (isCustomMatch(i)) {
					return true;
				}
			}
			return false;
		}

		bool HasVariations(){
			return scoreMethod != ScoreMethod.Winner || !friendlyFire || stunTime != 0 || !hitStars || hazardCooldown != 0 || !nutshot;
		}
	}
}
