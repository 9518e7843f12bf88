using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Build index 2, the main scene: the game manager and the managers it and they reach, the menus
/// with their entries, and the prefabs and lists the code indexes. Whatever else a scene would
/// hold is left to the placeholders.
/// </summary>
public static class MainScene
{
	public static void Build ()
	{
		Scene.AddOptions ();
		// The game manager's parent holds the cameras CameraScript gathers.
		Transform root = Scene.Object ("Main").transform;
		GameManager game = Scene.Add<GameManager> ("GameManager", root);
		game.musicManagerPrefab = Scene.AddMusic (Scene.Prefab ("MusicManager")).gameObject;
		for (int level = 0; level < 5; level++)
			game.levels.Add (Level (level));
		EngineHost.LeaveEmpty (game, "currentLevel", "singlePlayerPlayer", "lastDead");

		GameObject camera = Scene.Object ("MainCamera", root);
		camera.tag = "MainCamera";
		camera.AddComponent<Camera> ();
		camera.AddComponent<CameraScript> ();

		Scene.Add<PriritixAndroidHandler> ("PriritixAndroidHandler");
		Scene.Add<AchievementManager> ("AchievementManager");
		Scene.Add<StoryFunctions> ("StoryFunctions");
		Scene.Add<Announcements> ("Announcements");
		EngineHost.LeaveEmpty (Scene.Add<ChallengeManager> ("ChallengeManager"), "currentChallenge");
		EngineHost.LeaveEmpty (Scene.Add<StoryManager> ("StoryManager"), "currentStory");
		Scene.Add<TutorialControls> ("TutorialControls").controllerPrefabs = Prefabs ("Controller", 7);
		AddPlayerPublic ();
		AddDifficulties ();
		AddMenus ();

		TransactionManager transaction = Scene.Add<TransactionManager> ("TransactionManager");
		CustomAnimator skeleton = Scene.Add<CustomAnimator> ("Skeleton", transaction.transform);
		skeleton.customRenderers = Renderers (3, skeleton.transform);
		transaction.skeletonAnimator = skeleton.gameObject;

		DialogManager dialog = Scene.Add<DialogManager> ("DialogManager");
		dialog.spiralText = Scene.Object ("SpiralText", dialog.transform);
		dialog.dialogFace = Rig (Scene.Object ("DialogFace", dialog.transform));

		WorldMap map = Scene.Add<WorldMap> ("WorldMap");
		map.levelPositions = Transforms ("LevelPosition", 5, map.transform);
		map.levelQuestionMarksPositions = Transforms ("QuestionMark", 5, map.transform);
		map.levelGameObjects = Objects ("Chapter", 12, map.transform);
		map.menuStartPositions = Transforms ("MenuStart", 1, map.transform);
	}

	/// <summary>
	/// A character rig: its visuals, with the head under a neck (the head tilts with its parent).
	/// </summary>
	static PlayerVisuals Rig (GameObject go)
	{
		PlayerVisuals visuals = go.AddComponent<PlayerVisuals> ();
		visuals.headObj = Scene.Object ("HeadObj", Scene.Object ("Neck", go.transform).transform);
		return visuals;
	}

	static List<Renderer> Renderers (int count, Transform parent)
	{
		List<Renderer> renderers = new List<Renderer> ();
		for (int i = 0; i < count; i++)
			renderers.Add (Scene.Add<MeshRenderer> ("Renderer" + i, parent));
		return renderers;
	}

	static List<GameObject> Objects (string name, int count, Transform parent)
	{
		List<GameObject> objects = new List<GameObject> ();
		for (int i = 0; i < count; i++)
			objects.Add (Scene.Object (name + i, parent));
		return objects;
	}

	static List<Transform> Transforms (string name, int count, Transform parent)
	{
		return Objects (name, count, parent).ConvertAll (go => go.transform);
	}

	/// <summary>
	/// A level's harassments and hazards as the options show them, three harassments each and the
	/// hazards the arenas hold, named as the language's tooltips name them.
	/// </summary>
	static LevelOptions Level (int level)
	{
		int[] hazards = { 1, 3, 3, 3, 2 };
		LevelOptions options = Scene.Add<LevelOptions> ("Level" + (level + 1));
		options.spawnInstances = new List<GameObject> ();
		for (int i = 1; i <= 3; i++) {
			InstanceSpawnScript spawn = Scene.Prefab<InstanceSpawnScript> ("Level " + (level + 1) + " harassment " + i);
			spawn.prefabIcon = Scene.Prefab ("icon_l" + (level + 1) + "_" + i);
			options.spawnInstances.Add (spawn.gameObject);
		}
		for (int i = 1; i <= hazards [level]; i++)
			options.levelHazards.Add (new Level.LevelHazard { name = "Level " + (level + 1) + " hazard " + i });
		return options;
	}

	static List<GameObject> Prefabs (string name, int count)
	{
		List<GameObject> prefabs = new List<GameObject> ();
		for (int i = 0; i < count; i++)
			prefabs.Add (Scene.Prefab (name + i));
		return prefabs;
	}

	/// <summary>
	/// The characters (54, each with a face and a head, team clothes for three teams), the
	/// controller and team colours, the accessories and the head parts they name.
	/// </summary>
	static void AddPlayerPublic ()
	{
		PlayerPublic players = Scene.Add<PlayerPublic> ("PlayerPublic");
		for (int i = 0; i < 54; i++) {
			PlayerPublic.Character c = new PlayerPublic.Character ();
			c.characterName = "Character " + (i + 1);
			c.face = "Face";
			c.head = "Head";
			c.hair = string.Empty;
			c.additionalRenders = new List<string> ();
			c.teamClothes = new List<Texture2D> { null, null, null };
			c.teamNude = new List<Texture2D> { null, null, null };
			players.characters.Add (c);
		}
		players.controllerColors = new List<Color> { Color.red, Color.blue, Color.green, Color.yellow, Color.magenta, Color.cyan };
		players.clothesColorTeam = new List<Color> { Color.red, Color.green, Color.blue };
		players.teamColors = new List<string> { "Red", "Green", "Blue" };
		players.teamColorsTextures = new List<Texture2D> { null, null, null };
		players.teamFakeBallColors = new List<Color> { Color.red, Color.green, Color.blue };
		players.headVisualsList.Add (Scene.Prefab<SkinnedMeshRenderer> ("Face").gameObject);
		players.headVisualsList.Add (Scene.Prefab<SkinnedMeshRenderer> ("Head").gameObject);
		players.headVisualsList [1].AddComponent<PlayerFace> ();
		for (int i = 0; i < 37; i++)
			players.accessoryList.Add (Scene.Prefab<PlayerAccessory> ("Accessory" + i).gameObject);
	}

	/// <summary>
	/// The AI difficulties the code picks by index; the first four are the bots' skulls.
	/// </summary>
	static void AddDifficulties ()
	{
		AIDifficultyManager ai = Scene.Add<AIDifficultyManager> ("AIDifficultyManager");
		for (int i = 0; i < 29; i++)
			ai.difficulties.Add (new AIDifficultyManager.Difficulty { name = "Difficulty " + i, show = i < 4 });
	}

	static MenuObj.MenuLink Link (string name, MenuObj link = null)
	{
		return new MenuObj.MenuLink { name = name, link = link };
	}

	static T Menu<T> (string name) where T : MenuObj
	{
		return Scene.Add<T> (name);
	}

	/// <summary>
	/// A character that strikes poses in a menu.
	/// </summary>
	static GameObject Dancer (string name, GameObject box)
	{
		GameObject go = Scene.Object (name, box.transform);
		Rig (go);
		go.AddComponent<StoryAnimator> ();
		return go;
	}

	/// <summary>
	/// The title's character, hit by the logo's ball: the character and its ragdoll, and the hand
	/// holding the yoyo's string.
	/// </summary>
	static GameObject HitCharacter ()
	{
		LogoHitCharacter hit = Scene.Prefab<LogoHitCharacter> ("HitCharacter");
		hit.hitCharacter = Rig (Scene.Object ("Character", hit.transform)).gameObject;
		hit.hitCharacter.AddComponent<BaseAnimator> ();
		hit.hitCharacterRagdollRoot = Rig (Scene.Object ("Ragdoll", hit.transform)).gameObject;
		hit.hand = Scene.Object ("Hand", hit.transform).transform;
		hit.yoyo = Scene.Object ("Yoyo", hit.transform).transform;
		return hit.gameObject;
	}

	static void AddMenus ()
	{
		MenuManager menus = Scene.Add<MenuManager> ("MenuManager");
		for (int i = 0; i < menus.buttonSprites.Length; i++)
			menus.buttonSprites [i] = Scene.Object ("Button" + i, menus.transform);

		Menu2DAreYouSure areYouSure = Menu<Menu2DAreYouSure> ("AreYouSure");
		areYouSure.menuNames = new List<MenuObj.MenuLink> { Link ("Yes"), Link ("No") };

		Menu3DMode mode = Menu<Menu3DMode> ("Mode");
		mode.menuNames = new List<MenuObj.MenuLink> { Link ("Team"), Link ("Free for all") };
		mode.modeBoxes = Objects ("ModeBox", 2, mode.transform);
		mode.ffa01 = Dancer ("FFA1", mode.modeBoxes [1]);
		mode.ffa02 = Dancer ("FFA2", mode.modeBoxes [1]);
		mode.ffa03 = Dancer ("FFA3", mode.modeBoxes [1]);
		mode.ffa04 = Dancer ("FFA4", mode.modeBoxes [1]);
		mode.team01 = Dancer ("Team1", mode.modeBoxes [0]);
		mode.team02 = Dancer ("Team2", mode.modeBoxes [0]);
		mode.team03 = Dancer ("Team3", mode.modeBoxes [0]);
		mode.team04 = Dancer ("Team4", mode.modeBoxes [0]);

		Menu2DOptions options = Menu<Menu2DOptions> ("Options");
		options.popUpMenu = areYouSure;
		Menu2DHowToPlay howToPlay = Menu<Menu2DHowToPlay> ("HowToPlay");
		Menu3DSaveSlot saveSlot = Menu<Menu3DSaveSlot> ("SaveSlot");
		saveSlot.popUpMenu = areYouSure;

		Menu3DMain main = Menu<Menu3DMain> ("MainMenu");
		main.menuNames = new List<MenuObj.MenuLink> {
			Link ("Story Mode", saveSlot), Link ("Quick Match", mode), Link ("Options", options), Link ("How To Play", howToPlay), Link ("Quit")
		};
		main.popUpMenu = areYouSure;

		Menu3DPressStart pressStart = Menu<Menu3DPressStart> ("PressStart");
		pressStart.mainMenu = main;
		pressStart.logoAnimator = Scene.Add<LogoAnimator> ("Logo", pressStart.transform);
		EngineHost.LeaveEmpty (pressStart.logoAnimator, "lhc");
		EngineHost.LeaveEmpty (pressStart, "hitCharacter");
		pressStart.hitCharacterPrefab = HitCharacter ();
		menus.pressStartMenu = pressStart;

		Menu2DSelectLanguage language = Menu<Menu2DSelectLanguage> ("SelectLanguage");
		language.menuNames = new List<MenuObj.MenuLink> { Link ("Language") };
		language.menuOptions.Add (Scene.Add<OptionsLanguage> ("Languages", language.transform));
		menus.selectLanguageMenu = language;
	}
}
