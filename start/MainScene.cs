using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Build index 2, the main scene: the game manager and the managers it and they reach, the menus
/// with their entries, and the prefabs and lists the code indexes. Whatever else a scene would
/// hold is left to the placeholders.
/// </summary>
public static partial class MainScene
{
	public static void Build ()
	{
		Scene.AddOptions ();
		// The game manager's parent holds the cameras CameraScript gathers.
		Transform root = Scene.Object ("Main").transform;
		GameManager game = Scene.Add<GameManager> ("GameManager", root);
		game.playerPrefab = Player ();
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
		Scene.Add<TutorialControls> ("TutorialControls").controllerPrefabs = Prefabs ("Controller", 7);
		AddStories (game, AddPlayerPublic (Scene.Object ("PlayerPublic")), AddPlayerPublic (Scene.Prefab ("PlayerPublic")));
		AddDifficulties ();
		AddMenus ();

		TransactionManager transaction = Scene.Add<TransactionManager> ("TransactionManager");
		transaction.skeletonAnimator = Skeleton (transaction.transform);
		transaction.VSScreens = Screens ("VSScreen", 5, transaction.transform);
		transaction.VSFFAScreens = Screens ("VSFFAScreen", 6, transaction.transform);
		transaction.PointScreens = Screens ("PointScreen", 6, transaction.transform);
		transaction.VSScreensPlayer = Objects ("VSScreenPlayer", 5, transaction.transform);
		transaction.PointsPlayers = Dancers (6, transaction.gameObject);
		transaction.creditsObjPrefab = Credits ();
		// "First to N points" under the point screen: its plate and the score it shows.
		transaction.pointsToWinObj = Scene.Object ("PointsToWin", transaction.transform);
		Scene.Object ("Plate", transaction.pointsToWinObj.transform);
		Score (transaction.pointsToWinObj.transform);

		DialogManager dialog = Scene.Add<DialogManager> ("DialogManager");
		dialog.spiralText = Scene.Object ("SpiralText", dialog.transform);
		dialog.dialogFace = Rig (Scene.Object ("DialogFace", dialog.transform));

		ObjectPool pool = Scene.Add<ObjectPool> ("ObjectPool");
		List<ObjectPool.ObjectPoolEntry> entries = new List<ObjectPool.ObjectPoolEntry> { Pooled (Ball ()) };
		foreach (string name in new[] { "BallHit", "BallSmoke", "BallSmoke2", "Skeleton", "CrateSmoke", "CratePushSmoke" })
			entries.Add (Pooled (Scene.Prefab (name)));
		entries.Add (Pooled (Harassments.Slippery ()));
		entries.Add (Pooled (Scene.Prefab<BallHitScript> ("BalloonHit").gameObject));
		BloodInstance blood = Scene.Prefab<BloodInstance> ("BloodInstance");
		blood.renders = Renderers (3, blood.transform);
		entries.Add (Pooled (blood.gameObject));
		entries.Add (Pooled (Scene.Prefab<TextInstance> ("TextInstance").gameObject));
		entries.Add (Pooled (Scene.Prefab<TextInstance> ("TextInstanceSmall").gameObject));
		entries.Add (Pooled (Scene.Prefab<StunSphere> ("StunSphere").gameObject));
		entries.Add (Pooled (Scene.Prefab ("DevilBallGraphic")));
		foreach (LevelOptions level in game.levels)
			foreach (GameObject spawn in level.spawnInstances)
				entries.Add (Pooled (spawn.GetComponent<InstanceSpawnScript> ().prefabIcon));
		pool.entries = entries.ToArray ();

		WorldMap map = Scene.Add<WorldMap> ("WorldMap");
		map.levelPositions = Transforms ("LevelPosition", 5, map.transform);
		map.levelQuestionMarksPositions = Transforms ("QuestionMark", 5, map.transform);
		map.levelGameObjects = Objects ("Chapter", 12, map.transform);
		map.menuStartPositions = Transforms ("MenuStart", 1, map.transform);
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
			spawn.prefab = Harassments.Prefab (level, i - 1);
			options.spawnInstances.Add (spawn.gameObject);
		}
		for (int i = 1; i <= hazards [level]; i++)
			options.levelHazards.Add (new Level.LevelHazard { name = "Level " + (level + 1) + " hazard " + i });
		return options;
	}

	/// <summary>
	/// The characters (57, among the last the skeleton and an activist, each with a face and a
	/// head, team clothes for three teams, the first six open), the controller and team colours,
	/// the accessories and the head parts they name.
	/// </summary>
	static PlayerPublic AddPlayerPublic (GameObject go)
	{
		PlayerPublic players = go.AddComponent<PlayerPublic> ();
		for (int i = 0; i < 57; i++) {
			PlayerPublic.Character c = new PlayerPublic.Character ();
			c.characterName = "Character " + (i + 1);
			c.face = "Face";
			c.head = "Head";
			c.hair = string.Empty;
			c.additionalRenders = new List<string> ();
			c.teamClothes = new List<Texture2D> { null, null, null };
			c.teamNude = new List<Texture2D> { null, null, null };
			// Bots are picked among the open characters: the six open from the start.
			c.locked = i >= 6;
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
		return players;
	}

	/// <summary>
	/// The AI difficulties the code picks by index; the first four are the bots' skulls, from a
	/// slow bot that aims late and rarely dodges to one that aims at once, dodges, catches, curves
	/// and punches. The story's own presets after them play as the fourth.
	/// </summary>
	static void AddDifficulties ()
	{
		AIDifficultyManager ai = Scene.Add<AIDifficultyManager> ("AIDifficultyManager");
		for (int i = 0; i < 29; i++) {
			float skill = Mathf.Min (i, 3) / 3f;
			ai.difficulties.Add (new AIDifficultyManager.Difficulty {
				name = "Difficulty " + i, show = i < 4, baseSpeed = 0.7f + 0.3f * skill, reactionWait = 0.6f - 0.4f * skill,
				aimLerp = 0.15f + 0.85f * skill, chanceToGoForBall = 0.5f + 0.5f * skill, waitToPickUpChance = 0.2f * (1 - skill),
				dodgeFromBall = true, dodgeFromBallChance = 0.1f + 0.5f * skill, dodgeForHazards = true, dodgeForHazardsChance = 0.3f + 0.5f * skill,
				canCatchBalls = skill > 0, canCatchBallsChance = 0.25f * skill, punchForBall = skill > 0, punchForBallChance = 0.3f * skill,
				canPowerball = skill > 0, powerBallChance = 0.3f * skill, canCurveBall = skill > 0.5f, curveBallChance = 0.3f,
				canShootRandom = skill < 1, shootRandomChance = 0.5f * (1 - skill), shootRandomMin = 5, shootRandomMax = 25,
				canWaitToStartShoot = true, waitToStartShootChance = 0.3f, waitToStartShootMin = 0.2f, waitToStartShootMax = 1,
				awareOfDangerousEdges = skill > 0
			});
		}
	}

	/// <summary>
	/// The menu manager with its button row and its menus: each menu's entries with the menu they
	/// lead to, its pop-up, and the boxes, characters and parts its code indexes.
	/// </summary>
	static void AddMenus ()
	{
		MenuManager menus = Scene.Add<MenuManager> ("MenuManager");
		for (int i = 0; i < menus.buttonSprites.Length; i++)
			menus.buttonSprites [i] = Scene.Object ("Button" + i, menus.transform);
		// The slider's sound, which the audio options play at the effects volume they set.
		menus.s_Slider = Scene.Add<SoundScript> ("Slider", menus.transform);
		menus.s_Slider.audioClips = Scene.Clips (1);

		Menu2DAreYouSure areYouSure = Scene.Add<Menu2DAreYouSure> ("AreYouSure");
		areYouSure.menuNames = new List<MenuObj.MenuLink> { Link ("Yes"), Link ("No") };

		Menu2DChapterSelect chapters = Scene.Add<Menu2DChapterSelect> ("ChapterSelect");
		// Chapters open as the story unlocks them (unlockAll opens every one on the first slot);
		// the build's lock on chapters 6 to 12 stays as the code has it.
		chapters.unlockAll = false;
		// A finished chapter's marker pops in as its letters do.
		chapters.chapterCompletePrefab = Scene.Prefab<Menu3DPop> ("ChapterComplete").gameObject;
		menus.chapterSelect = chapters;
		Menu2DSelectDifficulty difficulty = Scene.Add<Menu2DSelectDifficulty> ("SelectDifficulty");
		difficulty.menuNames = new List<MenuObj.MenuLink> { Link ("Difficulty") };
		difficulty.menuOptions.Add (Scene.Add<OptionsDifficulty> ("Difficulties", difficulty.transform));
		difficulty.chapterSelect = chapters;

		Menu3DSaveSlot saveSlot = Scene.Add<Menu3DSaveSlot> ("SaveSlot");
		Menu3DStoryMode storyMode = Scene.Add<Menu3DStoryMode> ("StoryMode");
		saveSlot.menuNames = new List<MenuObj.MenuLink> { Link ("Slot 1"), Link ("Slot 2"), Link ("Slot 3") };
		saveSlot.menuOrientation = MenuObj.MenuOrientation.HORIZONTAL;
		saveSlot.popUpMenu = areYouSure;
		saveSlot.chapterSelect = chapters;
		saveSlot.storyMode = storyMode;
		saveSlot.modeBoxes = new List<GameObject> { Box ("Slot1", saveSlot, 3, 2), Box ("Slot2", saveSlot, 3, 2), Box ("Slot3", saveSlot, 3, 2) };
		saveSlot.bigControllers = Objects ("BigController", 1, saveSlot.transform);
		saveSlot.coopPopup = Hidden ("CoopPopup", saveSlot);
		saveSlot.controllerJoin = Hidden ("ControllerJoin", saveSlot);

		storyMode.menuNames = new List<MenuObj.MenuLink> { Link ("Cooperative", difficulty), Link ("Single Player", difficulty) };
		storyMode.menuOrientation = MenuObj.MenuOrientation.HORIZONTAL;
		storyMode.chapterSelect = chapters;
		storyMode.difficultySelect = difficulty;
		storyMode.saveSlot = saveSlot;
		storyMode.modeBoxes = new List<GameObject> { Box ("Coop", storyMode, 3, 0), Box ("Single", storyMode, 3, 0) };
		storyMode.ffa01 = Dancer ("Player1", storyMode.modeBoxes [0]);
		storyMode.ffa02 = Dancer ("Player2", storyMode.modeBoxes [0]);
		storyMode.team01 = Dancer ("Player", storyMode.modeBoxes [1]);
		storyMode.controllers = Objects ("Controller", 1, storyMode.transform);
		storyMode.bigControllers = Objects ("BigController", 1, storyMode.transform);
		storyMode.coopPopup = Hidden ("CoopPopup", storyMode);
		storyMode.controllerJoin = Hidden ("ControllerJoin", storyMode);
		// The single player lock is shown only in builds that lock it, as the main menu's
		// LockSinglePlayer.
		storyMode.singleplayerLocked = Hidden ("SingleplayerLocked", storyMode);

		Menu3DMode mode = Scene.Add<Menu3DMode> ("Mode");
		Menu3DCharacterSelect characters = AddQuickMatch (mode, areYouSure);
		mode.menuNames = new List<MenuObj.MenuLink> { Link ("Team", characters), Link ("Free for all", characters) };
		mode.modeBoxes = Objects ("ModeBox", 2, mode.transform);
		mode.ffa01 = Dancer ("FFA1", mode.modeBoxes [1]);
		mode.ffa02 = Dancer ("FFA2", mode.modeBoxes [1]);
		mode.ffa03 = Dancer ("FFA3", mode.modeBoxes [1]);
		mode.ffa04 = Dancer ("FFA4", mode.modeBoxes [1]);
		mode.team01 = Dancer ("Team1", mode.modeBoxes [0]);
		mode.team02 = Dancer ("Team2", mode.modeBoxes [0]);
		mode.team03 = Dancer ("Team3", mode.modeBoxes [0]);
		mode.team04 = Dancer ("Team4", mode.modeBoxes [0]);

		Menu2DOptions options = Scene.Add<Menu2DOptions> ("Options");
		options.menuNames = new List<MenuObj.MenuLink> { Link ("Gameplay"), Link ("Audio"), Link ("Video"), Link ("Language") };
		options.menuOptions.Add (Scene.Add<OptionsGameplay> ("Gameplay", options.transform));
		// The volume sliders light their segments up to the volume.
		OptionsAudio audio = Scene.Add<OptionsAudio> ("Audio", options.transform);
		audio.audioActive = Color.white;
		audio.audioInActive = Color.gray;
		options.menuOptions.Add (audio);
		options.menuOptions.Add (Scene.Add<OptionsVideo> ("Video", options.transform));
		options.menuOptions.Add (Scene.Add<OptionsLanguageIngame> ("Language", options.transform));
		options.popUpMenu = areYouSure;

		Menu2DControls controls = Scene.Add<Menu2DControls> ("Controls");
		controls.menuNames = new List<MenuObj.MenuLink> { Link ("Rules"), Link ("Move"), Link ("Shoot"), Link ("Aim"), Link ("Push"), Link ("Catch"), Link ("Curve") };
		controls.controllerPrefabs = ControllerDiagrams ();
		controls.helpMenu = Hidden ("Help", controls);
		GameTipManager tips = Scene.Add<GameTipManager> ("GameTipManager");
		for (int i = 0; i < controls.menuNames.Count; i++)
			tips.helpTipList.Add (new GameTipManager.HelpTip { path = "Help" + (i + 1) + ".mp4" });
		// No link opens the how-to-play page (see README): it is only on the menu stack.
		Scene.Add<Menu2DHowToPlay> ("HowToPlay");

		Menu3DMain main = Scene.Add<Menu3DMain> ("MainMenu");
		main.menuNames = new List<MenuObj.MenuLink> {
			Link ("Story Mode", saveSlot), Link ("Quick Match", mode), Link ("Options", options), Link ("How To Play", controls), Link ("Quit")
		};
		main.popUpMenu = areYouSure;

		Menu3DPressStart pressStart = Scene.Add<Menu3DPressStart> ("PressStart");
		pressStart.mainMenu = main;
		pressStart.logoAnimator = Scene.Add<LogoAnimator> ("Logo", pressStart.transform);
		EngineHost.LeaveEmpty (pressStart.logoAnimator, "lhc");
		EngineHost.LeaveEmpty (pressStart, "hitCharacter");
		pressStart.hitCharacterPrefab = HitCharacter ();
		menus.pressStartMenu = pressStart;

		Menu2DSelectLanguage language = Scene.Add<Menu2DSelectLanguage> ("SelectLanguage");
		language.menuNames = new List<MenuObj.MenuLink> { Link ("Language") };
		language.menuOptions.Add (Scene.Add<OptionsLanguage> ("Languages", language.transform));
		menus.selectLanguageMenu = language;

		Menu2DPause pause = Scene.Add<Menu2DPause> ("Pause");
		pause.menuNames = new List<MenuObj.MenuLink> { Link ("Resume"), Link ("Restart Match"), Link ("Go to Main Menu") };
		pause.popUpMenu = areYouSure;
		menus.pauseMenu = pause;
		Menu2DMatchOver matchOver = Scene.Add<Menu2DMatchOver> ("MatchOver");
		matchOver.menuNames = new List<MenuObj.MenuLink> { Link ("Rematch"), Link ("Next Level"), Link ("Go to Main Menu") };
		menus.matchOverMenu = matchOver;
	}

	/// <summary>
	/// The quick match menus after the mode: characters, teams or free-for-all with their bot
	/// pop-ups, the level and its options.
	/// </summary>
	static Menu3DCharacterSelect AddQuickMatch (Menu3DMode mode, Menu2DAreYouSure areYouSure)
	{
		Menu3DCharacterSelect characters = Scene.Add<Menu3DCharacterSelect> ("CharacterSelect");
		Menu3DTeamSelect teams = Scene.Add<Menu3DTeamSelect> ("TeamSelect");
		Menu3DFFASelect ffa = Scene.Add<Menu3DFFASelect> ("FFASelect");
		Menu3DLevelSelect level = Scene.Add<Menu3DLevelSelect> ("LevelSelect");
		Menu2DLevelOptions levelOptions = Scene.Add<Menu2DLevelOptions> ("LevelOptions");
		mode.levelSelect = level;

		for (int i = 0; i < 18; i++)
			characters.characterOrder.Add (i);
		characters.characterObjs.Add (Box ("Character", characters, 9, 0));
		characters.controllers = Objects ("Controller", 1, characters.transform);
		characters.smallControllers = Objects ("SmallController", 1, characters.transform);
		GameObject animator = Scene.Prefab ("PlayerAnimator");
		Rig (animator);
		animator.AddComponent<StoryAnimator> ();
		characters.playerAnimatorPrefab = animator;
		characters.teamSelect = teams;
		characters.ffaSelect = ffa;
		characters.levelSelect = level;

		teams.characterSelect = characters;
		teams.levelSelect = level;
		teams.smallControllers = Objects ("SmallController", 1, teams.transform);
		teams.skeletonAnimator = Skeleton (teams.transform);
		teams.teamObjs = Objects ("Team", 3, teams.transform);
		teams.characterObjs = Dancers (6, teams.gameObject);
		teams.removeBotObj = Scene.Object ("RemoveBot", teams.transform).transform;
		teams.popUpMenu = AddBot ("AddBot", false, Link ("Bot Team"));
		// The decal each team's characters wear while a bot is picked for removal, one per team
		// (art, left empty).
		teams.teamDecals = new List<Texture2D> (new Texture2D[3]);
		ffa.characterSelect = characters;
		ffa.levelSelect = level;
		ffa.smallControllers = Objects ("SmallController", 1, ffa.transform);
		ffa.skeletonAnimator = Skeleton (ffa.transform);
		ffa.teamObjs = Objects ("Stage", 3, ffa.transform);
		ffa.characterObjs = Dancers (6, ffa.gameObject);
		ffa.removeBotObj = Scene.Object ("RemoveBot", ffa.transform).transform;
		ffa.popUpMenu = AddBot ("AddBotFFA", true);

		level.characterSelect = characters;
		level.teamSelect = teams;
		level.ffaSelect = ffa;
		level.levelOptions = levelOptions;
		// A picture and a video for each level and for the random pick; the points to win on
		// digits 0 to 9.
		level.levelSprites = new List<Sprite> (new Sprite[6]);
		level.movieTextures = new List<string> { "Gym.mp4", "Roundabout.mp4", "Beach.mp4", "OilRig.mp4", "Hell.mp4", "Random.mp4" };
		level.ptwObj = Score (level.transform);
		level.optionsWinConditions = Scene.Add<OptionsWinConditions> ("WinConditions", levelOptions.transform);
		level.optionsGeneral = Scene.Add<OptionsGeneral> ("General", levelOptions.transform);
		OptionsHazards harassments = Scene.Add<OptionsHazards> ("Harassments", levelOptions.transform);
		harassments.harassments = true;
		level.optionsHazards = Scene.Add<OptionsHazards> ("Hazards", levelOptions.transform);
		levelOptions.menuNames = new List<MenuObj.MenuLink> { Link ("Win Conditions"), Link ("General"), Link ("Harassments"), Link ("Level Hazards") };
		levelOptions.menuOptions = new List<MenuOptions> { level.optionsWinConditions, level.optionsGeneral, harassments, level.optionsHazards };
		levelOptions.popUpMenu = areYouSure;
		return characters;
	}

	/// <summary>
	/// The pop-up that adds a bot: its team (team mode), its difficulty shown by four skulls, and
	/// the entry that adds it.
	/// </summary>
	static Menu2DAddBot AddBot (string name, bool ffa, params MenuObj.MenuLink[] team)
	{
		Menu2DAddBot addBot = Scene.Add<Menu2DAddBot> (name);
		addBot.FFA = ffa;
		addBot.menuNames = new List<MenuObj.MenuLink> (team) { Link ("Difficulty"), Link ("Add Bot") };
		for (int i = 0; i < 4; i++)
			addBot.difficultySkulls.Add (Box ("Skull" + i, addBot, 3, 0));
		return addBot;
	}

	/// <summary>
	/// A player: moving, shooting and pushing on the root; the animated character and the
	/// ragdoll (its spline two levels down); the AI, off until the player is a bot, leading its
	/// path unit; the crosshair. Fields the game fills while playing stay empty.
	/// </summary>
	static GameObject Player ()
	{
		PlayerMove player = Scene.Prefab<PlayerMove> ("Player");
		player.tag = "Player";
		player.gameObject.layer = 14;
		player.playerShoot = player.gameObject.AddComponent<PlayerShoot> ();
		player.playerPush = player.gameObject.AddComponent<PlayerPush> ();
		player.gameObject.AddComponent<PlayerStatistics> ();
		// The player walks by its transform; its body only meets balls and triggers.
		player.gameObject.AddComponent<Rigidbody> ().isKinematic = true;
		CapsuleCollider body = player.gameObject.AddComponent<CapsuleCollider> ();
		body.center = new Vector3 (0, 1.75f, 0);
		body.height = 3.5f;
		body.radius = 0.8f;
		EngineHost.LeaveEmpty (player, "closestBall", "pushedBy", "ball", "lookAtCharacter");
		// A dodge for each of the four directions: a burst of speed, then back to running.
		for (int i = 0; i < 4; i++)
			player.jumps.Add (new PlayerMove.Jump { speedUp = 0.1f, wait1 = 0.1f, speedDown = 0.2f, wait2 = 0.2f, speedNormal = 0.2f });
		player.playerShoot.playerMove = player;
		EngineHost.LeaveEmpty (player.playerShoot, "target", "ballPrefab");
		Transform arrows = Scene.Object ("AimArrows", player.transform).transform;
		player.playerShoot.aimArrow1 = Scene.Object ("Arrow1", arrows);
		player.playerShoot.aimArrow2 = Scene.Object ("Arrow2", arrows);
		player.playerShoot.aimArrow3 = Scene.Object ("Arrow3", arrows);
		player.playerShoot.aimArrow4 = Scene.Object ("Arrow4", arrows);
		player.playerPush.playerMove = player;

		player.animatorObj = Scene.Object ("Animator", player.transform);
		player.playerAnimator = player.animatorObj.AddComponent<PlayerAnimator> ();
		player.playerAnimator.playerVisuals = Rig (player.animatorObj);
		player.ragdollObj = Scene.Object ("Ragdoll", player.transform);
		Rig (player.ragdollObj);
		// The ragdoll falls on its pelvis, which the spine's grandparent is.
		Transform pelvis = player.ragdollObj.transform.FindChild ("Human_Pelvis");
		pelvis.gameObject.AddComponent<Rigidbody> ();
		pelvis.gameObject.AddComponent<SphereCollider> ();
		player.ragdollSpline = pelvis.FindChild ("Human_Spine1").FindChild ("Human_Spine2");
		// Out of sight, and out of the balls' way, until the player is out.
		player.ragdollObj.SetActive (false);

		// The AI runs for every player, keeping what it senses fresh; it steers a bot, or a
		// story player whose control passes to it.
		GameObject ai = Scene.Object ("AI", player.transform);
		player.AIscript = ai.AddComponent<AIScript> ();
		// The bot's perception: a trigger round the player, on a body of its own so what it
		// senses is not what the player touches.
		SphereCollider perception = ai.AddComponent<SphereCollider> ();
		perception.isTrigger = true;
		perception.radius = 15;
		ai.AddComponent<Rigidbody> ().isKinematic = true;
		player.AIscript.playerMove = player;
		player.AIscript.playerApex = Scene.Add<PlayerApex> ("Apex", ai.transform);
		player.AIscript.playerApex.gameObject.AddComponent<MeshRenderer> ();
		EngineHost.LeaveEmpty (player.AIscript, "lastHitPlayer", "moveToPickup", "thrownBall", "thrownBallTarget", "challengeG09");

		// Each kind of ball the player can hold, kept on the hand; the stars over a stunned head.
		foreach (string held in new[] { "ballGraphics", "stunballGraphics", "beehiveGraphics", "rockGraphics", "stalagRockGraphics",
			"sausageGraphic", "jellyfishGraphics", "devilBallGraphics", "mushroomGraphics" })
			typeof (PlayerShoot).GetField (held).SetValue (player.playerShoot, Held (held, player.transform));
		player.playerShoot.graphics = player.playerShoot.ballGraphics;
		player.stunnedStars = Held ("StunnedStars", player.transform);
		player.stunnedStars.AddComponent<StarsScripts> ();
		Renderers (8, player.stunnedStars.transform);

		player.crossHair = Scene.Object ("Crosshair", player.transform);
		player.crossHair.AddComponent<CrosshairScript> ().playerMove = player;
		// What each player shows of its own: the mouse aim, shadows, colour marks, the revive bar,
		// the spot it is moved out to.
		foreach (string part in new[] { "mouseObj", "shadow", "ragdollShadow", "colorIndicator", "colorRing", "colorRingStar", "colorRingHasBall",
			"moveOutObject", "revivedObj", "instanceTransforms" })
			Scene.OwnPart (player, part);
		Scene.OwnSounds (player);
		Scene.OwnSounds (player.playerShoot);
		return player.gameObject;
	}

	/// <summary>
	/// Something a player carries about, hidden until it is shown.
	/// </summary>
	static GameObject Held (string name, Transform player)
	{
		GameObject held = Scene.Object (name, player);
		held.AddComponent<BallFollow> ();
		held.SetActive (false);
		return held;
	}

	/// <summary>
	/// The ball: its script with its own transform and body, and its info.
	/// </summary>
	static GameObject Ball ()
	{
		BallScript ball = Scene.Prefab<BallScript> ("Ball");
		ball.tag = "Ball";
		ball._transform = ball.transform;
		ball._rigidbody = ball.gameObject.AddComponent<Rigidbody> ();
		ball.gameObject.AddComponent<SphereCollider> ();
		ball.gameObject.AddComponent<BallInfo> ();
		Scene.Object ("ballShadow", ball.transform);
		// The sphere a player picks the ball up in, on once the ball is harmless.
		ball.pickupTrigger = Scene.Object ("PickupTrigger", ball.transform);
		ball.pickupTrigger.tag = "BallSphere";
		SphereCollider pickup = ball.pickupTrigger.AddComponent<SphereCollider> ();
		pickup.isTrigger = true;
		pickup.radius = 1.5f;
		EngineHost.LeaveEmpty (ball, "sender", "receiver", "overlayGraphics");
		return ball.gameObject;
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

	/// <summary>
	/// The controls diagram of each controller type: four labels (the English texts the language
	/// translates), each with its box and arrow.
	/// </summary>
	static List<GameObject> ControllerDiagrams ()
	{
		string[] labels = { "Left Stick: Move", "Left Trigger: Dodge and Catch", "Right Trigger: Throw and Push", "Right Stick: Aim and Curve" };
		List<GameObject> diagrams = new List<GameObject> ();
		for (int type = 0; type < 7; type++) {
			GameObject diagram = Scene.Prefab ("Diagram" + type);
			Transform texts = Scene.Object ("Labels", diagram.transform).transform;
			foreach (string label in labels)
				Scene.Add<tk2dTextMesh> (label, texts).text = label;
			diagrams.Add (diagram);
		}
		return diagrams;
	}

	/// <summary>
	/// A character rig: its visuals and its bones, named alike in a character and its ragdoll
	/// (the pose passes between them by name): the pelvis with the legs and the spine, the chest
	/// with the arms and, under the neck, the head (it tilts with its parent). A ragdoll's spine is
	/// the pelvis's Spine1/Spine2, and from there its left hand and its head are found by place.
	/// </summary>
	internal static PlayerVisuals Rig (GameObject go)
	{
		PlayerVisuals visuals = go.AddComponent<PlayerVisuals> ();
		EngineHost.LeaveEmpty (visuals, "playerMaterial", "playerTexture", "head", "face", "hair", "glasses");
		Transform pelvis = Scene.Object ("Human_Pelvis", go.transform).transform;
		Transform bone = pelvis;
		foreach (string name in new[] { "Human_Spine1", "Human_Spine2", "Human_Spine3", "Human_Chest" })
			bone = Scene.Object (name, bone).transform;
		Scene.Object ("Human_LArm2", Scene.Object ("Human_LArm1", bone).transform);
		visuals.headObj = Scene.Object ("Human_Head", Scene.Object ("Human_Neck", bone).transform);
		Scene.Object ("Human_RArm1", bone);
		foreach (string side in new[] { "L", "R" })
			Scene.Object ("Human_" + side + "LegAnkle", Scene.Object ("Human_" + side + "Leg1", pelvis).transform);
		return visuals;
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
	/// The characters of the players and bots in a menu or on a screen, one per slot.
	/// </summary>
	static List<GameObject> Dancers (int count, GameObject parent)
	{
		List<GameObject> dancers = new List<GameObject> ();
		for (int i = 0; i < count; i++)
			dancers.Add (Dancer ("Player" + (i + 1), parent));
		return dancers;
	}

	/// <summary>
	/// The skeleton the characters with a custom animator share: its own renderers, the last
	/// three its team band.
	/// </summary>
	static GameObject Skeleton (Transform parent)
	{
		GameObject skeleton = Scene.Object ("Skeleton", parent);
		skeleton.AddComponent<CustomAnimator> ().customRenderers = Renderers (4, skeleton.transform);
		PlayerVisuals visuals = skeleton.AddComponent<PlayerVisuals> ();
		visuals.isCustomAnimator = true;
		EngineHost.LeaveEmpty (visuals, "playerMaterial");
		return skeleton;
	}

	/// <summary>
	/// A menu's box: blank children first (plates, texts, sprites made on demand), then the
	/// characters posing in it.
	/// </summary>
	static GameObject Box (string name, MenuObj menu, int blanks, int dancers)
	{
		GameObject box = Scene.Object (name, menu.transform);
		for (int i = 0; i < blanks; i++)
			Scene.Object ("Part" + i, box.transform);
		for (int i = 0; i < dancers; i++)
			Dancer ("Player" + (i + 1), box);
		return box;
	}

	/// <summary>
	/// A part of a menu that starts hidden.
	/// </summary>
	static GameObject Hidden (string name, MenuObj menu)
	{
		GameObject go = Scene.Object (name, menu.transform);
		go.SetActive (false);
		return go;
	}

	/// <summary>
	/// The screens that show the teams before a match and their points after a round, each with
	/// its own score.
	/// </summary>
	static List<PointScreen> Screens (string name, int count, Transform parent)
	{
		List<PointScreen> screens = new List<PointScreen> ();
		for (int i = 0; i < count; i++) {
			PointScreen screen = Scene.Add<PointScreen> (name + i, parent);
			screen.score = Score (screen.transform);
			screens.Add (screen);
		}
		return screens;
	}

	/// <summary>
	/// A score shown on two digits, 0 to 9.
	/// </summary>
	static ScoreInstanceScript Score (Transform parent)
	{
		ScoreInstanceScript score = Scene.Add<ScoreInstanceScript> ("Score", parent);
		score.materials = new List<Texture2D> (new Texture2D[10]);
		return score;
	}

	static MenuObj.MenuLink Link (string name, MenuObj link = null)
	{
		return new MenuObj.MenuLink { name = name, link = link };
	}

	static ObjectPool.ObjectPoolEntry Pooled (GameObject prefab)
	{
		return new ObjectPool.ObjectPoolEntry { prefab = prefab };
	}

	static List<GameObject> Prefabs (string name, int count)
	{
		List<GameObject> prefabs = new List<GameObject> ();
		for (int i = 0; i < count; i++)
			prefabs.Add (Scene.Prefab (name + i));
		return prefabs;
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

	static List<Renderer> Renderers (int count, Transform parent)
	{
		List<Renderer> renderers = new List<Renderer> ();
		for (int i = 0; i < count; i++)
			renderers.Add (Scene.Add<MeshRenderer> ("Renderer" + i, parent));
		return renderers;
	}
}
