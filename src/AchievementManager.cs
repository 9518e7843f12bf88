/*
 * Keeps one save of achievement counters and 48 unlock flags, loaded from a binary file in the
 * persistent data path during Awake and written back only when SaveAchievements is called. Game
 * code calls the Add methods and StartOnLevel, which raise counters and call SetAchievement once a
 * threshold is reached. SetAchievement marks a flag once and forwards the matching ID to the
 * Android handler. Names and IDs are filled in Start, after Awake has loaded the data, so the Add
 * and Set calls have to come after Start or their dictionary lookups throw.
 */
using UnityEngine;
using System.IO;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.Collections.Generic;

public class AchievementManager : MonoBehaviour {

	public static AchievementManager achievementManager;
	AchievementData data;
	public bool debugShowAchievements;

	#region Load + Save

	Dictionary<int, string> achievementNames = new Dictionary<int, string>();
	Dictionary<int, string> achievementIDs = new Dictionary<int, string>();

	void Awake () {
		achievementManager = this;
		LoadAchievements ();
	}

	public void LoadAchievements(){
		// With no file, fresh data starts with all 48 achievements unset and all five level flags
		// false.
		if (File.Exists (Application.persistentDataPath + "/sba.dat")) {
			BinaryFormatter bf = new BinaryFormatter ();
			bf.Binder = new AchievementBinder ();
			FileStream file = File.Open (Application.persistentDataPath + "/sba.dat", FileMode.Open);
			// Any failure while deserializing, including a type the binder rejects, is caught here
			// and replaced by fresh defaults; the file on disk stays as it was until the next
			// SaveAchievements.
			try {
				data = (AchievementData)bf.Deserialize (file);
			} catch (System.Exception){
				print ("ERROR LOADING THE ARCHIVEMENTS - RESETTING THE ARCHIVEMENTS");
				data = new AchievementData ();
			}
			file.Close ();
		} else {
			data = new AchievementData ();
		}
	}
	
	public void SaveAchievements(){
		if (data != null) {
			BinaryFormatter bf = new BinaryFormatter ();
			// File.Create overwrites any existing save, so the whole current data is written each
			// time.
			FileStream file = File.Create (Application.persistentDataPath + "/sba.dat");
			bf.Serialize (file, this.data);
			file.Close ();
		}
	}

	/// <summary>
	/// Resolves each type name read from the stream and returns it only if its full name is in the
	/// fixed list; every other name throws, which makes LoadAchievements fall back to fresh data.
	/// </summary>
	sealed class AchievementBinder : SerializationBinder {
		static readonly Dictionary<string, System.Type> allowedTypes = new Dictionary<string, System.Type>();

		static AchievementBinder(){
			System.Type[] types = {
				typeof(AchievementData),
				typeof(Achievement),
				typeof(List<Achievement>),
				typeof(Achievement[]),
				typeof(List<bool>),
				typeof(bool[]),
				typeof(System.DateTime)
			};
			foreach (System.Type type in types) {
				// Keys are full names, so generic types such as List<Achievement> are matched by
				// their complete generic name.
				allowedTypes[type.FullName] = type;
			}
		}

		public override System.Type BindToType(string assemblyName, string typeName){
			System.Type type;
			// The file names framework types by the assembly they were forwarded from (mscorlib), so
			// the name is resolved before it is looked up.
			System.Type named = typeName != null ? System.Type.GetType(typeName + ", " + assemblyName) : null;
			if (named != null && allowedTypes.TryGetValue(named.FullName, out type)) {
				return type;
			}
			throw new SerializationException("Unexpected type in achievement data");
		}
	}

	[System.Serializable]
	public class AchievementData {
		public int nutshots;
		public int catches;
		public int ballsThrown;
		public int matchesPlayed;
		public int eliminations;
		public int playersPushedOut;
		public int daisiesUnlocked;
		public List<Achievement> archievements = new List<Achievement>();
		public List<bool> startetOnLevel = new List<bool>();

		/// <summary>
		/// The 48 slots are indexed by achievement number 0 to 47, and the five flags by the level
		/// passed to StartOnLevel; data loaded from the file keeps whatever lists were saved.
		/// </summary>
		public AchievementData(){
			for(int i = 0; i < 48; i++){
				archievements.Add(new Achievement());
			}

			for( int i = 0; i < 5; i++){
				startetOnLevel.Add(false);
			}
		}
	}

	[System.Serializable]
	public class Achievement {
		bool archieved;
		System.DateTime time;

		public void GetArchivement(string name){
			archieved = true;
			time = System.DateTime.Now;
		}

		public bool HasArchivement(){
			return archieved;
		}
	}

	#endregion

	void Start () {
		AddArchivementNames();
	}

	/// <summary>
	/// Only indices 0 to 10 and 33 to 47 get a name and an ID; SetAchievement looks up the name
	/// before checking the ID, so only these indices can be set. Running this twice would throw on
	/// duplicate keys.
	/// </summary>
	void AddArchivementNames(){
		achievementNames.Add(0, "Warming Up");
		achievementIDs.Add(0,"YOUR_ACHIEVEMENT_ID_00");
		achievementNames.Add(1, "A Shady Fellowship");
		achievementIDs.Add(1,"YOUR_ACHIEVEMENT_ID_01");
		achievementNames.Add(2, "A Sweet Ride");
		achievementIDs.Add(2,"YOUR_ACHIEVEMENT_ID_02");
		achievementNames.Add(3, "Beached Bikers");
		achievementIDs.Add(3,"YOUR_ACHIEVEMENT_ID_03");
		achievementNames.Add(4, "Legend, schmegend!");
		achievementIDs.Add(4,"YOUR_ACHIEVEMENT_ID_04");
		achievementNames.Add(5, "Blind Redemption");
		achievementIDs.Add(5,"YOUR_ACHIEVEMENT_ID_05");
		achievementNames.Add(6, "Whale Sign");
		achievementIDs.Add(6,"YOUR_ACHIEVEMENT_ID_06");
		achievementNames.Add(7, "Lord of Darkness");
		achievementIDs.Add(7,"YOUR_ACHIEVEMENT_ID_07");
		achievementNames.Add(8, "Unexpected Reunion");
		achievementIDs.Add(8,"YOUR_ACHIEVEMENT_ID_08");
		achievementNames.Add(9, "Something’s cooking");
		achievementIDs.Add(9,"YOUR_ACHIEVEMENT_ID_09");
		achievementNames.Add(10, "Finally Finals");
		achievementIDs.Add(10,"YOUR_ACHIEVEMENT_ID_10");
		
		//Col 5
		achievementNames.Add(33, "Prodigies");
		achievementIDs.Add(33,"YOUR_ACHIEVEMENT_ID_33");
		achievementNames.Add(34, "Superstars");
		achievementIDs.Add(34,"YOUR_ACHIEVEMENT_ID_34");
		achievementNames.Add(35, "Hall Of Famers");
		achievementIDs.Add(35,"YOUR_ACHIEVEMENT_ID_35");

		//Row 2
		achievementNames.Add(36, "Pacifist ");
		achievementIDs.Add(36,"YOUR_ACHIEVEMENT_ID_36");
		achievementNames.Add(37, "Sausage Feast");
		achievementIDs.Add(37,"YOUR_ACHIEVEMENT_ID_37");
		achievementNames.Add(38, "Home Game");
		achievementIDs.Add(38,"YOUR_ACHIEVEMENT_ID_38");
		achievementNames.Add(39, "Untouchable");
		achievementIDs.Add(39,"YOUR_ACHIEVEMENT_ID_39");
		//Row 3
		achievementNames.Add(40, "Airborne");
		achievementIDs.Add(40,"YOUR_ACHIEVEMENT_ID_40");
		achievementNames.Add(41, "Critical Hit");
		achievementIDs.Add(41,"YOUR_ACHIEVEMENT_ID_41");
		achievementNames.Add(42, "Ridiculous Fishing");
		achievementIDs.Add(42,"YOUR_ACHIEVEMENT_ID_42");
		achievementNames.Add(43, "Hard Knocks");
		achievementIDs.Add(43,"YOUR_ACHIEVEMENT_ID_43");
		//row 4
		achievementNames.Add(44, "Imba");
		achievementIDs.Add(44,"YOUR_ACHIEVEMENT_ID_44");
		achievementNames.Add(45, "Keep it reel");
		achievementIDs.Add(45,"YOUR_ACHIEVEMENT_ID_45");
		achievementNames.Add(46, "Adventurer");
		achievementIDs.Add(46,"YOUR_ACHIEVEMENT_ID_46");
		achievementNames.Add(47, "Completionist");
		achievementIDs.Add(47,"YOUR_ACHIEVEMENT_ID_47");
	}

	/// <summary>
	/// Only the in-memory data is replaced; the file changes on the next SaveAchievements.
	/// </summary>
	public void ResetArchivements(){
		data = new AchievementData ();
	}

	public void ResetSteamAchievmenets(){
	}


	public void GetSteamAchievement(){
	}

	#region Add Achievements

	/// <summary>
	/// Each nutshot also increments remote progress for ID 41; the local unlock for 41 happens on
	/// the 20th.
	/// </summary>
	public void AddNutshot(){
		data.nutshots++;
		PriritixAndroidHandler.instance.IncrementAchievement (achievementIDs[41]);
		if (data.nutshots >= 20) {
			SetAchievement (41);
		}
	}
	
	/// <summary>
	/// Unlocks achievement 39 on the 100th catch, while remote progress is incremented on every
	/// catch.
	/// </summary>
	public void AddCatches(){
		data.catches++;
		PriritixAndroidHandler.instance.IncrementAchievement (achievementIDs[39]);
		if (data.catches >= 100) {
			SetAchievement (39);
		}
	}
	
	public void AddMatchesPlayed(){
		data.matchesPlayed++;
	}
	
	public void AddBallsThrown(){
		data.ballsThrown++;
	}
	
	public void AddEliminations(){
		data.eliminations++;
	}
	
	public void AddDaisiesUnlocked(){
		data.daisiesUnlocked++;
	}
	
	public void AddPlayersPushedOut(){
		data.playersPushedOut++;
	}
	
	/// <summary>
	/// Level must be 0 to 4. Achievement 46 unlocks on the call that leaves all five flags true,
	/// for example levels 0 to 3 already set and then 4; later calls reach SetAchievement again but
	/// do nothing there.
	/// </summary>
	public void StartOnLevel(int level){
		data.startetOnLevel [level] = true;
		bool complete = true;
		for (int i = 0; i < 5; i++) {
			if (!data.startetOnLevel [i]) {
				complete = false;
			}
		}

		if (complete) {
			SetAchievement (46);
		}
	}

	/// <summary>
	/// The HasArchivement guard makes repeat calls for an unlocked index do nothing, locally or
	/// remotely; the name is passed in but Achievement does not store it.
	/// </summary>
	public void SetAchievement(int index){
		if (!data.archievements [index].HasArchivement ()) {
			data.archievements [index].GetArchivement (achievementNames [index]);
			if( achievementIDs.ContainsKey(index)){
				PriritixAndroidHandler.instance.GetAchievement (achievementIDs [index]);
			}
		}
	}
	
	/// <summary>
	/// Achievement indexes that are set by name.
	/// </summary>
	public static class Achievements {
		public const int TAKETHINGSINTOYOUROWNHANDS = 40;
	}

	/// <summary>
	/// Index must be 0 to 47, the slots created by AchievementData.
	/// </summary>
	public bool HasAchievement( int index){
		return data.archievements [index].HasArchivement ();
	}
	#endregion
}
