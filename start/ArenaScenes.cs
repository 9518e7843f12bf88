using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

/// <summary>
/// Build indices 3..7: the five arenas (level 0 Gym, 1 Roundabout, 2 Beach, 3 OilRig, 4 Hell), loaded
/// additively by GameManager.ChangeLevel. Each holds its Level script and the level's Public script on one
/// object, the props whose scripts the level calls as its children, and the prefabs it instantiates
/// under an inactive object of their own (so only their copies run, and like assets they outlive the
/// level object that ChangeLevel destroys). The placeholder rules make the rest.
/// </summary>
public static class ArenaScenes
{
	static GameObject prefabs;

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
		PoelsevognScript cart = Prefab<PoelsevognScript> ("Poelsevogn");
		cart.poelsevognObj = Child (cart.gameObject, "poelsevognObj");
		Child (cart.poelsevognObj, "mesh").AddComponent<MeshRenderer> ();
		cart.poelsevognObj.AddComponent<PoelsevognAnimator> ();
		Child (cart.gameObject, "man").AddComponent<PoelsemandAnimator> ();
		OwnSounds (cart);
		gym.poelsevognPrefab = cart.gameObject;
		gym.currentPoelsevogn = None ();
		OwnSounds (gym);
	}

	static void Roundabout ()
	{
		Level_Roundabout roundabout = Arena<Level_Roundabout, Level_RoundaboutPublic> (1, 3);
		Beehive hive = Prefab<Beehive> ("Beehive");
		hive.pickup = Child (hive.gameObject, "pickup");
		Rigidbody body = hive.gameObject.AddComponent<Rigidbody> ();
		body.isKinematic = true;
		body.useGravity = false;
		roundabout.beehivePrefab = hive.gameObject;
		roundabout.beehive = None ();
		PlayerEventAI bus = Prefab<PlayerEventAI> ("Bus");
		bus.pathAvoid = None<PathAvoid> ();
		roundabout.busPrefab = bus.gameObject;
		roundabout.bus = None ();
		roundabout.swimmingSwan = Prop<SwanAnimator> (roundabout, "Swan");
		for (int i = 0; i < 3; i++)
			roundabout.beeSpawnTransforms.Add (OnRing (Child (roundabout.gameObject, "BeeSpawn" + i), i * 120, 26, 6).transform);
		for (int i = 0; i < 4; i++) {
			Breakable bench = Prop<Breakable> (roundabout, "Bench" + i);
			bench.tag = "Wall";
			bench.gameObject.AddComponent<BoxCollider> ();
			bench.intactObj = Child (bench.gameObject, "intactObj");
			bench.brokenObj = Child (bench.gameObject, "brokenObj");
			OnRing (bench.gameObject, 45 + i * 90, 22, 0);
			roundabout.benches.Add (bench);
		}
		OwnSounds (roundabout);
	}

	static void Beach ()
	{
		Level_Beach beach = Arena<Level_Beach, Level_BeachPublic> (2, 3);
		beach.swimsuit = true;
		beach.slowBallMaterial = true;
		GameObject crab = Child (prefabs, "Crab");
		Crab crabScript = Child (crab, "crab").AddComponent<Crab> ();
		crabScript.gameObject.AddComponent<CrabAnimator> ();
		crabScript.shadow = Child (crab, "shadow").transform;
		crabScript.attatchCollider = Child (crabScript.gameObject, "attatchCollider");
		crabScript.followCollider = Child (crabScript.gameObject, "followCollider");
		crabScript.aiCollider = Child (crabScript.gameObject, "aiCollider");
		OwnSounds (crabScript);
		beach.crabPrefab = crab;
		beach.stalagPrefab = Stalag ();
		beach.flagObj = Prop<BeachFlag> (beach, "Flag").gameObject;
		beach.tidalWaveGraphics = Prop<WaveAnimator> (beach, "TidalWaveGraphics");
		beach.tidalWaveTail = Prop<WaveTailAnimator> (beach, "TidalWaveTail").gameObject;
		beach.tidalWaveSurf = Prop<BeachWaveSwitch> (beach, "TidalWaveSurf").gameObject;
		OwnSounds (beach);
	}

	static void OilRig ()
	{
		Level_OilRig oilRig = Arena<Level_OilRig, Level_OilRigPublic> (3, 3);
		oilRig.dangerousEdges = true;
		oilRig.waterOffset = Prop<OffsetTexture> (oilRig, "Water");
		oilRig.ships = Prop<Ships> (oilRig, "Ships");
		oilRig.windIndicatorAnimator = Prop<WindIndicatorAnimator> (oilRig, "WindIndicator").gameObject;
		oilRig.throwObj = Child (oilRig.gameObject, "ThrowCrate");
		for (int i = 0; i < 2; i++)
			oilRig.throwSides.Add (Child (oilRig.throwObj, "Side" + i));
		oilRig.fisherman = Fisherman (oilRig.gameObject, oilRig);
		oilRig.fisherManPrefab = Fisherman (prefabs, oilRig).gameObject;
		Box box = Prefab<Box> ("Crate");
		box.gameObject.AddComponent<PushableObj> ();
		box.breakableObj = Child (box.gameObject, "breakableObj");
		for (int i = 0; i < 2; i++) {
			box.sides.Add (Child (box.gameObject, "Side" + i));
			Child (box.sides [i], "piece").AddComponent<MeshRenderer> ();
		}
		OwnSounds (box);
		oilRig.boxPrefab = box.gameObject;
		// BoardsFallOff maps the railing into 28 boards.
		oilRig.wallPieces = new List<GameObject> ();
		for (int i = 0; i < 28; i++)
			oilRig.wallPieces.Add (OnRing (Child (oilRig.gameObject, "Board" + i), i * 11.1f, 29, 0));
		Slippery oil = Prefab<Slippery> ("Oil");
		oil.slipperyType = Slippery.SlipperyType.Oil;
		oil.superPath = None<Slippery> ();
		oil.lightningEffect = None<LightningEffect> ();
		oil.pathSphere = Child (oil.gameObject, "pathSphere");
		oil.pathSphere.AddComponent<PathAvoid> ();
		oilRig.LevelUniqueEntries = new[] { Pooled (oil.gameObject, 20), Pooled (Child (prefabs, "FlyingOil"), 1),
			Pooled (Child (prefabs, "LightningPlayerShadow"), 6), Pooled (Child (prefabs, "LightningBoxShadow"), 3) };
		OwnSounds (oilRig);
	}

	static void Hell ()
	{
		Level_Hell hell = Arena<Level_Hell, Level_HellPublic> (4, 2);
		hell.stalagPrefab = Stalag ();
		FireBall lavaBall = Prefab<FireBall> ("LavaBall");
		lavaBall.fissure = None ();
		lavaBall.fire = Child (lavaBall.gameObject, "fire").AddComponent<ParticleSystem> ();
		OwnSounds (lavaBall);
		hell.lavaBallPrefab = lavaBall.gameObject;
		hell.lavaParent = Child (hell.gameObject, "Lava");
		// The patches the lava balls strike, found by name.
		for (int i = 0; i < 8; i++)
			OnRing (Child (hell.lavaParent, "FireCollider"), i * 45, 14, 0).AddComponent<Lava> ();
		OwnSounds (hell);
	}

	/// <summary>
	/// The level object: the Level script with the lists the game indexes (six scores on a scoreboard
	/// with Box0..Box5 and TeamBattle, the level hazards, the harassment spawners the main scene's
	/// LevelOptions holds for this level, two run-in points), and the level's Public script.
	/// </summary>
	static T Arena<T, TPublic> (int level, int hazards) where T : Level where TPublic : MonoBehaviour
	{
		GameObject root = new GameObject (typeof (T).Name);
		T arena = root.AddComponent<T> ();
		root.AddComponent<TPublic> ();
		prefabs = new GameObject (typeof (T).Name + " prefabs");
		prefabs.SetActive (false);

		GameObject scoreboard = Child (root, "Scoreboard");
		Child (scoreboard, "TeamBattle");
		for (int i = 0; i < 6; i++) {
			Child (scoreboard, "Box" + i);
			ScoreInstanceScript score = Child (scoreboard, "Score" + i).AddComponent<ScoreInstanceScript> ();
			score.colorBox = None ();
			// The digit textures 0..9.
			for (int d = 0; d < 10; d++)
				score.materials.Add (new Texture2D (64, 64) { name = d.ToString () });
			arena.playerScores.Add (score);
		}
		for (int i = 0; i < hazards; i++)
			arena.levelHazards.Add (new Level.LevelHazard ());
		arena.spawnInstances = new List<GameObject> (GameManager.gameManager.levels [level].spawnInstances);
		arena.moveInPositions = new List<Vector3> { new Vector3 (0, 0, 40), new Vector3 (0, 0, 22) };
		return arena;
	}

	/// <summary>The stalagmite both Hell and the Beach (as surfboards) raise; its parts are its own children.</summary>
	static GameObject Stalag ()
	{
		PlayerEvent_Stalag stalag = Prefab<PlayerEvent_Stalag> ("Stalag");
		stalag.gameInstance = stalag.gameObject.AddComponent<GameInstance> ();
		stalag.sender = None<PlayerMove> ();
		stalag.pathAvoid = None<PathAvoid> ();
		stalag.stalagRigidbodyCollider = None<StalagRigidbodyCollider> ();
		stalag.playerEventAI = stalag.gameObject.AddComponent<PlayerEventAI> ();
		stalag.playerEventAI.pathAvoid = None<PathAvoid> ();
		stalag.crossHairObj = Child (stalag.gameObject, "crossHairObj");
		stalag.stalagObj = Child (stalag.gameObject, "stalagObj");
		stalag.pushTrigger = Child (stalag.gameObject, "pushTrigger");
		stalag.staticStalag = Child (stalag.gameObject, "staticStalag");
		stalag.sandDespawnParticle = Child (stalag.gameObject, "sandDespawnParticle");
		stalag.ragdollObj = Child (stalag.gameObject, "ragdollObj");
		Child (stalag.ragdollObj, "piece").AddComponent<MeshRenderer> ();
		stalag.shadow = Child (stalag.gameObject, "shadow").AddComponent<MeshRenderer> ();
		OwnSounds (stalag);
		return stalag.gameObject;
	}

	static FishermanAnimator Fisherman (GameObject parent, Level_OilRig oilRig)
	{
		FishermanAnimator fisherman = Child (parent, "Fisherman").AddComponent<FishermanAnimator> ();
		fisherman.oilRig = oilRig;
		for (int i = 0; i < 2; i++)
			fisherman.boxSides.Add (Child (fisherman.gameObject, "Side" + i));
		OwnSounds (fisherman);
		return fisherman;
	}

	static GameObject Child (GameObject parent, string name)
	{
		GameObject child = new GameObject (name);
		child.transform.SetParent (parent.transform, false);
		return child;
	}

	/// <summary>A prop of the level, its sounds its own.</summary>
	static T Prop<T> (Level level, string name) where T : MonoBehaviour
	{
		T prop = Child (level.gameObject, name).AddComponent<T> ();
		OwnSounds (prop);
		return prop;
	}

	/// <summary>A prefab: an object under the inactive holder carrying the script its root has.</summary>
	static T Prefab<T> (string name) where T : MonoBehaviour
	{
		return Child (prefabs, name).AddComponent<T> ();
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

	/// <summary>
	/// A reference the scene leaves empty ("None"): the placeholder rule fills only fields that hold
	/// nothing, and a destroyed object is null to the game.
	/// </summary>
	static GameObject None ()
	{
		GameObject none = new GameObject ("None");
		Object.DestroyImmediate (none);
		return none;
	}

	static T None<T> () where T : Component
	{
		GameObject none = new GameObject ("None");
		T component = none.AddComponent<T> ();
		Object.DestroyImmediate (none);
		return component;
	}

	/// <summary>
	/// Each SoundScript field the builder left empty gets a SoundScript on a child of its own (the
	/// placeholder rule would hand it the scene's first SoundScript, some other object's sound).
	/// </summary>
	static void OwnSounds (MonoBehaviour script)
	{
		foreach (FieldInfo field in script.GetType ().GetFields ())
			if (field.FieldType == typeof (SoundScript) && field.GetValue (script) == null)
				field.SetValue (script, Child (script.gameObject, field.Name).AddComponent<SoundScript> ());
	}
}
