using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

/// <summary>
/// The harassments an eliminated player sends, three an arena, as the prefabs the arenas'
/// spawners instantiate: the instance root carrying the GameInstance (the events find it as their
/// parent), the event's script on its child at the rim (the crosshair's side of the arena, local z
/// -28), and the parts the script moves, shows and looks up as children of their own, so each copy
/// has its own. Which events an arena sends is read from the code: the challenges that send an
/// arena's harassments by index, and the texts the events show.
/// </summary>
public static class Harassments
{
	const float rim = -27f;

	public static GameObject Prefab (int level, int index)
	{
		switch (level * 3 + index) {
		case 0: return Boner ();
		case 1: return Streaker ();
		case 2: return Balloons ();
		case 3: return Swan ();
		case 4: return Fishingrod ();
		case 5: return Frisbee ();
		case 6: return Crabs ();
		case 7: return BeachBallShooter ();
		case 8: return LandShark ();
		case 9: return Whale ();
		case 10: return Ligthning ();
		case 11: return Waterhose ();
		case 12: return Arm ();
		case 13: return Angel ();
		default: return BallShooter ();
		}
	}

	/// <summary>
	/// The floor waxer: a waxing character that kills whom it runs into, laying slippery wax behind
	/// it; a ball stops it.
	/// </summary>
	static GameObject Boner ()
	{
		PlayerEvent_Boner boner = Event<PlayerEvent_Boner> ("Boner", "Waxed out");
		Body (boner, false);
		boner.tag = "Challenge";
		boner.gameObject.AddComponent<CapsuleCollider> ().center = new Vector3 (0, 1.5f, 0);
		boner.ragdollObj = Character (boner.transform, "Ragdoll");
		boner.ragdoll = Body (boner.ragdollObj.transform.GetChild (0).gameObject, true);
		boner.skeletonObj = Scene.Object ("Skeleton", boner.transform);
		boner.skeletonObj.SetActive (false);
		boner.playerEventAI.playerEventType = PlayerEventAI.PlayerEventType.Kill;
		Parts (boner);
		return Root (boner);
	}

	/// <summary>
	/// The streaker: runs in from the rim and clings to the player it meets, who must wiggle the
	/// sticks to shake it off; a ball or the waxer stops it.
	/// </summary>
	static GameObject Streaker ()
	{
		PlayerEvent_Streaker streaker = Event<PlayerEvent_Streaker> ("Streaker", "");
		streaker.tag = "Streaker";
		Trigger (streaker.gameObject, 1.5f);
		streaker.streakerAnimator = Character (streaker.transform, "Animator");
		streaker.pvAnimator = streaker.streakerAnimator.GetComponent<PlayerVisuals> ();
		streaker.playerAnimator = streaker.streakerAnimator.GetComponent<PlayerAnimator> ();
		streaker.streakerRagdoll = Character (streaker.transform, "Ragdoll");
		streaker.pvRagdoll = streaker.streakerRagdoll.GetComponent<PlayerVisuals> ();
		streaker.streakerRagdoll.SetActive (false);
		streaker.head = streaker.pvRagdoll.headObj.transform;
		streaker.ballCollider = Solid (Scene.Object ("BallCollider", streaker.transform), "Challenge");
		streaker.instanceCollider = Solid (Scene.Object ("InstanceCollider", streaker.transform), "Streaker");
		streaker.playerEventAI.playerEventType = PlayerEventAI.PlayerEventType.Slow;
		Parts (streaker, "target");
		return Root (streaker);
	}

	/// <summary>
	/// The clown: throws water balloons at the crosshair its sender steers; each leaves a slippery
	/// puddle.
	/// </summary>
	static GameObject Balloons ()
	{
		PlayerEvent_Balloons balloons = Event<PlayerEvent_Balloons> ("Balloons", "");
		balloons.playerAnimator = Character (balloons.transform, "Animator").GetComponent<PlayerAnimator> ();
		balloons.balloonCrosshair = Scene.Object ("balloonCrosshair", balloons.transform);
		balloons.balloonCrosshair.transform.localPosition = new Vector3 (0, 0.1f, 10);
		balloons.balloonColorList = new List<Color> { Color.red, Color.yellow, Color.cyan };
		Bomb bomb = Scene.Prefab<Bomb> ("Balloon");
		bomb.core = Scene.Object ("core", bomb.transform);
		bomb.balloonGraphics = Scene.Add<MeshRenderer> ("balloonGraphics", Scene.Object ("spin", bomb.core.transform).transform);
		bomb.bombShadow = Scene.Add<MeshRenderer> ("bombShadow", bomb.transform).transform;
		balloons.balloonPrefab = bomb.gameObject;
		Parts (balloons);
		return Root (balloons);
	}

	/// <summary>
	/// The swan: charges in from the rim, stuns and hisses at whom it meets, hops the benches; a ball
	/// brings it down as a ragdoll.
	/// </summary>
	static GameObject Swan ()
	{
		PlayerEvent_Swan swan = Event<PlayerEvent_Swan> ("Swan", "");
		swan.tag = "Stun";
		BoxCollider trigger = swan.gameObject.AddComponent<BoxCollider> ();
		trigger.isTrigger = true;
		trigger.center = new Vector3 (0, 1, 0);
		trigger.size = new Vector3 (2, 2, 3);
		swan.gameObject.AddComponent<AutoAimObj> ();
		swan.swanAnimator = SwanBones (swan.transform, "swanAnimator");
		swan.swanAnimator.AddComponent<SwanAnimator> ();
		swan.swanRagdoll = SwanBones (swan.transform, "swanRagdoll");
		swan.swanRagdoll.SetActive (false);
		swan.ragdollPelvis = swan.swanRagdoll.transform.GetChild (1).gameObject.AddComponent<Rigidbody> ();
		swan.ragdollPelvis.gameObject.AddComponent<SphereCollider> ();
		swan.ballCollider = Solid (Scene.Object ("ballCollider", swan.transform), "Challenge");
		swan.feathers = Scene.Object ("feathers", swan.transform);
		swan.feathers.AddComponent<FadeOutEffect> ();
		swan.feathers.SetActive (false);
		Parts (swan);
		return Root (swan);
	}

	/// <summary>
	/// A swan's bones as the animator and the ragdoll share them: the body that fades, and the
	/// pelvis.
	/// </summary>
	static GameObject SwanBones (Transform parent, string name)
	{
		GameObject bones = Scene.Object (name, parent);
		Scene.Add<MeshRenderer> ("SwanAttacking", bones.transform);
		Scene.Object ("Pelvis", bones.transform);
		return bones;
	}

	/// <summary>
	/// The angler: casts a hook from the rim that catches a player (or a swan), who must turn the
	/// sticks to pull free while the angler reels.
	/// </summary>
	static GameObject Fishingrod ()
	{
		PlayerEvent_Fishingrod rod = Event<PlayerEvent_Fishingrod> ("Fishingrod", "");
		rod.playerAnimator = Character (rod.transform, "Angler").GetComponent<PlayerAnimator> ();
		rod.rodTip = Scene.Object ("rodTip", rod.transform).transform;
		rod.rodTip.localPosition = new Vector3 (0, 4, 2);
		rod.hook = Scene.Object ("hook", rod.transform);
		rod.hook.transform.localPosition = rod.rodTip.localPosition;
		rod.hook.AddComponent<Rigidbody> ();
		rod.hook.AddComponent<SphereCollider> ().radius = 0.3f;
		rod.hook.tag = "Hook";
		rod.hookTrigger = Trigger (rod.hook, 1.5f);
		rod.hookTrigger.center = Vector3.zero;
		rod.hook.AddComponent<FishingHookScript> ().fishingrod = rod;
		rod.hook.SetActive (false);
		rod.fakePickup = Scene.Add<BallGraphics> ("fakePickup", rod.hook.transform);
		rod.helperObj = Scene.Add<TutorialControls> ("helperObj", rod.transform);
		for (int i = 0; i < 7; i++)
			rod.helperObj.controllerPrefabs.Add (Scene.Prefab ("Controller" + i));
		rod.helperObj.gameObject.SetActive (false);
		rod.ballShadow = Scene.Add<MeshRenderer> ("ballShadow", rod.transform).transform;
		rod.ballShadow.gameObject.SetActive (false);
		Parts (rod, "sender");
		return Root (rod);
	}

	/// <summary>
	/// The frisbee thrower: a disc flies in from the rim, steered by its sender, and pushes and
	/// stuns whom it meets, turning off each.
	/// </summary>
	static GameObject Frisbee ()
	{
		PlayerEvent_Frisbee frisbee = Event<PlayerEvent_Frisbee> ("Frisbee", "");
		frisbee.playerAnimator = Character (frisbee.transform.parent, "Thrower").GetComponent<PlayerAnimator> ();
		frisbee.frisbeeParent = frisbee.transform;
		frisbee.tag = "PushAndStun";
		frisbee.gameObject.AddComponent<MeshRenderer> ().enabled = false;
		Trigger (frisbee.gameObject, 1f).center = Vector3.zero;
		frisbee.firsbeeCollider = Scene.Object ("firsbeeCollider", frisbee.transform);
		frisbee.firsbeeCollider.AddComponent<Rigidbody> ().isKinematic = true;
		frisbee.firsbeeCollider.AddComponent<SphereCollider> ();
		frisbee.firsbeeCollider.AddComponent<FrisbeeCollider> ().firsbee = frisbee;
		frisbee.wallCollider = Scene.Object ("wallCollider", frisbee.transform.parent);
		frisbee.wallCollider.SetActive (false);
		Parts (frisbee);
		frisbee.playerAnimator.transform.localPosition = new Vector3 (0, 0, rim - 1);
		return Root (frisbee);
	}

	/// <summary>
	/// The crab thrower: throws seven crabs at the crosshair its sender steers; they chase and clamp
	/// onto players.
	/// </summary>
	static GameObject Crabs ()
	{
		PlayerEvent_Crabs crabs = Event<PlayerEvent_Crabs> ("Crabs", "");
		crabs.playerAnimator = Character (crabs.transform, "Animator").GetComponent<PlayerAnimator> ();
		crabs.crabCrosshair = Scene.Object ("crabCrosshair", crabs.transform);
		crabs.crabCrosshair.transform.localPosition = new Vector3 (0, 0.1f, 10);
		crabs.crabPrefab = ArenaScenes.Crab ();
		Parts (crabs);
		return Root (crabs);
	}

	/// <summary>
	/// The slingshot: a character on the rim shoots a beach ball into the arena, aimed by its
	/// sender; the ball pushes whom it hits.
	/// </summary>
	static GameObject BeachBallShooter ()
	{
		PlayerEvent_BeachBallShooter shooter = Event<PlayerEvent_BeachBallShooter> ("BeachBallShooter", "");
		shooter.playerAnimator = Character (shooter.transform, "Animator");
		shooter.slingshot = Scene.Object ("slingshot", shooter.transform);
		shooter.slingshot.AddComponent<SlingshotAnimator> ();
		shooter.shootPosition = Scene.Object ("shootPosition", shooter.transform).transform;
		shooter.shootPosition.localPosition = new Vector3 (0, 5.5f, 2);
		shooter.beachBallPrefab = BeachBall ();
		Parts (shooter);
		return Root (shooter);
	}

	/// <summary>
	/// A beach ball as its code finds it: its graphics' parent and its shadow, then (third) the
	/// ball with its body and the trigger that pushes players.
	/// </summary>
	static GameObject BeachBall ()
	{
		GameObject root = Scene.Prefab ("BeachBall");
		GameObject graphics = Scene.Object ("Graphics", root.transform);
		Scene.Object ("shadow", root.transform);
		BeachBall ball = Scene.Add<BeachBall> ("Ball", root.transform);
		ball.tag = "BeachBall";
		ball._parentTransform = graphics.transform;
		ball.beachBallGraphics = Scene.Object ("beachBallGraphics", graphics.transform).transform;
		ball.shadow = root.transform.GetChild (1);
		ball.gameObject.AddComponent<Rigidbody> ();
		ball.gameObject.AddComponent<SphereCollider> ().radius = 1.5f;
		ball.gameObject.AddComponent<PushableObj> ();
		ball.beachballTrigger = Scene.Object ("BeachBallTrigger", ball.transform);
		ball.beachballTrigger.tag = "BeachBall";
		Trigger (ball.beachballTrigger, 2f).center = Vector3.zero;
		ball.fizzState = Scene.Object ("fizzState", ball.transform);
		ball.fizzState.SetActive (false);
		ball.explosionEffects = Scene.Object ("explosionEffects", ball.transform);
		ball.explosionEffects.SetActive (false);
		Parts (ball);
		return root;
	}

	/// <summary>
	/// The land shark: its fin runs under the sand, steered by its sender, and throws up the first
	/// player it reaches.
	/// </summary>
	static GameObject LandShark ()
	{
		PlayerEvent_LandShark shark = Event<PlayerEvent_LandShark> ("LandShark", "");
		Trigger (shark.gameObject, 1.5f);
		shark.pushUpCollider = Scene.Object ("pushUpCollider", shark.transform);
		shark.pushUpCollider.tag = "PushUp";
		Trigger (shark.pushUpCollider, 1.5f);
		shark.pushUpParent = Scene.Object ("pushUpParent", shark.transform).transform;
		shark.SharkGraphics = Scene.Add<SharkAnimators> ("SharkGraphics", shark.transform);
		Parts (shark.SharkGraphics);
		Parts (shark);
		return Root (shark);
	}

	/// <summary>
	/// The whale: lands from the sea at the crosshair, killing whom it lands on and pushing crates
	/// away, lies as a wall that bites and whips its tail at whom comes near, and sinks back.
	/// </summary>
	static GameObject Whale ()
	{
		PlayerEvent_Whale whale = Scene.Prefab<PlayerEvent_Whale> ("Whale");
		whale.gameInstance = whale.gameObject.AddComponent<GameInstance> ();
		whale.gameInstance.hitText = "Eaten by the whale";
		whale.playerEventAI = Scene.Add<PlayerEventAI> ("AI", whale.transform);
		EngineHost.LeaveEmpty (whale.playerEventAI, "pathAvoid");
		whale.playerEventAI.gameObject.SetActive (false);
		Transform body = Scene.Object ("Body", whale.transform).transform;
		whale.killCollider = Scene.Add<MeshCollider> ("killCollider", body);
		whale.killCollider.tag = "Challenge";
		Mesh mesh = Box (8, 4, 12);
		whale.killCollider.gameObject.AddComponent<MeshFilter> ().mesh = mesh;
		Body (whale.killCollider, false);
		whale.killCollider.gameObject.SetActive (false);
		whale.pushTrigger = Scene.Add<SphereCollider> ("pushTrigger", body);
		whale.pushTrigger.tag = "PushAway";
		whale.pushTrigger.isTrigger = true;
		whale.pushTrigger.radius = 9;
		whale.pushTrigger.enabled = false;
		whale.wallCollider = Scene.Add<MeshCollider> ("wallCollider", body);
		whale.wallCollider.tag = "Whale";
		whale.wallCollider.gameObject.layer = 9;
		whale.wallCollider.gameObject.AddComponent<MeshFilter> ().mesh = mesh;
		whale.wallCollider.enabled = false;
		whale.biteCollider = Attack (body, "biteCollider", new Vector3 (0, 1.5f, 7));
		whale.tailWhipCollider = Attack (body, "tailWhipCollider", new Vector3 (0, 1.5f, -7));
		whale.landBlast = Scene.Object ("landBlast", body);
		whale.landBlast.AddComponent<BallHitScript> ();
		whale.landBlast.SetActive (false);
		whale.whaleAnimator = Scene.Object ("whaleAnimator", body);
		whale.whaleAnimator.AddComponent<WhaleAnimator> ();
		whale.shadow = Scene.Object ("shadow", body);
		Parts (whale);
		Parts (whale.gameInstance);
		body.localPosition = new Vector3 (0, 0, rim + 5);
		return whale.gameObject;
	}

	/// <summary>
	/// A part of the whale that kills whom it strikes while on.
	/// </summary>
	static BoxCollider Attack (Transform body, string name, Vector3 at)
	{
		BoxCollider attack = Scene.Add<BoxCollider> (name, body);
		attack.tag = "Challenge";
		attack.size = new Vector3 (6, 3, 6);
		attack.transform.localPosition = at;
		attack.enabled = false;
		Body (attack, false);
		return attack;
	}

	/// <summary>
	/// The whale's body as its mesh colliders meet it: a box of the size given, its base at the
	/// object's feet.
	/// </summary>
	static Mesh Box (float x, float y, float z)
	{
		Mesh mesh = new Mesh ();
		mesh.vertices = new[] { new Vector3 (-x / 2, 0, -z / 2), new Vector3 (x / 2, y, z / 2) };
		return mesh;
	}

	/// <summary>
	/// The lightning: a crosshair its sender steers for two seconds, then a strike that stuns whom
	/// it meets, lights the oil and damages crates.
	/// </summary>
	static GameObject Ligthning ()
	{
		PlayerEvent_Ligthning ligthning = Event<PlayerEvent_Ligthning> ("Ligthning", "");
		ligthning.ligthningObj = Scene.Object ("lightning", ligthning.transform);
		Scene.Object ("Bolt", ligthning.ligthningObj.transform);
		ligthning.stunTrigger = Scene.Add<SphereCollider> ("stunTrigger", ligthning.transform);
		ligthning.stunTrigger.tag = "Stun";
		ligthning.stunTrigger.isTrigger = true;
		ligthning.stunTrigger.radius = 3;
		ligthning.stunTrigger.enabled = false;
		// Where it has struck it lights the first oil it touches.
		ligthning.ignigter = Scene.Object ("ignigter", ligthning.transform);
		ligthning.ignigter.AddComponent<SlipperyManipulator> ().ignite = true;
		Trigger (ligthning.ignigter, 2).center = Vector3.zero;
		Body (ligthning.ignigter, true);
		ligthning.ignigter.SetActive (false);
		ligthning.playerEventAI.playerEventType = PlayerEventAI.PlayerEventType.Stun;
		Parts (ligthning);
		return Root (ligthning, rim + 3);
	}

	/// <summary>
	/// The water hose: slides in from the sea and sprays, steered by its sender, pushing crates and
	/// leaving slippery water.
	/// </summary>
	static GameObject Waterhose ()
	{
		PlayerEvent_Waterhose hose = Event<PlayerEvent_Waterhose> ("Waterhose", "");
		hose.playerEventAI.playerEventType = PlayerEventAI.PlayerEventType.Slow;
		for (int i = 0; i < 4; i++)
			Scene.Object ("Bone" + i, hose.transform).transform.localPosition = new Vector3 (-2 * i, 0, 0);
		hose.waterEnd = hose.transform.GetChild (hose.transform.childCount - 1);
		hose.splash = Scene.Object ("splash", hose.transform).transform;
		hose.splash.gameObject.AddComponent<FadeOutEffect> ();
		hose.slipperyPrefab = Slippery ();
		Parts (hose);
		// It slides in along its own -x, from out at sea to the rim.
		return Root (hose, rim - 54, 90);
	}

	/// <summary>
	/// The arm from below: rises at the crosshair, turns to the nearest opponent, grabs and holds
	/// him; a ball breaks it.
	/// </summary>
	static GameObject Arm ()
	{
		PlayerEvent_Arm arm = Event<PlayerEvent_Arm> ("Arm", "Grabbed by the arm");
		arm.armAnimator = Scene.Add<ArmAnimator> ("armAnimator", arm.transform);
		arm.catchArm = Scene.Object ("catchArm", arm.transform);
		arm.catchTrigger = Scene.Add<CapsuleCollider> ("catchTrigger", arm.catchArm.transform);
		arm.catchTrigger.tag = "Hook";
		arm.catchTrigger.isTrigger = true;
		arm.catchTrigger.radius = 2;
		arm.catchTrigger.height = 6;
		arm.catchTrigger.transform.localPosition = new Vector3 (0, 1, 8);
		arm.catchTrigger.enabled = false;
		arm.holdArm = Scene.Object ("holdArm", arm.transform);
		arm.holdArm.SetActive (false);
		arm.catchRagdoll = ArmBones (arm.transform, "catchRagdoll");
		arm.holdRagdoll = ArmBones (arm.transform, "holdRagdoll");
		arm.ballCollider = Solid (Scene.Object ("ballCollider", arm.transform), "Challenge");
		arm.playerCollider = Scene.Object ("playerCollider", arm.transform);
		arm.hand = Scene.Object ("hand", arm.transform).transform;
		arm.handGizmo = Scene.Object ("handGizmo", arm.transform).transform;
		arm.playerEventAI.playerEventType = PlayerEventAI.PlayerEventType.Kill;
		Parts (arm, "sender");
		return Root (arm, rim + 5);
	}

	/// <summary>
	/// An arm's ragdoll, hidden until the arm breaks: as many bones as the arm it stands for.
	/// </summary>
	static GameObject ArmBones (Transform parent, string name)
	{
		GameObject bones = Scene.Object (name, parent);
		Scene.Object ("Bone", bones.transform).AddComponent<Rigidbody> ();
		Scene.Add<MeshRenderer> ("Renderer", bones.transform);
		bones.SetActive (false);
		return bones;
	}

	/// <summary>
	/// The angel: plays in from the rim and blows a cone of wind its sender turns, pushing players
	/// along it.
	/// </summary>
	static GameObject Angel ()
	{
		PlayerEvent_Angel angel = Event<PlayerEvent_Angel> ("Angel", "");
		angel.angelObj = Scene.Object ("angelObj", angel.transform);
		Scene.Add<MeshRenderer> ("Angel", angel.angelObj.transform);
		Scene.Add<MeshRenderer> ("JesusGuitar", angel.angelObj.transform);
		angel.windtriggerObj = Scene.Object ("windtriggerObj", angel.transform);
		angel.windTrigger = Scene.Add<BoxCollider> ("windTrigger", angel.windtriggerObj.transform);
		angel.windTrigger.tag = "Wind";
		angel.windTrigger.isTrigger = true;
		angel.windTrigger.size = new Vector3 (12, 6, 40);
		angel.windTrigger.center = new Vector3 (0, 3, 20);
		angel.windMovement = angel.windTrigger.gameObject.AddComponent<WindMovement> ();
		angel.windMovement.source = angel.transform;
		angel.windTrigger.gameObject.SetActive (false);
		angel.shadowObj = Scene.Object ("shadowObj", angel.transform);
		angel.shadowObj.AddComponent<Projector> ().material = new Material (Shader.Find ("Projector/Multiply"));
		Parts (angel);
		return Root (angel);
	}

	/// <summary>
	/// The cannon: rolls up at the rim, is aimed by its sender and fires two angled super balls and
	/// a straight one.
	/// </summary>
	static GameObject BallShooter ()
	{
		PlayerEvent_BallShooter shooter = Event<PlayerEvent_BallShooter> ("BallShooter", "");
		shooter.shootPosition = Scene.Object ("shootPosition", shooter.transform).transform;
		shooter.shootPosition.localPosition = new Vector3 (0, 2.5f, 2.5f);
		Parts (shooter);
		return Root (shooter);
	}

	/// <summary>
	/// The wax and water puddles the events leave, from the object pool.
	/// </summary>
	public static GameObject Slippery ()
	{
		return Puddle ("Slippery", "Slippery").gameObject;
	}

	/// <summary>
	/// A puddle the players slide (or, oil, slow down) in by its tag, with the fire it hides until
	/// it burns.
	/// </summary>
	public static Slippery Puddle (string name, string tag)
	{
		Slippery puddle = Scene.Prefab<Slippery> (name);
		puddle.tag = tag;
		puddle.thisCollider = puddle.gameObject.AddComponent<CapsuleCollider> ();
		puddle.thisCollider.isTrigger = true;
		puddle.igniteTrigger = Scene.Object ("FireCollider", puddle.transform).transform;
		puddle.igniteTrigger.tag = "PushAndKill";
		puddle.igniteTrigger.gameObject.AddComponent<SphereCollider> ().isTrigger = true;
		puddle.igniteTrigger.gameObject.SetActive (false);
		EngineHost.LeaveEmpty (puddle, "superPath", "lightningEffect", "igniteParticle", "pathSphere", "overlay");
		return puddle;
	}

	/// <summary>
	/// The instance root with its sounds and hit text, and the event on its child at the rim with
	/// its danger hint for the bots on a child of its own.
	/// </summary>
	static T Event<T> (string name, string hitText) where T : MonoBehaviour
	{
		GameInstance instance = Scene.Prefab<GameInstance> (name);
		instance.hitText = hitText;
		T script = Scene.Add<T> (name, instance.transform);
		FieldInfo field = typeof (T).GetField ("gameInstance");
		if (field != null)
			field.SetValue (script, instance);
		if (script is PlayerEvent ev) {
			ev.playerEventAI = Scene.Add<PlayerEventAI> ("AI", script.transform);
			EngineHost.LeaveEmpty (ev.playerEventAI, "pathAvoid");
		}
		return script;
	}

	/// <summary>
	/// The instance root's sounds, and the event put in its place once its parts are its children
	/// (a child keeps its place in the world when it is parented, as in Unity).
	/// </summary>
	static GameObject Root (MonoBehaviour script, float z = rim, float yaw = 0)
	{
		script.transform.localPosition = new Vector3 (0, 0, z);
		script.transform.localEulerAngles = new Vector3 (0, yaw, 0);
		Parts (script.transform.parent.GetComponent<GameInstance> ());
		return script.transform.parent.gameObject;
	}

	/// <summary>
	/// A character the event shows: its animator and visuals on a rig.
	/// </summary>
	static GameObject Character (Transform parent, string name)
	{
		GameObject character = Scene.Object (name, parent);
		MainScene.Rig (character);
		character.AddComponent<PlayerAnimator> ().playerVisuals = character.GetComponent<PlayerVisuals> ();
		return character;
	}

	/// <summary>
	/// A body moved by the script, not by gravity; kinematic when only its triggers count.
	/// </summary>
	static Rigidbody Body (Component part, bool kinematic)
	{
		return Body (part.gameObject, kinematic);
	}

	static Rigidbody Body (GameObject part, bool kinematic)
	{
		Rigidbody body = part.AddComponent<Rigidbody> ();
		body.useGravity = false;
		body.isKinematic = kinematic;
		return body;
	}

	static SphereCollider Trigger (GameObject part, float radius)
	{
		SphereCollider trigger = part.AddComponent<SphereCollider> ();
		trigger.isTrigger = true;
		trigger.radius = radius;
		trigger.center = new Vector3 (0, 1.5f, 0);
		return trigger;
	}

	static GameObject Solid (GameObject part, string tag)
	{
		part.tag = tag;
		part.AddComponent<CapsuleCollider> ().center = new Vector3 (0, 1.5f, 0);
		return part;
	}

	/// <summary>
	/// Each part the builder left empty (an object, a transform, an engine component or a sound)
	/// gets a child of its own named after the field, as the placeholder rule would make it
	/// but inside the prefab, so that every copy moves, shows and fades its own; but for the
	/// fields the game fills while playing, which stay empty.
	/// </summary>
	internal static void Parts (MonoBehaviour script, params string[] empty)
	{
		EngineHost.LeaveEmpty (script, empty);
		foreach (FieldInfo field in script.GetType ().GetFields ()) {
			Type type = field.FieldType;
			if (field.IsStatic || field.GetValue (script) as UnityEngine.Object != null || Array.IndexOf (empty, field.Name) >= 0)
				continue;
			object part = null;
			if (type == typeof (GameObject))
				part = Scene.Object (field.Name, script.transform);
			else if (type == typeof (Transform))
				part = Scene.Object (field.Name, script.transform).transform;
			else if (type == typeof (Renderer))
				part = Scene.Add<MeshRenderer> (field.Name, script.transform);
			else if (type == typeof (SoundScript) || typeof (Component).IsAssignableFrom (type) && type.Assembly == typeof (GameObject).Assembly && !type.IsAbstract)
				part = Scene.Object (field.Name, script.transform).AddComponent (type);
			if (part != null)
				field.SetValue (script, part);
		}
	}
}
