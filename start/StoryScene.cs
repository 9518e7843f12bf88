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
	// Jerome 1, Miguel 2, the coach 7, the captain 9, the kid 21, the demon coach 39, the hippies'
	// faces (13, 40, 41, 42) and the activists' (12, 15, 56); the others it never names by index,
	// so they take indices of their own.
	const int bjorn = 0, jerome = 1, miguel = 2, coach = 7, captain = 9, heidi = 10, poul = 11, activist1 = 12, finn = 13;
	const int activist2 = 15, referee = 16, prisoner = 17, kid = 21, demonCoach = 39, hippie1 = 40, hippie2 = 41, hippie3 = 42;
	const int devil = 43, woodChopper = 44, practice1 = 45, practice2 = 46, biker = 47, sandy = 48, lifeguard1 = 49, lifeguard2 = 50, lifeguard3 = 51;
	static readonly int[] none = { };

	/// <summary>
	/// The twelve chapters, each on the level its challenge is played on.
	/// </summary>
	static void AddStories (GameManager game, PlayerPublic players, PlayerPublic playersPrefab)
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
		AddStoryCharacters (game);
		StoryLooks (players);
		// The characters as they were, which the story's end puts back (the story changes some
		// characters' clothes and colours).
		StoryLooks (playersPrefab);
		game.playerPublicPrefab = playersPrefab.gameObject;
		List<Story> s = manager.stories;

		Chapter (s [0], 0, C01 (), G01 (), C02 ());
		Match (s [1], 1, C03 (), MatchChallenge<ChallengeG02MatchHippie> ("G02", none).gameObject, null, hippie1, hippie2, hippie3);
		Chapter (s [2], 1, Cutscene<C04> (bjorn, jerome, hippie1, hippie2, hippie3).gameObject, Challenge<ChallengeG03Bus> ("G03", new[] { 0 }).gameObject, Cutscene<C05> (bjorn, jerome, finn).gameObject);
		Match (s [3], 2, C06 (), MatchChallenge<ChallengeG04MatchBikers> ("G04", none).gameObject, null, biker, biker, biker);
		Chapter (s [4], 2, Cutscene<C07> (bjorn, jerome, miguel, kid, lifeguard1, lifeguard2, lifeguard3, biker, sandy).gameObject, G05 (), Cutscene<C08> (bjorn, jerome, miguel, lifeguard1, lifeguard2, lifeguard3).gameObject);
		Match (s [5], 3, Cutscene<C09> (bjorn, jerome, captain, activist1, activist2).gameObject, MatchChallenge<ChallengeG06MatchCaptain> ("G06", none).gameObject, null, captain);
		Chapter (s [6], 3, C10 (), G07 (), C11 ());
		Match (s [7], 4, Cutscene<C12> (bjorn, jerome, devil, miguel, heidi, poul, prisoner, bjorn, jerome).gameObject, G08 (), null, devil);
		Chapter (s [8], 4, Cutscene<C13> (bjorn, jerome, devil, coach, heidi, poul).gameObject, G09 ());
		Chapter (s [9], 4, Cutscene<C14> (bjorn, jerome, demonCoach, heidi, poul).gameObject, G10 (), Cutscene<C15> (bjorn, jerome, demonCoach, heidi, poul).gameObject);
		Match (s [10], 0, Cutscene<C16> (bjorn, jerome, miguel).gameObject, G11 (), C17 (), heidi, poul);
		// The showdown splits Björn and Jerome into two teams as it starts, after the match's
		// opening screen, which shows them as two players of a free-for-all.
		Match (s [11], 0, Cutscene<C18> (bjorn, jerome).gameObject, MatchChallenge<ChallengeG12Showdown> ("G12", none).gameObject, null);
		s [11].storyEvents.Insert (2, new Story.StoryEvent { eventType = Story.StoryEventType.Special, specialEvent = Story.SpecialEventType.SetFreeForAll });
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
		// Winning opens the character in the character select's slot 6 + the chapter's index.
		challenge.GetComponent<BaseChallenge> ().characterUnlock = 6 + story.transform.GetSiblingIndex ();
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
	/// A challenge: as a match's, with the opponent the challenge screen shows; hits knock the
	/// players down, but do not stun them.
	/// </summary>
	static T Challenge<T> (string name, int[] kept, params string[] setWhilePlaying) where T : BaseChallenge
	{
		T challenge = MatchChallenge<T> (name, kept, setWhilePlaying);
		challenge.special = Scene.Add<SpecialPlayer> ("Special", challenge.transform);
		challenge.canDie = true;
		challenge.canBeStunned = false;
		return challenge;
	}

	/// <summary>
	/// A match's challenge: its script, with the fields it fills while playing left empty; its end
	/// announced (the win and fail screens); players stunned as in a match; its three objectives
	/// (daisies), those it can only lose reached from the start; no special opponent (the match's
	/// own screen shows the teams); the level hazards it leaves off; and its sounds, each with its
	/// clip (the challenges time lines by them).
	/// </summary>
	static T MatchChallenge<T> (string name, int[] kept, params string[] setWhilePlaying) where T : BaseChallenge
	{
		T challenge = Scene.Prefab<T> (name);
		challenge.announceComplete = true;
		challenge.canBeStunned = true;
		EngineHost.LeaveEmpty (challenge, "special");
		EngineHost.LeaveEmpty (challenge, setWhilePlaying);
		for (int i = 0; i < 3; i++)
			challenge.objectives.Add (new BaseChallenge.Objective { archived = System.Array.IndexOf (kept, i) >= 0 });
		for (int i = 0; i < 3; i++)
			challenge.levelHazardsEnable.Add (new BaseChallenge.HazardActivation ());
		Scene.OwnSounds (challenge, 1);
		return challenge;
	}

	/// <summary>
	/// An object of a cutscene under a holder of its own (a rig the cutscene animates).
	/// </summary>
	static GameObject OnRig (string name, Transform parent)
	{
		return Scene.Object (name, Scene.Object (name + "Holder", parent).transform);
	}

	static GameObject C01 ()
	{
		C01 c01 = Cutscene<C01> (bjorn, jerome, coach, coach, coach, woodChopper);
		c01.cameraPosOverworld = OnRig ("CameraPosOverworld", c01.transform);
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
		// The pool the players take stun balls from, one at a time, where the partner looks for
		// it, off the dummies' way; the coach's marks at the top of the arena.
		g01.ballPool = Scene.Object ("BallPool", g01.transform);
		for (int i = 0; i < 40; i++) {
			BallGraphics ball = Scene.Add<BallGraphics> ("StunBall" + i, g01.ballPool.transform);
			EngineHost.LeaveEmpty (ball, "broadcastObj", "shadow");
			ball.destroyOnPickup = false;
			ball.tag = "StunPickup";
			SphereCollider reach = ball.gameObject.AddComponent<SphereCollider> ();
			reach.isTrigger = true;
			reach.radius = 2;
		}
		g01.ballPool.transform.localPosition = new Vector3 (25, 0, 0);
		g01.ballPool.SetActive (false);
		foreach (string mark in new[] { "coachStartPos", "coachMoveOut", "coachGetBalPos", "coachShootBallsPos", "coachRevivePos", "coachDodgePos", "coachDodgePos2", "coachEndPos" }) {
			Transform t = Scene.Object (mark, g01.transform).transform;
			t.localPosition = new Vector3 (0, 0, 22);
			typeof (ChallengeG01Tutorial).GetField (mark).SetValue (g01, t);
		}
		// The match's opponents wait beside the coach until they walk in toward the middle.
		g01.opponent1Pos = Scene.Object ("opponent1Pos", g01.transform).transform;
		g01.opponent1Pos.localPosition = new Vector3 (-10, 0, 26);
		g01.opponent2Pos = Scene.Object ("opponent2Pos", g01.transform).transform;
		g01.opponent2Pos.localPosition = new Vector3 (10, 0, 26);
		return g01.gameObject;
	}

	/// <summary>
	/// The beach toy challenge: the surfboards (the arena's stalagmite), the frisbee thrower, the
	/// faces of the runners (the first four the slow ones) and the sectors they come from, the
	/// jellyfish pools and Miguel's lines.
	/// </summary>
	static GameObject G05 ()
	{
		ChallengeG05Beachtoy g05 = Challenge<ChallengeG05Beachtoy> ("G05", new[] { 0, 2 }, "miguel", "beachToyPickedup");
		g05.stalagPrefab = ArenaScenes.Stalag ();
		InstanceSpawnScript frisbees = Scene.Prefab<InstanceSpawnScript> ("FrisbeeSpawner");
		frisbees.prefab = Scene.Prefab<GameInstance> ("Frisbee").gameObject;
		Scene.Add<PlayerEvent_Frisbee> ("Frisbee", frisbees.prefab.transform);
		g05.frisbeeSpawnerPrefab = frisbees.gameObject;
		g05.characterIndexes = new List<int> { lifeguard1, lifeguard2, lifeguard3, 3, 4, 5, 6, 8 };
		for (int i = 0; i < 8; i++)
			g05.lifeguardSpawnAngles.Add (new Vector2 (i * 45, i * 45 + 45));
		for (int i = 0; i < 4; i++) {
			BallGraphics pool = Scene.Add<BallGraphics> ("JellyPool" + i, g05.transform);
			for (int j = 0; j < 4; j++)
				Scene.Object ("Jellyfish" + j, pool.transform);
			g05.jellyPools.Add (pool);
			g05.jellyAmount.Add (0);
		}
		g05.miguelSpeak = Scene.Clips (2);
		return g05.gameObject;
	}

	/// <summary>
	/// The devil's match: the fires his two first skeletons rise from.
	/// </summary>
	static GameObject G08 ()
	{
		ChallengeG08Devil g08 = MatchChallenge<ChallengeG08Devil> ("G08", none, "goingForBall");
		g08.skeletonAnimator = SkeletonPrefab ("SkeletonAnimator");
		g08.skeletonAnimator.AddComponent<PlayerAnimator> ();
		g08.skeletonRagdoll = SkeletonPrefab ("SkeletonRagdoll");
		for (int i = 0; i < 2; i++)
			g08.fireSystems.Add (Scene.Add<ParticleSystem> ("Fire" + i, g08.transform));
		return g08.gameObject;
	}

	/// <summary>
	/// The demon coach's fight: the stalagmites he raises (the arena's, with a body the fireballs
	/// strike), his fireballs (the ball with its flame, and its shadow), the mines he lays (the
	/// third part what the throws aim at).
	/// </summary>
	static GameObject G09 ()
	{
		ChallengeG09DemonCoach g09 = Challenge<ChallengeG09DemonCoach> ("G09", new[] { 1 }, "coach", "chargeAfterAttack", "coachAnimator");
		g09.stalagPrefab = StoryStalag ();
		g09.fireballPrefab = FireBallPrefab ("Fireball");
		g09.invisibleFireballPrefab = FireBallPrefab ("InvisibleFireball");
		g09.minePrefab = Scene.Prefab ("Mine");
		for (int i = 0; i < 2; i++)
			Scene.Object ("Part" + i, g09.minePrefab.transform);
		Scene.Add<AutoAimObj> ("AimedAt", g09.minePrefab.transform);
		return g09.gameObject;
	}

	/// <summary>
	/// The final boss: its hands (each on a holder, the first part what moves, aimed at), its face
	/// under the animated head, Heidi giving advice, the skeletons' bodies and where they rise,
	/// its stalagmites, fireballs and rock pools, and Heidi's two pieces of advice.
	/// </summary>
	static GameObject G10 ()
	{
		ChallengeG10SuperDemon g10 = Challenge<ChallengeG10SuperDemon> ("G10", new[] { 1 }, "levelHell", "coachPV");
		g10.handL = Hand ("HandL", g10, true);
		g10.handR = Hand ("HandR", g10, false);
		GameObject head = Scene.Object ("Head", g10.transform);
		head.AddComponent<Animator> ();
		g10.faceAnimator = Scene.Add<FinalBossFaceAnimator> ("Face", head.transform);
		g10.heidiAnimator = Scene.Add<StoryAnimator> ("Heidi", g10.transform);
		g10.skeletonAnimator = SkeletonPrefab ("SkeletonAnimator");
		g10.skeletonAnimator.AddComponent<PlayerAnimator> ();
		g10.skeletonRagdoll = SkeletonPrefab ("SkeletonRagdoll");
		g10.spawnPositions = Transforms ("SkeletonSpawn", 4, g10.transform);
		g10.stalagPrefab = StoryStalag ();
		g10.fireballPrefab = FireBallPrefab ("LavaBall");
		g10.stalagRocksPoolPrefab = Scene.Prefab<BallGraphics> ("StalagRocks").gameObject;
		for (int i = 0; i < 3; i++)
			Scene.Object ("Rock" + i, g10.stalagRocksPoolPrefab.transform);
		g10.advices = Scene.Clips (2);
		return g10.gameObject;
	}

	/// <summary>
	/// A hand of the final boss on its holder: what it moves is its first part; its triggers, flat
	/// and on edge.
	/// </summary>
	static GameObject Hand (string name, ChallengeG10SuperDemon boss, bool left)
	{
		GameObject hand = OnRig (name, boss.transform);
		FinalBossHandAnimator animator = hand.AddComponent<FinalBossHandAnimator> ();
		animator.challenge = boss;
		animator.left = left;
		hand.AddComponent<AutoAimObj> ();
		Scene.Object ("Palm", hand.transform);
		Transform triggers = Scene.Object ("Triggers", hand.transform).transform;
		Scene.Object ("Flat", triggers);
		Scene.Object ("Edge", triggers);
		if (left)
			boss.handLTriggers = triggers;
		else
			boss.handRTriggers = triggers;
		return hand;
	}

	/// <summary>
	/// The arena's stalagmite with the body the bosses' fireballs strike.
	/// </summary>
	static GameObject StoryStalag ()
	{
		PlayerEvent_Stalag stalag = ArenaScenes.Stalag ().GetComponent<PlayerEvent_Stalag> ();
		stalag.stalagRigidbodyCollider = Scene.Add<StalagRigidbodyCollider> ("StalagBody", stalag.transform);
		stalag.stalagRigidbodyCollider.stalag = stalag;
		EngineHost.LeaveEmpty (stalag.stalagRigidbodyCollider, "challengeG09", "challengeG10");
		stalag.stalagRigidbodyCollider.gameObject.AddComponent<Rigidbody> ().isKinematic = true;
		stalag.stalagRigidbodyCollider.gameObject.SetActive (false);
		return stalag.gameObject;
	}

	/// <summary>
	/// A fireball: its flame, the ball (its first part, the fire in it), its shadow, and what the
	/// throws aim at.
	/// </summary>
	static GameObject FireBallPrefab (string name)
	{
		FireBall fireball = Scene.Prefab<FireBall> (name);
		EngineHost.LeaveEmpty (fireball, "fissure");
		Scene.Object ("Fire", Scene.Object ("Ball", fireball.transform).transform);
		Scene.Object ("Shadow", fireball.transform);
		Scene.Add<AutoAimObj> ("AimedAt", fireball.transform);
		fireball.fire = Scene.Add<ParticleSystem> ("Flame", fireball.transform);
		return fireball.gameObject;
	}

	/// <summary>
	/// A skeleton's body, in place of a player's: its own renderers, the last three its team band.
	/// </summary>
	static GameObject SkeletonPrefab (string name)
	{
		GameObject skeleton = Scene.Prefab (name);
		skeleton.AddComponent<CustomAnimator> ().customRenderers = Renderers (4, skeleton.transform);
		PlayerVisuals visuals = skeleton.AddComponent<PlayerVisuals> ();
		visuals.isCustomAnimator = true;
		EngineHost.LeaveEmpty (visuals, "playerMaterial");
		return skeleton;
	}

	/// <summary>
	/// The finals: the faces of the waxers and streakers that come in, and the three hazards'
	/// icons.
	/// </summary>
	static GameObject G11 ()
	{
		ChallengeG11Finals g11 = MatchChallenge<ChallengeG11Finals> ("G11", new[] { 2 });
		g11.waxerFaces = new List<int> { 3, 4 };
		g11.streakerFaces = new List<int> { 5, 6 };
		for (int i = 0; i < 3; i++)
			g11.spawnIcons.Add (Scene.Prefab ("HazardIcon" + i));
		return g11.gameObject;
	}

	/// <summary>
	/// The whale's fight: the whale, its skin its first part.
	/// </summary>
	static GameObject G07 ()
	{
		ChallengeG07Whale g07 = Challenge<ChallengeG07Whale> ("G07", new[] { 1 });
		g07.whaleBossAnimator = Scene.Add<WhaleBossAnimator> ("WhaleBoss", g07.transform);
		g07.whaleBossAnimator.challengeWhale = g07;
		Scene.Object ("Skin", g07.whaleBossAnimator.transform);
		return g07.gameObject;
	}

	static GameObject C10 ()
	{
		C10 c10 = Cutscene<C10> (bjorn, jerome, captain, activist1, activist2);
		c10.whaleBoss = Whale (c10.transform);
		return c10.gameObject;
	}

	static GameObject C11 ()
	{
		C11 c11 = Cutscene<C11> (bjorn, jerome, captain);
		c11.whaleBoss = Whale (c11.transform);
		return c11.gameObject;
	}

	/// <summary>
	/// The whale a cutscene shows, not the challenge's.
	/// </summary>
	static GameObject Whale (Transform cutscene)
	{
		WhaleBossAnimator whale = Scene.Add<WhaleBossAnimator> ("WhaleBoss", cutscene);
		EngineHost.LeaveEmpty (whale, "challengeWhale");
		return whale.gameObject;
	}

	static GameObject C02 ()
	{
		C02 c02 = Cutscene<C02> (bjorn, jerome, coach, heidi, poul, devil, practice1, practice2);
		Feet (c02, 0, 1, 3, 4);
		return c02.gameObject;
	}

	static GameObject C17 ()
	{
		C17 c17 = Cutscene<C17> (bjorn, jerome, heidi, miguel, referee, poul);
		Feet (c17, 0);
		return c17.gameObject;
	}

	/// <summary>
	/// The credits: what scrolls up, the logo at its foot (the scroll ends as the logo passes the
	/// middle).
	/// </summary>
	static GameObject Credits ()
	{
		GameObject credits = Scene.Prefab ("Credits");
		Scene.Object ("Logo", credits.transform).transform.localPosition = new Vector3 (0, -20, 0);
		return credits;
	}

	static GameObject C03 ()
	{
		C03 c03 = Cutscene<C03> (bjorn, jerome, hippie1, hippie2, finn);
		Feet (c03, 0, 1);
		c03.chapterThreeCam = OnRig ("ChapterThreeCam", c03.transform);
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
	/// What the story adds to the scene: the characters the cutscenes borrow, as many as the
	/// largest cutscene names, each a rig with its body, animator, voice and story animator; the
	/// world's sounds; the cries of a single player's downed characters; the single player's guide
	/// for the AI partner; and the reach of a downed player's revive.
	/// </summary>
	static void AddStoryCharacters (GameManager game)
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

		Scene.Add<EnvironmentSounds> ("EnvironmentSounds");
		for (int i = 0; i < 2; i++)
			game.singleplayerReviceClip.Add (Scene.Add<SoundScript> ("Revive" + i, game.transform));
		GameObject avoid = Scene.Prefab<SinglePlayerAvoid> ("SinglePlayerAvoid").gameObject;
		for (int i = 0; i < 3; i++)
			Scene.Object ("Point" + i, avoid.transform);
		PlayerMove player = game.playerPrefab.GetComponent<PlayerMove> ();
		player.AIscript.singlePlayerAvoid = avoid;
		// Around a downed player's body, where a teammate stands to revive him; named alike in
		// the character, as the ragdoll's bones are.
		Scene.Object ("ReviveSphere", player.animatorObj.transform.FindChild ("Human_Pelvis"));
		GameObject revive = Scene.Object ("ReviveSphere", player.ragdollObj.transform.FindChild ("Human_Pelvis"));
		revive.tag = "ReviveSphere";
		SphereCollider reach = revive.AddComponent<SphereCollider> ();
		reach.isTrigger = true;
		reach.radius = 3;
		revive.AddComponent<PlayerReference> ().playermove = player;
	}

	/// <summary>
	/// What the story's characters wear: the coach's glasses, the coach's and Miguel's second
	/// accessory a whistle on a cord, Björn's and an activist's a band that is no face accessory;
	/// and the heart Björn's love shows, its hearts the fourth part.
	/// </summary>
	static void StoryLooks (PlayerPublic players)
	{
		Transform whistle = players.accessoryList [1].transform;
		Scene.Object ("Cord", whistle);
		Scene.Add<FollowTransform> ("Whistle", whistle);
		players.accessoryList [3].GetComponent<PlayerAccessory> ().noneFacialAccessory = true;
		foreach (int character in new[] { coach, demonCoach }) {
			players.characters [character].glasses = 4;
			players.characters [character].hair = "Hair";
		}
		players.headVisualsList.Add (Scene.Prefab<SkinnedMeshRenderer> ("Hair").gameObject);
		players.headVisualsList [2].AddComponent<PlayerFace> ();
		players.characters [coach].accessories = new List<int> { 1 };
		players.characters [demonCoach].accessories = new List<int> { 1, 2 };
		foreach (int character in new[] { miguel, devil, finn })
			players.characters [character].accessories = new List<int> { 0, 1 };
		foreach (int character in new[] { captain, heidi, activist1 })
			players.characters [character].accessories = new List<int> { 0 };
		foreach (int character in new[] { bjorn, activist2 })
			players.characters [character].accessories = new List<int> { 3 };
		Transform love = players.accessoryList [23].transform;
		for (int i = 0; i < 3; i++)
			Scene.Object ("Part" + i, love);
		Scene.Add<CustomParticles> ("Hearts", love);
	}
}
