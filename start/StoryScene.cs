using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The story part of the main scene: the twelve chapters with their events, the cutscene and
/// challenge prefabs they name, and the characters the cutscenes borrow. A chapter opens with a
/// wipe to its level that readies its first cutscene behind it, plays the cutscene, then its
/// challenge, whose dialogObj is the cutscene after it, if any.
/// </summary>
public static partial class MainScene
{
	// The characters by their index among PlayerPublic's characters. The code names Björn 0,
	// Jerome 1, Miguel 2, the coach 7, the captain 9, the kid 21 and the demon coach 39; the
	// others it never names by index, so they take indices of their own.
	const int bjorn = 0, jerome = 1, miguel = 2, coach = 7, captain = 9, heidi = 10, poul = 11, devil = 12, finn = 13;
	const int hippie1 = 14, hippie2 = 15, hippie3 = 16, woodChopper = 17, practice1 = 18, practice2 = 19, biker = 20, kid = 21;
	const int sandy = 22, lifeguard1 = 23, lifeguard2 = 24, lifeguard3 = 25, activist1 = 26, activist2 = 27, prisoner = 28, referee = 29;
	const int demonCoach = 39;
	static readonly int[] none = { };

	/// <summary>
	/// The twelve chapters, each on the level its challenge is played on.
	/// </summary>
	static void AddStories (GameManager game, PlayerPublic players)
	{
		int[] levels = { 0, 1, 1, 2, 2, 3, 3, 4, 4, 4, 0, 0 };
		StoryManager manager = Scene.Add<StoryManager> ("StoryManager");
		EngineHost.LeaveEmpty (manager, "currentStory");
		manager.stories = new List<Story> ();
		for (int i = 0; i < levels.Length; i++) {
			Story story = Scene.Add<Story> ("Chapter" + (i + 1), manager.transform);
			story.menuLevelCamera = levels [i];
			manager.stories.Add (story);
		}
		AddStoryCharacters (game, players);
		List<Story> s = manager.stories;

		Chapter (s [0], 0, C01 (), G01 (), C02 ());
		Match (s [1], 1, C03 (), MatchChallenge<ChallengeG02MatchHippie> ("G02", none).gameObject, null, hippie1, hippie2, hippie3);
		Chapter (s [2], 1, Cutscene<C04> (bjorn, jerome, hippie1, hippie2, hippie3).gameObject, Challenge<ChallengeG03Bus> ("G03", new[] { 0 }).gameObject, Cutscene<C05> (bjorn, jerome, finn).gameObject);
		Match (s [3], 2, C06 (), MatchChallenge<ChallengeG04MatchBikers> ("G04", none).gameObject, null, biker, biker, biker);
		Chapter (s [4], 2, Cutscene<C07> (bjorn, jerome, miguel, kid, lifeguard1, lifeguard2, lifeguard3, biker, sandy).gameObject, Challenge<ChallengeG05Beachtoy> ("G05", new[] { 0, 2 }, "miguel", "beachToyPickedup").gameObject, Cutscene<C08> (bjorn, jerome, miguel, lifeguard1, lifeguard2, lifeguard3).gameObject);
		Match (s [5], 3, Cutscene<C09> (bjorn, jerome, captain, activist1, activist2).gameObject, MatchChallenge<ChallengeG06MatchCaptain> ("G06", none).gameObject, null, captain);
		Chapter (s [6], 3, Cutscene<C10> (bjorn, jerome, captain, activist1, activist2).gameObject, Challenge<ChallengeG07Whale> ("G07", new[] { 1 }).gameObject, Cutscene<C11> (bjorn, jerome, captain).gameObject);
		Match (s [7], 4, Cutscene<C12> (bjorn, jerome, devil, miguel, heidi, poul, prisoner, bjorn, jerome).gameObject, MatchChallenge<ChallengeG08Devil> ("G08", none, "goingForBall").gameObject, null, devil);
		Chapter (s [8], 4, Cutscene<C13> (bjorn, jerome, devil, coach, heidi, poul).gameObject, Challenge<ChallengeG09DemonCoach> ("G09", new[] { 1 }, "coach", "chargeAfterAttack", "coachAnimator").gameObject);
		Chapter (s [9], 4, Cutscene<C14> (bjorn, jerome, demonCoach, heidi, poul).gameObject, Challenge<ChallengeG10SuperDemon> ("G10", new[] { 1 }, "levelHell", "faceAnimator").gameObject, Cutscene<C15> (bjorn, jerome, demonCoach, heidi, poul).gameObject);
		Match (s [10], 0, Cutscene<C16> (bjorn, jerome, miguel).gameObject, MatchChallenge<ChallengeG11Finals> ("G11", new[] { 2 }).gameObject, Cutscene<C17> (bjorn, jerome, heidi, miguel, referee, poul).gameObject, heidi, poul);
		Match (s [11], 0, Cutscene<C18> (bjorn, jerome).gameObject, MatchChallenge<ChallengeG12Showdown> ("G12", none).gameObject, null);
	}

	/// <summary>
	/// A chapter: the wipe to its level readying the first cutscene, the cutscene, the challenge,
	/// and the cutscene after the challenge if there is one.
	/// </summary>
	static void Chapter (Story story, int level, GameObject before, GameObject challenge, GameObject after = null)
	{
		Events (story, level, before, Story.StoryEventType.Challenge, challenge, after);
	}

	/// <summary>
	/// A chapter whose challenge is a match: as a chapter, with the opponents (AI, on the other
	/// team) added after the wipe.
	/// </summary>
	static void Match (Story story, int level, GameObject before, GameObject challenge, GameObject after, params int[] opponents)
	{
		Events (story, level, before, Story.StoryEventType.Game, challenge, after, opponents);
	}

	static void Events (Story story, int level, GameObject before, Story.StoryEventType type, GameObject challenge, GameObject after, params int[] opponents)
	{
		story.storyEvents.Add (new Story.StoryEvent { eventType = Story.StoryEventType.Special, specialEvent = Story.SpecialEventType.SetLevel, specialEventInt = level + 1, dialogObj = before, specialEventBool3 = true });
		if (opponents.Length > 0) {
			Story.StoryEvent add = new Story.StoryEvent { eventType = Story.StoryEventType.AddPlayer };
			foreach (int opponent in opponents)
				add.addPlayers.Add (new Story.StoryPlayer { playerHead = opponent, playerTeam = 1, playerAIdiff = 1 });
			story.storyEvents.Add (add);
		}
		story.storyEvents.Add (new Story.StoryEvent { eventType = Story.StoryEventType.Dialog, dialogName = before.name, dialogObj = before });
		story.storyEvents.Add (new Story.StoryEvent { eventType = type, challengePrefab = challenge, dialogObj = after });
		if (after)
			story.storyEvents.Add (new Story.StoryEvent { eventType = Story.StoryEventType.Dialog, dialogName = after.name, dialogObj = after });
	}

	/// <summary>
	/// A cutscene, named as its script: the script on a DialogObj naming its characters, each
	/// placed on a mark of its own.
	/// </summary>
	static T Cutscene<T> (params int[] characters) where T : MonoBehaviour
	{
		DialogObj dialog = Scene.Prefab<DialogObj> (typeof (T).Name);
		for (int i = 0; i < characters.Length; i++)
			dialog.characterObjs.Add (new DialogObj.DialogObjCharacter { dialogCharacterIndex = characters [i], characterTransform = Scene.Object ("Mark" + i, dialog.transform).transform });
		return dialog.gameObject.AddComponent<T> ();
	}

	/// <summary>
	/// Marks that carry their character's feet: the walk speed follows the mark's moves.
	/// </summary>
	static void Feet (MonoBehaviour cutscene, params int[] characters)
	{
		foreach (int character in characters)
			cutscene.GetComponent<DialogObj> ().characterObjs [character].characterTransform.gameObject.AddComponent<MoveFeet> ();
	}

	/// <summary>
	/// A challenge: its script, with the fields it fills while playing left empty; its three
	/// objectives (daisies), those it can only lose reached from the start; the opponent the
	/// challenge screen shows; and the level hazards it leaves off.
	/// </summary>
	static T Challenge<T> (string name, int[] kept, params string[] setWhilePlaying) where T : BaseChallenge
	{
		T challenge = MatchChallenge<T> (name, kept, setWhilePlaying);
		challenge.special = Scene.Add<SpecialPlayer> ("Special", challenge.transform);
		return challenge;
	}

	/// <summary>
	/// A match's challenge: as a challenge, with no special opponent (the match's own screen
	/// shows the teams).
	/// </summary>
	static T MatchChallenge<T> (string name, int[] kept, params string[] setWhilePlaying) where T : BaseChallenge
	{
		T challenge = Scene.Prefab<T> (name);
		EngineHost.LeaveEmpty (challenge, "special");
		EngineHost.LeaveEmpty (challenge, setWhilePlaying);
		for (int i = 0; i < 3; i++)
			challenge.objectives.Add (new BaseChallenge.Objective { archived = System.Array.IndexOf (kept, i) >= 0 });
		for (int i = 0; i < 3; i++)
			challenge.levelHazardsEnable.Add (new BaseChallenge.HazardActivation ());
		return challenge;
	}

	/// <summary>
	/// An object of a cutscene under a holder of its own (a rig the cutscene animates).
	/// </summary>
	static GameObject Held (string name, Transform parent)
	{
		return Scene.Object (name, Scene.Object (name + "Holder", parent).transform);
	}

	static GameObject C01 ()
	{
		C01 c01 = Cutscene<C01> (bjorn, jerome, coach, coach, coach, woodChopper);
		c01.cameraPosOverworld = Held ("CameraPosOverworld", c01.transform);
		c01.activeWaxer = Scene.Add<CutsceneBoner> ("ActiveWaxer", c01.transform).gameObject;
		c01.priritixLogoAnimated = Scene.Object ("Logo", c01.transform);
		EngineHost.LeaveEmpty (Scene.Add<LogoAnimator> ("Animated", c01.priritixLogoAnimated.transform), "lhc");
		Scene.Object ("Ball", c01.priritixLogoAnimated.transform);
		return c01.gameObject;
	}

	/// <summary>
	/// The tutorial: the coach's eight lines, the dummies (Carsten's look) and the marks they walk
	/// in by, the balls' pool, the kill ball with its trails and the cannon.
	/// </summary>
	static GameObject G01 ()
	{
		ChallengeG01Tutorial g01 = Challenge<ChallengeG01Tutorial> ("G01", none, "targetPlayer");
		g01.coachSpeak = Scene.Clips (8);
		g01.targetTextures = new List<int> { 8 };
		g01.targetsTransform = Transforms ("Target", 7, g01.transform);
		return g01.gameObject;
	}

	static GameObject C02 ()
	{
		C02 c02 = Cutscene<C02> (bjorn, jerome, coach, heidi, poul, devil, practice1, practice2);
		Feet (c02, 0, 1, 3, 4);
		return c02.gameObject;
	}

	static GameObject C03 ()
	{
		C03 c03 = Cutscene<C03> (bjorn, jerome, hippie1, hippie2, finn);
		Feet (c03, 0, 1);
		c03.chapterThreeCam = Held ("ChapterThreeCam", c03.transform);
		c03.busDriver = Scene.Add<BusDriverAnimator> ("BusDriver", c03.transform).gameObject;
		return c03.gameObject;
	}

	static GameObject C06 ()
	{
		C06 c06 = Cutscene<C06> (bjorn, jerome, biker, sandy, kid);
		Feet (c06, 1);
		return c06.gameObject;
	}

	/// <summary>
	/// What the story adds to the scene's characters and players: the characters the cutscenes
	/// borrow, as many as the largest cutscene names, each a rig with its body, animator, voice
	/// and story animator; the accessories the story's characters wear, the coach's and the
	/// lifeguard's second one a whistle on a cord; the world's sounds; and the single player's
	/// guide for the AI partner.
	/// </summary>
	static void AddStoryCharacters (GameManager game, PlayerPublic players)
	{
		DialogCharacters characters = Scene.Add<DialogCharacters> ("DialogCharacters");
		characters.charactersParent = characters.transform;
		for (int i = 0; i < 9; i++) {
			GameObject character = Scene.Object ("DialogCharacter" + i, characters.transform);
			Rig (character);
			character.AddComponent<Animator> ();
			character.AddComponent<AudioSource> ();
			character.AddComponent<StoryAnimator> ();
			character.SetActive (false);
			characters.inactiveCharacters.Add (character);
		}

		Transform whistle = players.accessoryList [1].transform;
		Scene.Object ("Cord", whistle);
		Scene.Add<FollowTransform> ("Whistle", whistle);
		foreach (int character in new[] { coach, miguel, devil, finn })
			players.characters [character].accessories = new List<int> { 0, 1 };
		players.characters [demonCoach].accessories = new List<int> { 0, 1, 2 };
		foreach (int character in new[] { captain, heidi, activist1 })
			players.characters [character].accessories = new List<int> { 0 };
		players.accessoryList [3].GetComponent<PlayerAccessory> ().noneFacialAccessory = true;
		foreach (int character in new[] { bjorn, activist2 })
			players.characters [character].accessories = new List<int> { 3 };
		Transform love = players.accessoryList [23].transform;
		for (int i = 0; i < 3; i++)
			Scene.Object ("Part" + i, love);
		Scene.Add<CustomParticles> ("Hearts", love);

		Scene.Add<EnvironmentSounds> ("EnvironmentSounds");
		GameObject avoid = Scene.Prefab<SinglePlayerAvoid> ("SinglePlayerAvoid").gameObject;
		for (int i = 0; i < 3; i++)
			Scene.Object ("Point" + i, avoid.transform);
		game.playerPrefab.GetComponent<PlayerMove> ().AIscript.singlePlayerAvoid = avoid;
	}
}
