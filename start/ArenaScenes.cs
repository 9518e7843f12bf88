using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Build indices 3..7: the five arenas (level 0 Gym, 1 Roundabout, 2 Beach, 3 OilRig, 4 Hell), loaded
/// additively by GameManager.ChangeLevel. Each holds its Level script and the level's Public script on one
/// object, the props whose scripts the level calls as its children, and the prefabs it instantiates
/// (kept with the main scene's, so like assets they outlive the level object that ChangeLevel
/// destroys). The placeholder rules make the rest.
/// </summary>
public static class ArenaScenes
{
	public static void Build (int level)
	{
		switch (level) {
		case 0: Gym (); break;
		case 1: Roundabout (); break;
		case 2: Beach (); break;
		case 3: OilRig (); break;
		default: Hell (); break;
		}
	}

	static void Gym ()
	{
		Level_Gym gym = Arena<Level_Gym, Level_GymPublic> (0, 1);
		gym.environment = Prop<GymEnvironment> (gym, "Environment");
		gym.carsten = Prop<GymCrowd> (gym, "Carsten").gameObject;
		PoelsevognScript cart = Scene.Prefab<PoelsevognScript> ("Poelsevogn");
		cart.poelsevognObj = Scene.Object ("poelsevognObj", cart.transform);
		Scene.Add<MeshRenderer> ("mesh", cart.poelsevognObj.transform);
		cart.poelsevognObj.AddComponent<PoelsevognAnimator> ();
		cart.man = Scene.Add<PoelsemandAnimator> ("man", cart.transform).transform;
		// What the waxer and the players meet: the cart's side, which a waxer wrecks, and its push.
		cart.poelsevognCollider = Scene.Object ("poelsevognCollider", cart.transform);
		cart.poelsevognCollider.AddComponent<BoxCollider> ().size = new Vector3 (3, 3, 5);
		cart.poelsevognCollider.AddComponent<PoelsevognCollider> ().poelsevognScript = cart;
		cart.pushCollider = Scene.Object ("pushCollider", cart.transform);
		cart.pushCollider.tag = "PushAway";
		BoxCollider push = cart.pushCollider.AddComponent<BoxCollider> ();
		push.isTrigger = true;
		push.size = new Vector3 (4, 3, 6);
		Harassments.Parts (cart);
		gym.poelsevognPrefab = cart.gameObject;
		EngineHost.LeaveEmpty (gym, "currentPoelsevogn");
		Scene.OwnSounds (gym);
	}

	static void Roundabout ()
	{
		Level_Roundabout roundabout = Arena<Level_Roundabout, Level_RoundaboutPublic> (1, 3);
		Beehive hive = Scene.Prefab<Beehive> ("Beehive");
		hive.pickup = Scene.Object ("pickup", hive.transform);
		Rigidbody body = hive.gameObject.AddComponent<Rigidbody> ();
		body.isKinematic = true;
		body.useGravity = false;
		roundabout.beehivePrefab = hive.gameObject;
		PlayerEventAI bus = Scene.Prefab<PlayerEventAI> ("Bus");
		EngineHost.LeaveEmpty (bus, "pathAvoid");
		roundabout.busPrefab = bus.gameObject;
		EngineHost.LeaveEmpty (roundabout, "beehive", "bus");
		roundabout.swimmingSwan = Prop<SwanAnimator> (roundabout, "Swan");
		for (int i = 0; i < 3; i++)
			roundabout.beeSpawnTransforms.Add (OnRing (Scene.Object ("BeeSpawn" + i, roundabout.transform), i * 120, 26, 6).transform);
		for (int i = 0; i < 4; i++) {
			Breakable bench = Prop<Breakable> (roundabout, "Bench" + i);
			bench.tag = "Wall";
			bench.gameObject.AddComponent<BoxCollider> ();
			bench.intactObj = Scene.Object ("intactObj", bench.transform);
			bench.brokenObj = Scene.Object ("brokenObj", bench.transform);
			OnRing (bench.gameObject, 45 + i * 90, 22, 0);
			roundabout.benches.Add (bench);
		}
		Scene.OwnSounds (roundabout);
	}

	static void Beach ()
	{
		Level_Beach beach = Arena<Level_Beach, Level_BeachPublic> (2, 3);
		beach.swimsuit = true;
		beach.slowBallMaterial = true;
		beach.crabPrefab = Crab ();
		beach.stalagPrefab = Stalag ();
		beach.flagObj = Prop<BeachFlag> (beach, "Flag").gameObject;
		beach.tidalWaveGraphics = Prop<WaveAnimator> (beach, "TidalWaveGraphics");
		beach.tidalWaveTail = Prop<WaveTailAnimator> (beach, "TidalWaveTail").gameObject;
		beach.tidalWaveSurf = Prop<BeachWaveSwitch> (beach, "TidalWaveSurf").gameObject;
		Scene.OwnSounds (beach);
	}

	static void OilRig ()
	{
		Level_OilRig oilRig = Arena<Level_OilRig, Level_OilRigPublic> (3, 3);
		oilRig.dangerousEdges = true;
		oilRig.waterOffset = Prop<OffsetTexture> (oilRig, "Water");
		oilRig.ships = Prop<Ships> (oilRig, "Ships");
		oilRig.windIndicatorAnimator = Prop<WindIndicatorAnimator> (oilRig, "WindIndicator").gameObject;
		oilRig.throwObj = Scene.Object ("ThrowCrate", oilRig.transform);
		oilRig.throwSides = Sides (oilRig.throwObj);
		oilRig.fisherman = Fisherman (oilRig.transform, oilRig);
		oilRig.fisherManPrefab = Fisherman (null, oilRig).gameObject;
		Box box = Scene.Prefab<Box> ("Crate");
		box.gameObject.AddComponent<PushableObj> ();
		box.breakableObj = Scene.Object ("breakableObj", box.transform);
		box.sides = Sides (box.gameObject);
		foreach (GameObject side in box.sides)
			Scene.Add<MeshRenderer> ("piece", side.transform);
		Scene.OwnSounds (box);
		oilRig.boxPrefab = box.gameObject;
		// BoardsFallOff maps the railing into 28 boards.
		oilRig.wallPieces = new List<GameObject> ();
		for (int i = 0; i < 28; i++)
			oilRig.wallPieces.Add (OnRing (Scene.Object ("Board" + i, oilRig.transform), i * 11.1f, 29, 0));
		Slippery oil = Harassments.Puddle ("Oil", "Slow");
		oil.slipperyType = Slippery.SlipperyType.Oil;
		oil.pathSphere = Scene.Add<PathAvoid> ("pathSphere", oil.transform).gameObject;
		oilRig.LevelUniqueEntries = new[] { Pooled (oil.gameObject, 20), Pooled (Scene.Prefab ("FlyingOil"), 1),
			Pooled (Scene.Prefab ("LightningPlayerShadow"), 6), Pooled (Scene.Prefab ("LightningBoxShadow"), 3) };
		Scene.OwnSounds (oilRig);
	}

	static void Hell ()
	{
		Level_Hell hell = Arena<Level_Hell, Level_HellPublic> (4, 2);
		hell.stalagPrefab = Stalag ();
		// The coach's prisoners the story's bosses look to.
		for (int i = 0; i < 2; i++)
			hell.cagedPersons.Add (Scene.Add<StoryAnimator> ("Caged" + i, hell.transform));
		FireBall lavaBall = Scene.Prefab<FireBall> ("LavaBall");
		EngineHost.LeaveEmpty (lavaBall, "fissure");
		lavaBall.fire = Scene.Add<ParticleSystem> ("fire", lavaBall.transform);
		Scene.OwnSounds (lavaBall);
		hell.lavaBallPrefab = lavaBall.gameObject;
		hell.lavaParent = Scene.Object ("Lava", hell.transform);
		// The patches the lava balls strike, found by name.
		for (int i = 0; i < 8; i++)
			OnRing (Sense (Scene.Add<Lava> ("FireCollider", hell.lavaParent.transform).gameObject, "PushAndKill", 3f), i * 45, 14, 0);
		Scene.OwnSounds (hell);
	}

	/// <summary>
	/// The level object: the Level script with the lists the game indexes (six scores on a scoreboard
	/// with Box0..Box5 and TeamBattle, the level hazards, the harassment spawners the main scene's
	/// LevelOptions holds for this level, two run-in points), and the level's Public script.
	/// </summary>
	static T Arena<T, TPublic> (int level, int hazards) where T : Level where TPublic : MonoBehaviour
	{
		T arena = Scene.Add<T> (typeof (T).Name);
		arena.gameObject.AddComponent<TPublic> ();
		Transform scoreboard = Scene.Object ("Scoreboard", arena.transform).transform;
		Scene.Object ("TeamBattle", scoreboard);
		for (int i = 0; i < 6; i++) {
			Scene.Object ("Box" + i, scoreboard);
			ScoreInstanceScript score = Scene.Add<ScoreInstanceScript> ("Score" + i, scoreboard);
			// The digits 0..9; SetScoreBoard gives the score its colour box.
			score.materials = new List<Texture2D> (new Texture2D[10]);
			EngineHost.LeaveEmpty (score, "colorBox");
			arena.playerScores.Add (score);
		}
		for (int i = 0; i < hazards; i++)
			arena.levelHazards.Add (new Level.LevelHazard ());
		arena.spawnInstances = new List<GameObject> (GameManager.gameManager.levels [level].spawnInstances);
		arena.moveInPositions = new List<Vector3> { new Vector3 (0, 0, 40), new Vector3 (0, 0, 22) };
		Ground (arena.transform);
		return arena;
	}

	/// <summary>
	/// The ground balls land on (its top at y 0) and, round the players' circle (radius 28.5, the
	/// levelRadius), the rim balls bounce off: 36 pieces of wall, on layer 9 with the walls the
	/// players and the throws look for.
	/// </summary>
	static void Ground (Transform level)
	{
		GameObject floor = Scene.Object ("Floor", level);
		floor.tag = "Floor";
		BoxCollider ground = floor.AddComponent<BoxCollider> ();
		ground.center = new Vector3 (0, -1, 0);
		ground.size = new Vector3 (70, 2, 70);
		for (int i = 0; i < 36; i++) {
			GameObject wall = OnRing (Scene.Object ("Wall" + i, level), i * 10, 30.5f, 5);
			wall.transform.rotation = Quaternion.Euler (0, i * 10, 0);
			wall.tag = "Wall";
			wall.layer = 9;
			wall.AddComponent<BoxCollider> ().size = new Vector3 (2, 10, 5.5f);
		}
	}

	/// <summary>The crab, on the beach's rim and thrown by a harassment: it moves under a parent of its own, its shadow beside it.</summary>
	internal static GameObject Crab ()
	{
		GameObject crab = Scene.Prefab ("Crab");
		Crab crabScript = Scene.Add<Crab> ("crab", crab.transform);
		crabScript.gameObject.AddComponent<CrabAnimator> ();
		crabScript.shadow = Scene.Object ("shadow", crab.transform).transform;
		// Landed, it clamps onto a player it touches and chases one it sees.
		crabScript.attatchCollider = Sense (Scene.Object ("attatchCollider", crabScript.transform), "Crab", 1.5f);
		crabScript.followCollider = Sense (Scene.Object ("followCollider", crabScript.transform), "CrabFollow", 6f);
		crabScript.attatchCollider.SetActive (false);
		crabScript.followCollider.SetActive (false);
		crabScript.aiCollider = Scene.Object ("aiCollider", crabScript.transform);
		Scene.OwnSounds (crabScript);
		return crab;
	}

	/// <summary>A part that acts on the players it touches, by its tag.</summary>
	static GameObject Sense (GameObject part, string tag, float radius)
	{
		part.tag = tag;
		SphereCollider trigger = part.AddComponent<SphereCollider> ();
		trigger.isTrigger = true;
		trigger.radius = radius;
		return part;
	}

	/// <summary>The stalagmite both Hell and the Beach (as surfboards) raise; its parts are its own children.</summary>
	public static GameObject Stalag ()
	{
		PlayerEvent_Stalag stalag = Scene.Prefab<PlayerEvent_Stalag> ("Stalag");
		stalag.gameInstance = stalag.gameObject.AddComponent<GameInstance> ();
		EngineHost.LeaveEmpty (stalag, "sender", "pathAvoid", "stalagRigidbodyCollider");
		stalag.playerEventAI = stalag.gameObject.AddComponent<PlayerEventAI> ();
		EngineHost.LeaveEmpty (stalag.playerEventAI, "pathAvoid");
		stalag.crossHairObj = Scene.Object ("crossHairObj", stalag.transform);
		// A pillar the balls bounce off and the players cannot walk through, once it is up; as it
		// rises it throws whom it comes up under, its push three levels down.
		stalag.tag = "Wall";
		stalag.gameObject.layer = 9;
		stalag.gameObject.AddComponent<BoxCollider> ().enabled = false;
		stalag.stalagObj = Scene.Object ("stalagObj", stalag.transform);
		stalag.pushTrigger = Sense (Scene.Object ("PushTriggerStalag", Scene.Object ("Pivot", stalag.stalagObj.transform).transform), "PushAndKill", 0.6f);
		stalag.staticStalag = Scene.Object ("staticStalag", stalag.transform);
		stalag.sandDespawnParticle = Scene.Object ("sandDespawnParticle", stalag.transform);
		stalag.ragdollObj = Scene.Object ("ragdollObj", stalag.transform);
		Scene.Add<MeshRenderer> ("piece", stalag.ragdollObj.transform);
		stalag.shadow = Scene.Add<MeshRenderer> ("shadow", stalag.transform);
		Scene.OwnSounds (stalag);
		return stalag.gameObject;
	}

	/// <summary>The crate thrower, in the level or (parent null) as the prefab ResetLevel renews him from.</summary>
	static FishermanAnimator Fisherman (Transform parent, Level_OilRig oilRig)
	{
		FishermanAnimator fisherman = parent ? Scene.Add<FishermanAnimator> ("Fisherman", parent) : Scene.Prefab<FishermanAnimator> ("Fisherman");
		fisherman.oilRig = oilRig;
		fisherman.boxSides = Sides (fisherman.gameObject);
		Scene.OwnSounds (fisherman);
		return fisherman;
	}

	/// <summary>A crate's two sides, one picked at random for each throw.</summary>
	static List<GameObject> Sides (GameObject crate)
	{
		return new List<GameObject> { Scene.Object ("Side0", crate.transform), Scene.Object ("Side1", crate.transform) };
	}

	/// <summary>A prop of the level, its sounds its own.</summary>
	static T Prop<T> (Level level, string name) where T : MonoBehaviour
	{
		T prop = Scene.Add<T> (name, level.transform);
		Scene.OwnSounds (prop);
		return prop;
	}

	static ObjectPool.ObjectPoolEntry Pooled (GameObject prefab, int count)
	{
		return new ObjectPool.ObjectPoolEntry { prefab = prefab, count = count };
	}

	static GameObject OnRing (GameObject go, float angle, float radius, float height)
	{
		go.transform.position = Quaternion.Euler (0, angle, 0) * new Vector3 (radius, height, 0);
		return go;
	}
}
