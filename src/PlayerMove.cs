/*
 * Drives one player character: it reads controller or AI input, moves the character on the level
 * plane, and swaps between the animated body and a physics ragdoll when the player is knocked out.
 * InstantiatePlayer must run first, because it caches the transform, particle systems and visuals
 * that Update, FixedUpdate and the trigger handlers use. Each FixedUpdate calls GetInput and then
 * either MoveThePlayer or, while a ragdoll, the hazard crosshair steering. Trigger callbacks fill
 * the in* flags and overlap lists that MoveThePlayer reads for slowdowns, pushes, hooks and wind.
 * StartRagdoll and StopRagdoll move between the two bodies, and ResetModifiers clears every level
 * effect.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class PlayerMove : MonoBehaviour, AutoAimable {

	/// <summary>
	/// Current movement speed. MoveThePlayer rewrites it every step, from runSpeed scaled by stick
	/// tilt or from dodgeTempSpeed while dodging. The AutoAimable speed reports this value.
	/// </summary>
	public float speed = 10f;
	public float pushSpeed = 20f;
	/// <summary>
	/// Base running speed. The walk speed, all three dodge tween curves and the
	/// speedDirectionVector cap are all derived from it.
	/// </summary>
	public float runSpeed = 10f;
	public float dodgeSpeed = 20f;


	/// <summary>
	/// Player specific variables
	/// </summary>
	public Vector3 playerDirection;
	/// <summary>
	/// Tints the color indicator, mouse object, crosshair, rings and revive object. UpdateColors
	/// can change it after spawn.
	/// </summary>
	public Color playerColor;
	public Transform mouseObj;
	
	public string playerName = string.Empty;
	/// <summary>
	/// Stays -1 until InstantiatePlayer sets it. Elsewhere it offsets the crosshair angle, names
	/// the detached objects and selects story players 1 and 2.
	/// </summary>
	public int playerIndex = -1;
	/// <summary>
	/// Chooses whose controller GetInput reads, and which numbered indicator child survives. It
	/// equals playerIndex unless InstantiatePlayer gets an explicit value.
	/// </summary>
	public int controlIndex = -1;
	public int playerTeam = -1;
	public PlayerPublic.Character character;

	private Transform _transform;

	//AI variables
	public bool AIOverwrite = false;
	/// <summary>
	/// When AIOverwrite is set, GetInput takes sticks and triggers from AIscript instead of the
	/// controller. IsAI marks a true AI; a human under AI override, as in MoveToStartPos, can still
	/// aim with the right stick.
	/// </summary>
	public bool IsAI = false;
	public AIScript AIscript;

	public Vector3 teamPosition;

	//Reference variables for other script
	public PlayerAnimator playerAnimator;
	public PlayerShoot playerShoot;
	public PlayerPush playerPush;

	public bool ragdoll = false;
	public GameObject ragdollObj;
	public Transform ragdollSpline;
	public Transform ragdollBase;
	public GameObject animatorObj;

	private float animationDirection;
	private PlayerVisuals animatorPlayerVisuals;
	private PlayerVisuals ragdollPlayerVisuals;

	//Dodge variables
	private float lastDodge;
	/// <summary>
	/// dodgeTime and dodgeReload are overwritten by the Dodge coroutine from the chosen jump, so
	/// these inspector values only matter before the first dodge.
	/// </summary>
	public float dodgeTime = 2.0f;
	public float dodgeReload = 1f;
	private Vector3 dodgeDirection;
	public bool dodgeInvulnerability = false;
	/// <summary>
	/// Set when a stun, push or dodge ends, and cleared at the start of every FixedUpdate. While it
	/// is set, OnTriggerStay replays OnTriggerEnter, so triggers the player is already standing in
	/// take effect again.
	/// </summary>
	private bool endInactiveTriggerCheck = false; //Used for fixing triggers

	public bool dodging = false;
	private bool dodgeAnimation = false; //True when player is dodging, only used to determine when the animation is to be canceled.
	private float dodgeDirFloat = 0; //Used for animation

	/// <summary>
	/// Written by UpdateDodgeValue from the iTween callbacks, and copied into speed while dodging.
	/// </summary>
	private float dodgeTempSpeed = 0;

	/// <summary>
	/// Set when a dodge starts. GetInput clears it only once the dodge is over and LT is back above
	/// -0.05, so holding the trigger cannot chain dodges.
	/// </summary>
	private bool dodgeRelease = false;

	//Jump List. Will be filled from a ScriptableObject
	public List<Jump> jumps = new List<Jump>();
	/// <summary>
	/// The jump entry picked in StartDodge. Its timings drive the Dodge coroutine.
	/// </summary>
	private Jump currentDodge;

	/// <summary>
	/// Set by DodgeAutoAim when a dodge locks onto a ball. MoveThePlayer then bends the dodge
	/// toward that ball.
	/// </summary>
	public GameObject closestBall;

	//Push Variables
	public float pushRecovery = 1f;
	/// <summary>
	/// pushX and pushZ hold the push direction from SetPush. pushedAround is the time control was
	/// taken away, checked against pushRecovery in CheckForPush.
	/// </summary>
	public Vector3 pushDirection;
	public bool pushed;
	public PlayerMove pushedBy;
	public float pushX;
	public float pushZ;
	public float pushedAround;
	private bool pushedAnimation;
	
	//Stunn Variables
	public float stunnedTime = 3f;
	/// <summary>
	/// semiStunnedTime is measured from the same stunnedStartTime as the full stun, so the star
	/// display outlasts the stun. stunnedTimeCheck is the length of the current full stun.
	/// </summary>
	public float semiStunnedTime = 8f;
	public float eventCooldown = 5f;
	public bool stunned;
	public bool semiStunned;
	private float stunnedTimeCheck;
	public float stunnedStartTime;
	public GameObject stunnedStars;

	/// <summary>
	/// moveDirectionVector is the normalized stick direction. speedDirectionVector is the last
	/// frame's displacement, exposed as the auto-aim speedDirection.
	/// </summary>
	public Vector3 moveDirectionVector;
	public Vector3 speedDirectionVector;
	public bool noControl;

	public Transform shadow;
	public Transform ragdollShadow;
	public Transform ball;

	//Input
	public Vector2 LS;
	/// <summary>
	/// LT is treated as pressed when below -0.05, which is what starts a dodge. RT above 0.9 fires
	/// a hazard from the crosshair.
	/// </summary>
	public Vector2 RS;
	public Vector2 curve_RS;
	public float RT;
	public float LT;
	public bool RB;
	public Vector2 lastRS;
	private Vector2 lastLS;

	//Crosshair
	public GameObject crossHair;
	/// <summary>
	/// lastEvent is when the last hazard fired. playerGameInstance indexes the current level's
	/// spawnInstances, and lastPlayerGameInstance feeds back into GetRandomHazard.
	/// </summary>
	private CrosshairScript crossHairScript;
	public float lastEvent;
	public int playerGameInstance = -1;
	private int lastPlayerGameInstance = -1;
	public bool firstDeathInRound = true;

	//Catch variables
	public float catchDelay = 0.06f;
	/// <summary>
	/// catching is true from catchDelay to catchDelay + catchDuration after a dodge starts; with
	/// the defaults, 0.06 s to 0.26 s.
	/// </summary>
	public float catchDuration = 0.2f;
	public bool catching = false;

	//Rumble variables
	public bool rumble  = true;

	//Sounds
	public SoundScript s_Dogde;
	public SoundScript s_PowerShot;
	public SoundScript s_Push;
	public SoundScript s_PushAir;
	public SoundScript s_CriticalHit;
	public SoundScript s_Splash; // Water
	public SoundScript s_Catch;
	public SoundScript s_ReviveComplete;
	public SoundScript s_Killed;
	public SoundScript s_Cheer;
	public SoundScript s_Eliminated;
	public SoundScript s_Taunt;
	public SoundScript s_Fall;

	/// <summary>
	/// When true, MoveThePlayer skips the wall raycasts and the level edge check. DisablePlayerMove
	/// sets it and EnablePlayerMove clears it.
	/// </summary>
	public bool canRunEverywere;
	public bool playerMoveEnabled;

	//Level modifiers
	private float lastIgnite;
	/// <summary>
	/// lastStun gives Stun triggers a cooldown. lastIgnite gives PushAndKill triggers a grace
	/// window before a second touch kills.
	/// </summary>
	private float lastStun;
	public bool inSlow;
	public bool inWind;
	public bool inStreaker;
	public bool inSlippery;
	private Vector2 slipperyDir;
	public bool inHook;
	private bool inBeachBall;
	public float lastShoot;
	private ParticleSystem waterParticles;
	private ParticleSystem oilParticles;
	private bool inPush;
	private float currentSlowFactor = 1f;

	/// <summary>
	/// Each list holds the overlapping triggers of one kind. The matching in* flag is cleared when
	/// its list empties in OnTriggerExit, and ResetModifiers replaces every list with a new empty
	/// one.
	/// </summary>
	public List<GameObject> slowList = new List<GameObject>();
	public List<WindMovement> windList = new List<WindMovement>();
	public List<GameObject> streakerList = new List<GameObject>();
	private List<GameObject> slipperyList = new List<GameObject>();
	public List<GameObject> hookList = new List<GameObject>();
	public List<GameObject> crabsList = new List<GameObject>();
	/// <summary>
	/// Teammates this player is reviving. Entries that are no longer ragdolls get pruned in Update
	/// and StartRagdoll.
	/// </summary>
	public List<PlayerMove> reviveList = new List<PlayerMove>();
	/// <summary>
	/// Stun pickups the player overlaps. FixedUpdate retries picking them up each step, so a pickup
	/// missed on enter is taken once the player is free.
	/// </summary>
	public List<BallGraphics> inBallGraphics = new List<BallGraphics>();

	public GameObject colorIndicator;
	private bool hitWater;
	private bool glasses;

	//Color ring
	public GameObject colorRing;
	/// <summary>
	/// The star and has-ball rings are positioned every Update just under the player. The has-ball
	/// ring is turned on in FixedUpdate and off in StartRagdoll.
	/// </summary>
	public SkinnedMeshRenderer colorRingStar;
	private Transform colorRingStarTransform;
	public float colorRingStart;
	public SkinnedMeshRenderer colorRingHasBall;
	private Transform colorRingHasBallTransform;

	public GameObject moveOutObject;
	public bool playerIndexSet;
	public GameObject insideObject;
	public GameObject instanceTransforms;
	public PlayerMove lookAtCharacter;
	public bool lockLookDir;

	//Non-game mode special abilities
	public bool specialPlayer = false;
	/// <summary>
	/// While specialPlayer is set, PushAndKill triggers subtract from specialHP instead of
	/// stunning, and the player dies when it reaches 0.
	/// </summary>
	public int specialHP = 1;
	public bool customAnimators;
	public bool canUseBalls = true;
	public bool canBeStunned = true;
	public bool canBePushed = true;

	//Revive
	public bool beingRevived;
	/// <summary>
	/// beingRevivedTime climbs by deltaTime while a teammate is in range. It drains back otherwise,
	/// and the revive completes once it exceeds beingRevivedWait seconds.
	/// </summary>
	public GameObject revivedObj;
	public float beingRevivedTime;
	public float beingRevivedWait = 2f;

	//Story variables
	public bool storyCanNotPickupStun;
	/// <summary>
	/// Story flags that switch off or tweak single behaviours (triggers, pickup, crying, falling,
	/// walk speed) for scripted challenges.
	/// </summary>
	public bool storyInvulnerable;
	public bool storyTriggerOff;
	public bool storyForceWalk;
	public bool storySmoothLeftStick;
	public bool storyDoNotCry;
	public bool storyReviceFollowTransform;
	public bool storyAllowedToFallDown;
	public bool storyCanbePushedOff = true;
	public bool storyCanPass = true;

	public float lastHelpCry;
	public bool usedBallsThisRound;

	/// <summary>
	/// Used as the maximum radians per step in SetPlayerRotation, and as the lerp factor for the
	/// smoothed left stick in GetInput.
	/// </summary>
	public float rotationSpeed = 0.35f;

	/// <summary>
	/// Seconds before the stun ends at which the stun animation starts fading out.
	/// InstantiatePlayer sets it to 0.5 or 0.8.
	/// </summary>
	private float stunFadeDuration = 0.8f;

	public List<Transform> animatorTransforms = new List<Transform>();
	
	/// <summary>
	/// Chosen by the caller of playerShoot.Die, telling it which death sound set to play.
	/// </summary>
	public enum KillSound {
		NONE,
		KILLED,
		ELIMINATED,
		FALL
	}
	
	///start will not be called so be sure to start at correct index!
	/// Called on spawn
	/// <param name="_playerIndex">Player team index.</param>
	/// <param name="_playerColor">Player color.</param>
	/// <param name="isAI">If set to <c>true</c> is AI.</param>
	public void InstantiatePlayer(int _playerIndex, Color _playerColor, bool isAI, int AIDifficulty, int _controlIndex = -1) {

		// Spawn-time setup, run in place of Start. It caches the transform and child components
		// that later methods need, wires the shoot and push helpers to this player, and detaches
		// the crosshair, indicator and move-out objects from the player hierarchy.
		playerColor = _playerColor;
		playerIndex = _playerIndex;


		// -1 means no separate controller was given, so the player reads the controller matching
		// its own index.
		if (_controlIndex == -1) {
			controlIndex = _playerIndex;
		} else {
			controlIndex = _controlIndex;
		}

		playerShoot.playerIndex = _playerIndex;
		playerPush.playerIndex = _playerIndex;
		playerPush.playerMove = this;

		// Every other method uses _transform, so nothing that reads it may run before this
		// assignment.
		_transform = transform;
		
		playerDirection = _transform.TransformDirection(Vector3.forward);
		ragdollShadow.GetComponent<Renderer>().enabled = false;
		waterParticles = _transform.FindChild("WaterParticles").GetComponent<ParticleSystem>();
		oilParticles = _transform.FindChild("OilParticles").GetComponent<ParticleSystem>();

		colorIndicator.transform.FindChild("PlayerColorIndicator2").GetComponent<Renderer>().material.color = playerColor;

		// Keeps only the indicator child named after controlIndex and destroys the other five (1
		// to 6). That child gets the tinted material, so a control index of 3 shows only child
		// "3".
		for(int i = 1; i < 7; i++) {
			if(i == controlIndex) {
				colorIndicator.transform.FindChild("PlayerColorIndicator2").FindChild(i.ToString()).gameObject.SetActive(true);
				colorIndicator.transform.FindChild("PlayerColorIndicator2").FindChild(i.ToString()).GetComponent<Renderer>().material = colorIndicator.transform.FindChild("PlayerColorIndicator2").GetComponent<Renderer>().material;
			} else {
				Destroy (colorIndicator.transform.FindChild("PlayerColorIndicator2").FindChild(i.ToString()).gameObject);
			}
		}


		//Mouse Object
		mouseObj.GetComponent<Renderer>().material.color = playerColor;
		// The mouse object's child gets the player color at a fixed partial alpha.
		Color mcolor = playerColor;
		mcolor.a = 0.3137255f;
		mouseObj.transform.GetChild(0).GetComponent<Renderer>().material.color = mcolor;
		
		colorIndicator.name = "colorIndicator " + playerIndex;
		// Unparenting lets the indicator be placed in world space by Update and IndicatorFade,
		// independent of the player's rotation.
		colorIndicator.transform.parent = null;
		colorIndicator.SetActive(false);

		// Every player first gets difficulty entry 3. It is replaced only when a real AIDifficulty
		// index is given, -1 meaning keep the default.
		AIscript.difficulty = AIDifficultyManager.instance.difficulties[3];

		if(AIDifficulty != -1) {
			AIscript.SetAIDifficulty(AIDifficultyManager.instance.difficulties[AIDifficulty]);
		}

		//AI script
		if (isAI) {
			AIscript.gameObject.SetActive(true);
			AIOverwrite = true;
			IsAI = true;
			name += " AI";
			rumble = false;
		}


		//Crosshair
		crossHair.name = "Crosshair " + playerIndex;
		// The detached crosshair starts at the level centre, turned 60 degrees per player index,
		// so player 2 starts at 120 degrees.
		crossHair.transform.parent = null;
		crossHair.transform.position = new Vector3(0,  0.1f, 0);
		crossHairScript = crossHair.GetComponent<CrosshairScript>();
		crossHairScript.SetColor(playerColor, playerIndex, true);
		crossHairScript.SetActive(false, playerGameInstance);
		crossHair.transform.eulerAngles = new Vector3(0, 60 * playerIndex, 0);

		//Colour ring
		colorRing.GetComponent<Renderer>().material.color = playerColor;
		colorRingStar.GetComponent<Renderer>().material.color = playerColor;
		colorRingHasBall.GetComponent<Renderer>().material.color = playerColor;
		colorRingStarTransform = colorRingStar.transform;
		colorRingHasBallTransform = colorRingHasBall.transform;

		// The ragdoll root is taken as two levels above the spine transform.
		ragdollBase = ragdollSpline.parent.parent;
		animatorPlayerVisuals = animatorObj.GetComponent<PlayerVisuals>();
		ragdollPlayerVisuals = ragdollObj.GetComponent<PlayerVisuals>();

		//Revive object
		revivedObj.transform.GetChild(0).GetComponent<Renderer>().material.color = playerColor;

		moveOutObject.transform.parent = null;
		moveOutObject.name = "Player " + playerIndex + " moveOut";


		// Swapping in custom bodies replaces animatorObj and ragdollObj, so it must come after the
		// PlayerVisuals lookups just above.
		if (character.customAnimator != null) {
			SetCustomAnimator(character.customAnimator, character.customRagdoll);
		}

		//Death Sounds
		SetCharacterSounds();

		// Stun time option 2 outside story mode uses the shorter 0.5 s fade, matching the halved
		// stun length SetStunned applies in that case.
		if (Options.currentMatchOptions.stunTime == 2 && !GameManager.gameManager.inStoryMode) {
			stunFadeDuration = 0.5f;
		} else {
			stunFadeDuration = 0.8f;
		}

	}

	/// <summary>
	/// Copies the character's voice clips onto the sound players only when the character has
	/// sounds; otherwise the prefab clips stay. The fall sound's source is set to skip audio
	/// effects.
	/// </summary>
	public void SetCharacterSounds() {
		if (character != null && character.hasSounds) {
			s_Eliminated.audioClips = character.s_eliminated;
			s_Killed.audioClips = character.s_killed;

			s_Taunt.audioClips = character.s_taunt;
			s_Cheer.audioClips = character.s_cheer;

			s_Fall.audioClips = character.s_fall;
			s_Fall.GetComponent<AudioSource>().bypassEffects = true;
		}
	}

	/// <summary>
	/// Disables the sphere collider on the AI object. The player is then removed from
	/// CharactersSpecial, or else its Characters slot is set to null rather than removed, so other
	/// players keep their indices.
	/// </summary>
	public void RemoveFromAI() {
		AIscript.GetComponent<SphereCollider>().enabled = false;

		if (GameManager.gameManager.CharactersSpecial.Contains(this)) {
			GameManager.gameManager.CharactersSpecial.Remove(this);
		} else if (GameManager.gameManager.Characters.Contains(this)) {
			GameManager.gameManager.Characters[GameManager.gameManager.Characters.IndexOf(this)] = null;
		}
	}

	/// <summary>
	/// Turns the AI object's collider back on and adds the player to CharactersSpecial once. It
	/// does not put the player back into Characters.
	/// </summary>
	public void AddToAI(int index) {
		AIscript.GetComponent<SphereCollider>().enabled = true;

		if (!GameManager.gameManager.CharactersSpecial.Contains(this)) {
			GameManager.gameManager.CharactersSpecial.Add(this);	
		}
	}

	/// <summary>
	/// Custom bodies skip this entirely. Both the animated and ragdoll visuals get the character
	/// and swimsuit, so the ragdoll matches the body it replaces.
	/// </summary>
	public void SetSwimsuit(bool set, int team = -1) {
		if (customAnimators) {
			return;
		}

		if (character.characterName == string.Empty) {
			Debug.LogWarning("Character not set");
		} else {
			animatorObj.GetComponent<PlayerVisuals>().character = character;
			ragdollObj.GetComponent<PlayerVisuals>().character = character;
			animatorObj.GetComponent<PlayerVisuals>().SetSwimSuit(set, team);
			ragdollObj.GetComponent<PlayerVisuals>().SetSwimSuit(set, team);
		}
	}

	/// <summary>
	/// The speed multiplier compounds with earlier ones, since SetSpecialSpeed multiplies in place.
	/// </summary>
	public void SetSpecialPlayer(bool active, int HP, float speedMultiplier = 1f) {
		specialPlayer = active;
		SetSpecialSpeed(speedMultiplier);
		specialHP = HP;
	}

	/// <summary>
	/// Multiplies in place, so calling it twice with 2 turns runSpeed 10 into 40. speed itself is
	/// recalculated from runSpeed on the next move step.
	/// </summary>
	public void SetSpecialSpeed(float speedMultiplier) {
		speed *= speedMultiplier;
		runSpeed *= speedMultiplier;
		dodgeSpeed *= speedMultiplier;
	}

	public void SetSpecialRotationSpeed(float newSpeed) {
		rotationSpeed = newSpeed;
	}

	/// <summary>
	/// Replaces the default body and ragdoll with instances of the given prefabs and sets
	/// customAnimators, which later sends StartRagdoll, StopRagdoll and the decay code down their
	/// custom branches. It parents to _transform, so it must run after InstantiatePlayer caches
	/// that.
	/// </summary>
	public void SetCustomAnimator(GameObject newAnimatorPrefab, GameObject newRagdollPrefab) {
		GameObject newAnimator = Instantiate(newAnimatorPrefab, transform.position, Quaternion.identity) as GameObject;
		GameObject newRagdoll = Instantiate(newRagdollPrefab, transform.position, Quaternion.identity) as GameObject;

		customAnimators = true;

		newAnimator.transform.parent = _transform;
		newAnimator.transform.localPosition = Vector3.zero;

		newRagdoll.transform.parent = ragdollObj.transform.parent;
		newRagdoll.transform.localPosition = ragdollObj.transform.position;

		// The new animator reuses the old animator's trail before the old animator is destroyed.
		newAnimator.GetComponent<PlayerAnimator>().trail = playerAnimator.trail;

		Destroy(animatorObj);
		animatorObj = newAnimator;
		playerAnimator = newAnimator.GetComponent<PlayerAnimator>();

		//Ball follow hand
		Transform hand = playerAnimator.handTrail.transform.parent;
		playerShoot.graphics.GetComponent<BallFollow>().hand = hand;
		playerShoot.ballGraphics.GetComponent<BallFollow>().hand = hand;
		playerShoot.stunballGraphics.GetComponent<BallFollow>().hand = hand;
		playerShoot.beehiveGraphics.GetComponent<BallFollow>().hand = hand;
		playerShoot.rockGraphics.GetComponent<BallFollow>().hand = hand;
		playerShoot.stalagRockGraphics.GetComponent<BallFollow>().hand = hand;
		playerShoot.sausageGraphic.GetComponent<BallFollow>().hand = hand;
		playerShoot.jellyfishGraphics.GetComponent<BallFollow>().hand = hand;
		playerShoot.devilBallGraphics.GetComponent<BallFollow>().hand = hand;
		playerShoot.mushroomGraphics.GetComponent<BallFollow>().hand = hand;
		stunnedStars.GetComponent<BallFollow>().hand = playerAnimator.head.transform;

		Destroy(ragdollObj);
		ragdollObj = newRagdoll;
		ragdollObj.SetActive(true);
		// Bones of the new ragdoll are looked up by name. The ragdoll is left inactive until
		// StartRagdoll shows it.
		ragdollBase = ragdollObj.transform.FindChild("Human_Pelvis");
		ragdollSpline = ragdollBase.transform.FindChild("Human_Spine1").FindChild("Human_Spine2");
		ragdollObj.SetActive(false);

		if (GameManager.gameManager.teamMode) {
			ragdollObj.GetComponent<CustomAnimator>().SetTeamColors(playerTeam);
			animatorObj.GetComponent<CustomAnimator>().SetTeamColors(playerTeam);
		}

		animatorPlayerVisuals = animatorObj.GetComponent<PlayerVisuals>();
		ragdollPlayerVisuals = ragdollObj.GetComponent<PlayerVisuals>();
	}

	/// <summary>
	/// Recolors the indicator, crosshair and ring. The indicator is switched on so its children can
	/// be reached, then hidden again unless IndicatorFade is currently showing it.
	/// </summary>
	public void UpdateColors(Color _playerColor) {
		playerColor = _playerColor;

		colorIndicator.SetActive(true);
		colorIndicator.transform.FindChild("PlayerColorIndicator2").GetComponent<Renderer>().material.color = playerColor;

		for (int i = 1; i < 7; i++) {
			if (i == controlIndex) {
				colorIndicator.transform.FindChild("PlayerColorIndicator2").FindChild(controlIndex.ToString()).gameObject.SetActive(true);
				colorIndicator.transform.FindChild("PlayerColorIndicator2").FindChild(controlIndex.ToString()).GetComponent<Renderer>().material = colorIndicator.transform.FindChild("PlayerColorIndicator2").GetComponent<Renderer>().material;
			}
		}

		if (!colorIndicatorOn) {
			colorIndicator.SetActive(false);
		}

		crossHairScript.SetColor(playerColor, playerIndex, false);
		colorRing.GetComponent<Renderer>().material.color = playerColor;
	}

	/// <summary>
	/// Passes -1 through by default; the animator decides what a negative wait means.
	/// </summary>
	public void SetExpression(BaseAnimator.FacialExpressions expression, float wait = -1) {
		playerAnimator.SetFacialExpression(expression, wait, false);
	}

	/// <summary>
	/// Hands control to the AI script steering toward the start position. SetCollider(false) also
	/// runs ResetModifiers, so every level effect and stun is cleared before the walk.
	/// </summary>
	public void MoveToStartPos() {
		ShowColorIndicator(3f, 0f, false);
		playerShoot.RemoveBall();

		AIOverwrite = true;
		AIscript.gameObject.SetActive(true);
		AIscript.SetMoveToStartLS();

		playerDirection = _transform.forward;
		AIscript.nearEnemies = new List<PlayerMove>();

		SetCollider(false);
		SetStunned(false, 0);

		enabled = true;
		playerMoveEnabled = true;
	}

	/// <summary>
	/// Re-enables input-driven movement and the animator colliders, and turns wall and edge checks
	/// back on.
	/// </summary>
	public void EnablePlayerMove() {
		playerAnimator.BroadcastMessage("SetCollider", true, SendMessageOptions.DontRequireReceiver);
		playerDirection = _transform.forward;
		canRunEverywere = false;
		playerMoveEnabled = true;
		enabled = true;
	}

	/// <summary>
	/// Stops input-driven movement but leaves the component enabled, so Update still moves the
	/// shadow. Wall and edge checks are switched off.
	/// </summary>
	public void DisablePlayerMove() {
		playerAnimator.BroadcastMessage("SetCollider", false, SendMessageOptions.DontRequireReceiver);
		canRunEverywere = true;
		playerMoveEnabled = false;
	}

	/// <summary>
	/// Also hides the detached indicator when hiding, because it is no longer a child of the
	/// player.
	/// </summary>
	public void SetPlayer(bool set) {
		moveOutObject.SetActive(set);
		gameObject.SetActive(set);

		if (!set) {
			colorIndicator.gameObject.SetActive(set);
		}
	}

	public void SetPlayerParent(Transform p) {
		moveOutObject.transform.parent = p;
		gameObject.transform.parent = p;
		colorIndicator.transform.parent = p;
	}

	/// <summary>
	/// Turning the revive off hides the progress object only once beingRevivedTime has drained to
	/// zero. Until then Update keeps showing it while it drains.
	/// </summary>
	public void SetBeingRevived(bool set) {
		beingRevived = set;

		if (set) {
			revivedObj.SetActive(set);
		} else if (beingRevivedTime <= 0) {
			revivedObj.SetActive(set);
		}
	}

	/// <summary>
	/// Runs instead of Decay for downed story players. Every 2 to 3.5 seconds it spawns help text,
	/// plays a story revive line one time in three, and kicks two ragdoll bodies upward. It ends
	/// when the player stops being a ragdoll.
	/// </summary>
	private IEnumerator CryForHelp() {
		lastHelpCry = Time.time + 2;

		Rigidbody ragdollHead = ragdollSpline.GetChild(0).GetChild(0).GetChild(1).GetChild(0).GetComponent<Rigidbody>();
		Rigidbody ragdollHand = ragdollSpline.GetChild(0).GetChild(0).GetChild(0).GetChild(0).GetComponent<Rigidbody>();

		while (ragdoll) {
			yield return 0;

			if (Time.time > lastHelpCry && !storyDoNotCry) {
				lastHelpCry = Time.time + Random.Range(2f, 3.5f);
				GameManager.gameManager.bloodmanager.SpawnHelpText(ragdollBase.position);

				if (Random.Range(0, 3) == 0) {
					GameManager.gameManager.PlayStoryRevive(playerIndex - 1);
				}

				ragdollHead.AddForce(new Vector3(0, Random.Range(10f, 20f), 0), ForceMode.Impulse);
				ragdollHand.AddForce(new Vector3(0, Random.Range(10f, 20f), 0), ForceMode.Impulse);

				//Keep the ragdoll inside the level
				Vector3 distanceVector = ragdollBase.position;
				distanceVector.y = 0;
				float distance = distanceVector.sqrMagnitude;

				if (GameManager.gameManager.currentLevel && !GameManager.gameManager.currentLevel.dangerousEdges && distance > 800) {
					ragdollBase.position = distanceVector.normalized * 28 + new Vector3(0, ragdollBase.position.y, 0);
				}
			}

			// Unless the story allows it, a ragdoll that falls below y -4 is put back at y 2 with
			// its velocity zeroed.
			if (!storyAllowedToFallDown) {
				if (ragdollBase.position.y < -4) {
					ragdollBase.position = new Vector3(ragdollBase.position.x, 2, ragdollBase.position.z);
					ragdollBase.GetComponent<Rigidbody>().velocity = Vector3.zero;
				}
			}
		}
	}

	/// <summary>
	/// Frame-rate visuals: the indicator position, the ragdoll shadow, revive progress and the ring
	/// positions. Movement itself runs in FixedUpdate.
	/// </summary>
	void Update() {
		if (playerMoveEnabled) {
			if (colorIndicatorOn) {
				if (ragdoll) {
					// While IndcatorMove is tweening the indicator, it is left alone instead of
					// being snapped to the crosshair.
					if (!movingColorIndicator) {
						colorIndicator.transform.position = crossHairScript.blinkRender.transform.position + new Vector3(0, 5, 0);
					}
				} else {
					colorIndicator.transform.position = _transform.position + new Vector3(0, 5.5f, 0);
				}
			}

			if (ragdoll) {
				ragdollShadow.position = new Vector3(ragdollSpline.position.x, 0.1f, ragdollSpline.position.z);
				ragdollShadow.eulerAngles = new Vector3(270, 180, 0);
				// The shadow grows with spine height: at y 25 the scale factor is 1.5.
				ragdollShadow.localScale = new Vector3(3.298201f, 3.298201f, 3.298201f) * (1 + ragdollSpline.position.y / 50f);

				if (beingRevived) {
					beingRevivedTime += Time.deltaTime;

					Vector3 screenPos = CameraScript.cameraScript.GetComponent<Camera>().WorldToScreenPoint(storyReviceFollowTransform ? _transform.position : ragdollBase.position);
					Vector3 textPos = CameraScript.cameraScript.TextCamera.ScreenToWorldPoint(screenPos);
					revivedObj.transform.position = textPos;
					// Revive bar progress: with beingRevivedWait 2, one second in gives a local z
					// halfway between 0.62 and -0.01.
					revivedObj.transform.GetChild(0).GetChild(0).localPosition = new Vector3(0, 0, Mathf.Lerp(0.62f, -0.01f, beingRevivedTime / beingRevivedWait));

					if (beingRevivedTime > beingRevivedWait) {
						beingRevivedTime = 0;
						revivedObj.transform.GetChild(0).GetChild(0).localPosition = new Vector3(0, 0, 0.62f);
						GameManager.gameManager.textmanager.SpawnSmallText(ragdollSpline.position, LanguageManager.languageManager.l.g_Revive);

						if (GameManager.gameManager.challengeManager.currentChallenge) {
							GameManager.gameManager.challengeManager.currentChallenge.B_PlayerRevived(this);
						}

						// Completing a revive brings the player back upright, stunned for 0.5 s
						// from now.
						StopRagdoll();
						playerAnimator.GetUp();
						stunned = true;
						stunnedStartTime = Time.time;
						stunnedTimeCheck = 0.5f;
						s_ReviveComplete.PlaySound();
					} else if (GameManager.gameManager.roundEnded) {
						SetBeingRevived(false);
						beingRevivedTime = 0;
					}
				} else if (beingRevivedTime > 0) {
					beingRevivedTime -= Time.deltaTime;

					Vector3 screenPos = CameraScript.cameraScript.GetComponent<Camera>().WorldToScreenPoint(storyReviceFollowTransform ? _transform.position : ragdollBase.position);
					Vector3 textPos = CameraScript.cameraScript.TextCamera.ScreenToWorldPoint(screenPos);
					revivedObj.transform.position = textPos;
					revivedObj.transform.GetChild(0).GetChild(0).localPosition = new Vector3(0, 0, Mathf.Lerp(0.62f, -0.01f, beingRevivedTime / beingRevivedWait));

					if (beingRevivedTime < 0) {
						SetBeingRevived(false);
						beingRevivedTime = 0;
					} else if (GameManager.gameManager.roundEnded) {
						SetBeingRevived(false);
						beingRevivedTime = 0;
					}
				}
			} else {
				// Moves the player by 0.03 times the intruding object's speed, then clears
				// insideObject so each assignment acts only once.
				if (insideObject) {
					Vector3 pushOut = _transform.position + insideObject.transform.position;
					pushOut.y = 0;
					_transform.position += pushOut.normalized * insideObject.GetComponent<Rigidbody>().velocity.magnitude * 0.03f;
					insideObject = null;
				}

				// Skips run animation updates when time is nearly stopped.
				if (Time.timeScale >= 0.1f) {
					UpdateRunAnimation();
				}

				if (reviveList.Count > 0) {
					reviveList.RemoveAll(item => item.ragdoll == false);
				}

				colorRingStarTransform.position = transform.position + new Vector3(0, -0.15f, 0);
				colorRingHasBallTransform.position = transform.position + new Vector3(0, -0.15f, 0);
			}
		}

		// The shadow tracks the player whenever it is not a ragdoll, even with movement disabled.
		if (!ragdoll) {
			UpdateShadowPosition();
		}
	}

	/// <summary>
	/// Keeps the shadow at a fixed ground offset from the player, just above y 0.
	/// </summary>
	public void UpdateShadowPosition() {
		shadow.position = new Vector3(_transform.position.x - 0.8690778f, 0.01f, _transform.position.z + 0.8448279f);
	}

	/// <summary>
	/// Physics-rate logic. The trigger recheck flag is cleared first, so only state changes made
	/// during this step can re-arm it. Then come input, stun timers, and either movement or
	/// crosshair steering.
	/// </summary>
	void FixedUpdate() {
		endInactiveTriggerCheck = false;

		if (playerMoveEnabled) {
			GetInput();

			if (stunned) {
				// The fade starts stunFadeDuration before the stun ends. Stunned at t 10 for 3 s
				// with a 0.8 s fade, the fade starts after 12.2 and the stun clears after 13.
				if (Time.time > stunnedStartTime + stunnedTimeCheck - stunFadeDuration) {
					playerAnimator.FadeOutStun(stunFadeDuration);
				}
				if (Time.time > stunnedStartTime + stunnedTimeCheck) {
					SetStunned(false, 0);
					playerAnimator.Stunned(false);
				}
			}

			// The stars count down semiStunnedTime from the stun start, and are hidden once it
			// passes.
			if (semiStunned) {
				stunnedStars.GetComponent<StarsScripts>().ShowStars(semiStunnedTime, Time.time - stunnedStartTime);
				if (Time.time > stunnedStartTime + semiStunnedTime) {
					stunnedStars.SetActive(false);
					semiStunned = false;
				}
			}

			moveDirectionVector = AIOverwrite ? new Vector3(AIscript.leftStick.x, 0, AIscript.leftStick.y).normalized : new Vector3(LS.x, 0, LS.y).normalized;

			if (ragdoll) {
				if (ragdollShadow.GetComponent<Renderer>().enabled) {
					// The squared horizontal distance is compared against levelRadius, so
					// levelRadius acts as a squared radius here and in MoveThePlayer.
					int range = (int)(_transform.position.x * _transform.position.x + _transform.position.z * _transform.position.z);
					if (range > GameManager.gameManager.currentLevel.levelRadius) {
						ragdollShadow.GetComponent<Renderer>().enabled = false;
					}

					Color shadowColor = ragdollShadow.GetComponent<Renderer>().material.GetColor("_Color");
					// Shadow alpha fades with height, 0.3 at y 10, and drops to 0 below y -1.
					shadowColor.a = 0.5f - ragdollSpline.position.y / 50f;
					if (ragdollSpline.position.y < -1) {
						shadowColor.a = 0;
					}
					ragdollShadow.GetComponent<Renderer>().material.SetColor("_Color", shadowColor);
				}

				// One splash per knockout when the ragdoll falls below y -30. ResetModifiers
				// clears hitWater for the next one.
				if (!hitWater) {
					if (ragdollSpline.position.y < -30) {
						hitWater = true;
						GameObject splash = ObjectPool.instance.GetObjectForType("BalloonHit", false);
						splash.GetComponent<BallHitScript>().graphics.material.color = Color.white;
						splash.transform.position = ragdollSpline.position;
						s_Splash.PlaySound();
					}
				}

				// A downed player with an active crosshair steers it with both sticks' horizontal
				// axes.
				if (crossHairScript.currentActive) {
					HandleCrossHair(LS.x, RS.x);
				}
			} else {
				MoveThePlayer();

				// Destroyed or inactive pickups are dropped first. A ball is taken only when free
				// hands are allowed, the player is not pushed, and 0.3 s have passed since the
				// last shot.
				if (inBallGraphics.Count > 0) {
					inBallGraphics.RemoveAll(item => item == null || !item.gameObject.activeInHierarchy);

					for (int i = 0; i < inBallGraphics.Count; i++) {
						if (canUseBalls && !playerShoot.hasBall && !pushed && Time.time > lastShoot + 0.3f) {
							playerShoot.GetBall(inBallGraphics[i].gameObject);
							inBallGraphics[i].PickUp();
						}
					}
				}
			}

			if (playerShoot.hasBall) {
				colorRingHasBall.enabled = true;
			}
		}
	}

	/// <summary>
	/// Converts the stick into a clockwise angle from the facing direction for the run blend.
	/// Facing +z with the stick at (1, 0) gives Angle 90, and the cross product's positive z flips
	/// it to 270. That is about 4.71 radians, sent as 235.6.
	/// </summary>
	private void UpdateRunAnimation() {
		Vector3 input = new Vector3(LS.x, LS.y, 0);
		Vector2 inputDir = new Vector2(input.x, input.y);
		Vector2 forwardDir = new Vector2(_transform.forward.x, _transform.forward.z);

		float angle = Vector2.Angle(inputDir, forwardDir);
		Vector3 cross = Vector3.Cross(inputDir, forwardDir);
		if (cross.z > 0) {
			angle = 360 - angle;
		}

		float radians = angle / 180f * Mathf.PI;
		float magnitude = input.magnitude;

		// The direction only updates above a 0.05 tilt, so releasing the stick keeps the last
		// blend direction. dodgeDirFloat still takes the raw angle for StartDodge.
		if (magnitude > 0.05f) {
			animationDirection = radians * 50;
		}
		dodgeDirFloat = radians;

		// Tilt above 0.8 counts as full speed for the blend.
		playerAnimator.setRun(animationDirection, magnitude > 0.8f ? 1f : magnitude);

		if (!dodging) {
			if (input.magnitude < 0.05f) {
				playerAnimator.Stop();
			} else {
				playerAnimator.Run();
				if (inStreaker) {
					playerAnimator.InStreaker(true);
				} else {
					playerAnimator.InStreaker(false);
				}
			}
		}
	}

	/// <summary>
	/// Refreshes the stick, trigger and bumper values once per physics step. Both sticks are zeroed
	/// first, so nothing carries over from the last step.
	/// </summary>
	private void GetInput() {
		LS = Vector2.zero;
		RS = Vector2.zero;

		if (AIOverwrite) {
			RT = AIscript.rightTrigger;
			LT = AIscript.leftTrigger;
			LS = new Vector2(AIscript.leftStick.x, AIscript.leftStick.y);

			// AI stick output is clamped to length 1.
			if (LS.magnitude > 1) {
				LS = LS.normalized;
			}

			if (AIOverwrite && !IsAI) {
				RS = new Vector2(Controls.GetRSH(controlIndex), Controls.GetRSV(controlIndex));
			}

			// When the human's right stick is within about 0.45 of centre (squared length 0.2 or
			// less), the AI's normalized aim is used instead.
			if (RS.sqrMagnitude <= 0.2f) {
				RS = new Vector2(AIscript.rightStick.x, AIscript.rightStick.y).normalized;
			}

			curve_RS = RS;
			RB = AIscript.rightBumber;
		} else {
			RT = Controls.GetRTrigger(controlIndex);
			LT = Controls.GetLTrigger(controlIndex);
			LS = new Vector2(Controls.GetLSH(controlIndex), Controls.GetLSV(controlIndex));
			RB = Controls.GetRShoulder(controlIndex);
			RS = new Vector2(Controls.GetRSH(controlIndex), Controls.GetRSV(controlIndex));
			curve_RS = RS;
		}

		// Forced walking caps stick length at 0.15, keeping its direction.
		if (storyForceWalk && LS.magnitude > 0.15f) {
			LS = LS.normalized * 0.15f;
		}

		// Smoothing moves rotationSpeed of the way toward the new input each step: 35% at the
		// default.
		if (storySmoothLeftStick) {
			LS = Vector2.Lerp(lastLS, LS, rotationSpeed);
			lastLS = LS;
		}

		if (!dodging && dodgeRelease && LT > -0.05f) {
			dodgeRelease = false;
		}
	}

	/// <summary>
	/// Disabling the body collider also clears all level modifiers through ResetModifiers.
	/// </summary>
	public void SetCollider(bool active) {
		GetComponent<CapsuleCollider>().enabled = active;

		if (!active) {
			ResetModifiers();
		}
	}

	/// <summary>
	/// Turning the stun on stops the player for stunTime plus extraStun and always starts the
	/// longer semi-stun stars. It is ignored while a transaction is in progress. With canBeStunned
	/// false, the stars and semi-stun still apply but stunned stays false.
	/// </summary>
	public void SetStunned(bool active, float extraStun) {
		if (active) {
			if (GameManager.gameManager.transactionManager.isTransactionInProgress()) {
				return;
			}

			if (canBeStunned) {
				playerAnimator.Stunned(active);
			}

			SetExpression(BaseAnimator.FacialExpressions.Confused1, 0.75f);
			stunnedStartTime = Time.time;
			stunnedTimeCheck = stunnedTime + extraStun;
			semiStunned = true;

			// Outside story mode, stun time option 1 removes the stun (it ends next step) and
			// option 2 halves it, for example 3 s to 1.5 s. Option 0 keeps the full length.
			if (!GameManager.gameManager.inStoryMode && Options.currentMatchOptions.stunTime != 0) {
				if (Options.currentMatchOptions.stunTime == 1) {
					stunnedTimeCheck = 0;
				} else {
					stunnedTimeCheck = stunnedTimeCheck * 0.5f;
				}
			}

			stunnedStars.SetActive(active);
			stunnedStars.GetComponent<StarsScripts>().ShowAllStars();
		} else if (!pushed) {
			playerAnimator.StopBePushed();
		}

		// Any call that does not leave the player stunned re-arms the trigger recheck.
		if (active && canBeStunned) {
			stunned = true;
		} else {
			stunned = false;
			endInactiveTriggerCheck = true;
		}
	}

	/// <summary>
	/// Stores the push direction that MoveThePlayer scales by pushSpeed. CheckForPush locks control
	/// for pushRecovery seconds after the first pushed step. Players with canBePushed false ignore
	/// pushes but can still be released.
	/// </summary>
	public void SetPush(bool active, Vector2 pushDir) {
		if (!canBePushed && active) {
			return;
		}

		pushed = active;
		pushX = pushDir.x;
		pushZ = pushDir.y;

		if (active) {
			playerAnimator.BePushed();
			pushedAnimation = true;
		}
	}

	/// <summary>
	/// Custom bodies return one fixed descendant. Otherwise the four torso bones are cached on the
	/// first call, and each call returns one of them at random (index 0 to 3).
	/// </summary>
	public Transform GetRandomAnimatorTransform() {
		if (customAnimators) {
			return animatorObj.transform.GetChild(0).GetChild(2).GetChild(0);
		}

		if (animatorTransforms.Count == 0) {
			PlayerVisuals visuals = animatorObj.GetComponent<PlayerVisuals>();
			animatorTransforms.Add(visuals.transformDictionary["Human_Spine1"]);
			animatorTransforms.Add(visuals.transformDictionary["Human_Spine2"]);
			animatorTransforms.Add(visuals.transformDictionary["Human_Spine3"]);
			animatorTransforms.Add(visuals.transformDictionary["Human_Chest"]);
		}

		return animatorTransforms[Random.Range(0, animatorTransforms.Count)];
	}

	
	// EVENT CROSSHAIR
	public void SetCrossHair(bool active) {
		// Hides the crosshair whenever hazards are off or the round is over. Turning it on draws a
		// new hazard, passing the previous one to GetRandomHazard, and takes that hazard's
		// cooldown from the level.
		if (!GameManager.gameManager.hazardsOn || GameManager.gameManager.roundEnded) {
			crossHairScript.SetActive(false, 0);
			return;
		}

		if (active)
		{
			playerGameInstance = GameManager.gameManager.GetRandomHazard(lastPlayerGameInstance);
			lastPlayerGameInstance = playerGameInstance;

			eventCooldown = GameManager.gameManager.currentLevel.GetComponent<Level>().spawnInstances[playerGameInstance].GetComponent<InstanceSpawnScript>().coolDown;


			// Hazard cooldown option 1 lengthens the cooldown by half and option 2 halves it, so
			// 10 s becomes 15 s or 5 s.
			if (Options.currentMatchOptions.hazardCooldown == 1) {
				eventCooldown = eventCooldown * 1.5f;
			} else if (Options.currentMatchOptions.hazardCooldown == 2) {
				eventCooldown = eventCooldown * 0.5f;
			}

			// Only the first downed player of a round, or of a team in team mode, gets the
			// indicator moving to the crosshair. Teammates are marked so they skip it.
			if (firstDeathInRound) {
				ShowColorIndicator(2.5f, 3f, true);
				firstDeathInRound = false;

				if (GameManager.gameManager.teamMode) {
					for (int i = 0; i < 6; i++) {
						if (GameManager.gameManager.Characters[i] && GameManager.gameManager.Characters[i].playerTeam == playerTeam) {
							GameManager.gameManager.Characters[i].firstDeathInRound = false;
						}
					}
				}
			} else {
				ShowColorIndicator(2.5f, 3f, false);
			}

		}

		crossHairScript.SetActive(active, playerGameInstance);
	}

	/// <summary>
	/// Rotates the crosshair by the clamped sum of both sticks, in degrees per physics step scaled
	/// by time scale. It picks the move distance for the current angle and fires the hazard when
	/// the cooldown has passed and RT is past 0.9.
	/// </summary>
	private void HandleCrossHair(float leftStickX, float rightStickX) {
		crossHair.transform.eulerAngles = new Vector3(0, crossHair.transform.eulerAngles.y + Mathf.Clamp(leftStickX + rightStickX, -1, 1) * Time.timeScale, 0);

		float moveDistance = 0.1f;
		// Each exception gives an angle range (x to y) and a distance (z). If several ranges
		// match, the last one wins; otherwise the distance is 0.1.
		for (int i = 0; i < GameManager.gameManager.currentLevel.eventMoveException.Count; i++) {
			if (crossHair.transform.eulerAngles.y > GameManager.gameManager.currentLevel.eventMoveException[i].x) {
				if (crossHair.transform.eulerAngles.y < GameManager.gameManager.currentLevel.eventMoveException[i].y) {
					moveDistance = GameManager.gameManager.currentLevel.eventMoveException[i].z;
				}
			}
		}

		crossHairScript.MoveTo(moveDistance);
		crossHairScript.numberRender.transform.eulerAngles = new Vector3(270, 180, 0);
		crossHairScript.numberRender.transform.position = crossHairScript.blinkRender.transform.position + new Vector3(2.3f, 0, -2.5f);
		crossHairScript.SetReload(lastEvent, eventCooldown);

		if (!GameManager.gameManager.roundEnded) {
			// In team mode only the first player queued in teamShooter may fire.
			if (GameManager.gameManager.teamMode) {
				if (Time.time > lastEvent + eventCooldown && RT > 0.9f && GameManager.gameManager.teamShooter[playerTeam][0] == this) {
					lastEvent = Time.time;
					SetCrossHair(false);
					GameManager.gameManager.InstantiatePlayerHazard(crossHair.transform.eulerAngles.y, playerGameInstance, this, false, false);
				}
			} else if (Time.time > lastEvent + eventCooldown && RT > 0.9f) {
				lastEvent = Time.time;
				SetCrossHair(false);
				GameManager.gameManager.InstantiatePlayerHazard(crossHair.transform.eulerAngles.y, playerGameInstance, this, false, false);
			}
		} else {
			SetCrossHair(false);
		}
	}

	/// <summary>
	/// AI players never show the indicator, and single player shows nothing. A call made while the
	/// indicator is already showing is dropped, not restarted.
	/// </summary>
	public void ShowColorIndicator(float time, float delay = 0, bool moveToCrosshair = false) {
		if (IsAI) {
			colorIndicator.SetActive(false);
			return;
		}

		if (GameManager.gameManager.singlePlayer) {
			return;
		}

		if (!colorIndicatorOn) {
			StartCoroutine(IndicatorFade(time, delay, moveToCrosshair));
		}
	}
	
	private bool colorIndicatorOn = false;
	/// <summary>
	/// Timeline: wait delay, grow to 2.2 over 0.5 s, hold for time, shrink over 0.5 s, then hide.
	/// colorIndicatorOn stays true for the whole run, so ShowColorIndicator cannot stack fades.
	/// </summary>
	private IEnumerator IndicatorFade(float time, float delay, bool moveToCrosshair) {
		colorIndicatorOn = true;
		yield return new WaitForSeconds(delay);
		colorIndicator.SetActive(true);
		colorIndicator.transform.localScale = new Vector3(0.1f, 0.1f, 0.1f);
		LeanTween.scale(colorIndicator, Vector3.one * 2.2f, 0.5f).setEase(LeanTweenType.easeSpring);


		if (moveToCrosshair) {
			// The move coroutine gets 0.5 s less than the hold time.
			StartCoroutine(IndcatorMove(time - 0.5f));
		}
		
		yield return new WaitForSeconds(time);
		LeanTween.scale(colorIndicator, new Vector3(0.1f, 0.1f, 0.1f), 0.5f).setEase(LeanTweenType.easeInBack);
		yield return new WaitForSeconds(0.5f);
		colorIndicator.SetActive(false);
		colorIndicatorOn = false;
	}

	/// <summary>
	/// Hides the indicator at zero scale right away and marks it as not showing.
	/// </summary>
	public void ForceColorIndicatorOff() {
		colorIndicator.SetActive(false);
		colorIndicatorOn = false;
		colorIndicator.transform.localScale = new Vector3(0, 0, 0);
		
	}
	
	private bool movingColorIndicator = false;
	/// <summary>
	/// Starts the indicator at the ragdoll and glides it each frame to 5 units above the crosshair,
	/// passing the remaining time as the tween time. The flag keeps Update from snapping it
	/// meanwhile.
	/// </summary>
	private IEnumerator IndcatorMove(float time) {
		movingColorIndicator = true;
		colorIndicator.transform.position = ragdollObj.transform.position;
		float t = 0;
		while (t < time) {
			iTween.MoveUpdate(colorIndicator, crossHairScript.blinkRender.transform.position + new Vector3(0, 5, 0), time - t);
			yield return 0;
			t += Time.deltaTime;
		}
		movingColorIndicator = false;
	}

	//Ragdoll
	public void StartRagdoll(Vector3 velocity, Vector3 position, BallInfo ballInfo) {

		// Switches from the animated body to the physics ragdoll. It throws a held ball unless it
		// is a stun ball, ends electrocution and dodging, and hides rings and stun effects. Then
		// it copies the body pose onto the ragdoll, launches it opposite the hit velocity, and
		// arms the hazard crosshair in match mode.
		if (playerShoot.hasBall && playerShoot.stunBall == false) {
			playerShoot.ShootBall(false, true);
		}


		if (electrocuded) {
			StopCoroutine("Electrocude");
			EndElectrocude();
		}

		
		if (dodgeAnimation) {
			playerAnimator.StopDodge();
			dodgeAnimation = false;
			speed = runSpeed;
		}

		//Glasses
		if (!customAnimators && animatorObj.GetComponent<PlayerVisuals>().glasses) {
			glasses = true;
		} else {
			glasses = false;
		}


		colorRingStar.enabled = false;
		colorRingHasBall.enabled = false;

		waterParticles.enableEmission = false;
		oilParticles.enableEmission = false;

		stunnedStars.SetActive(false);
		stunned = false;
		semiStunned = false;

		// ragdoll is set before the game manager counts alive players, so this player is counted
		// as down.
		ragdoll = true;

		shadow.GetComponent<Renderer>().enabled = false;
		ragdollShadow.GetComponent<Renderer>().enabled = true;

		GameManager.gameManager.HandleAliveAndRound();

		if (instanceTransforms) {
			instanceTransforms.transform.parent = null;
			Destroy(instanceTransforms);
			instanceTransforms = null;
		}

		// The loop always reads index 0, so each pass either detaches the front crab or drops a
		// destroyed entry.
		for (int i = 0, count = crabsList.Count; i < count; i++) {
			if (crabsList[0]) {
				crabsList[0].GetComponent<Crab>().ForceDetatch(4);
			} else {
				crabsList.Remove(crabsList[0]);
			}
		}

		// Hits faster than 150 are reduced to speed 90.
		if (velocity.magnitude > 150f) {
			velocity = velocity.normalized * 90;
		}

		//Custom Animator
		if (customAnimators) {
			// Custom bodies copy pose by matching child order and give every rigidbody a random
			// speed from 2.5 to 20, opposite to the hit.
			ragdollObj.SetActive(true);
			//Transfer position
			var animatorTransforms = animatorObj.GetComponentsInChildren<Transform>();
			var ragdollTransforms = ragdollObj.GetComponentsInChildren<Transform>();

			Vector3 playerMoveObjDiff = transform.position - position;
			playerMoveObjDiff.y = 0;

			for (int i = 0; i < animatorTransforms.Length; i++) {
				ragdollTransforms[i].rotation = animatorTransforms[i].rotation;
				ragdollTransforms[i].position = animatorTransforms[i].position;

				if (ragdollTransforms[i].GetComponent<Rigidbody>()) {
					ragdollTransforms[i].GetComponent<Rigidbody>().velocity = -velocity.normalized * 50 * Random.Range(0.05f, 0.4f);
				}
			}


			animatorObj.GetComponent<CustomAnimator>().SetRenders(false);
		} else {
			// Default bodies copy pose bone by bone by name, and only the root gets velocity: the
			// reversed hit times 0.8 to 1.2. A hit of (0, 0, 100) sends it at roughly 80 to 120
			// along -z.
			ragdollObj.GetComponent<PlayerVisuals>().UpdateShader("Priritix/Diffuse Outlined");
			//Transfer position
			PlayerVisuals ragdollVisuals = ragdollObj.GetComponent<PlayerVisuals>();
			PlayerVisuals animatorVisuals = animatorObj.GetComponent<PlayerVisuals>();

			foreach (var pair in animatorVisuals.transformDictionary) {
				ragdollVisuals.transformDictionary[pair.Key].rotation = pair.Value.rotation;
				ragdollVisuals.transformDictionary[pair.Key].position = pair.Value.position;
			}

			animatorObj.GetComponent<PlayerVisuals>().SetRender(false);

			ragdollBase.GetComponent<Rigidbody>().velocity = -velocity * Random.Range(0.8f, 1.2f);
		}

		ragdollObj.SetActive(true);

		SetRagdollFace(BaseAnimator.FacialExpressions.Scared);
		
		GetComponent<CapsuleCollider>().enabled = false;


		// Hazard control starts only in a running match. In team mode the player joins the team's
		// shooter queue, and only the front of the queue gets the crosshair.
		if (GameManager.gameManager.gameMode == GameManager.GameMode.Match && GameManager.gameManager.starting == false) {
			if (GameManager.gameManager.teamMode) {
				GameManager.gameManager.teamShooter[playerTeam].Add(this);

				if (GameManager.gameManager.teamShooter[playerTeam][0] == this) {
					SetCrossHair(true);
				}
			} else {
				SetCrossHair(true);
			}
		}

		
		// Backdating lastEvent makes the first hazard available after half the cooldown: 5 s for a
		// 10 s cooldown.
		lastEvent = Time.time - eventCooldown / 2;
		

		if (glasses) {
			//Glasses Drop
			if (Random.Range(0,specialPlayer ? 4 : 2) == 0) {
				var inst = Instantiate(ragdollPlayerVisuals.glasses, ragdollPlayerVisuals.glasses.transform.position, ragdollPlayerVisuals.glasses.transform.rotation) as GameObject;
				inst.layer = 12; //Below Player
				inst.transform.localScale = Vector3.one * 3.5f;
				inst.GetComponent<GlassesScript>().StartDecay(GetComponent<Rigidbody>().velocity / 2);

				ragdollPlayerVisuals.glasses.SetActive(false);
			}
		}
		
		//revived list fix
		if(reviveList.Count > 0)
		{
			// A player knocked down while reviving others resets those teammates' revive progress.
			reviveList.RemoveAll(item => item.ragdoll == false);
			for(int i = 0; i < reviveList.Count; i++)
			{
				reviveList[i].beingRevived = false;
				reviveList[i].beingRevivedTime = 0;
				reviveList[i].SetBeingRevived(false);
			}
		}

		StartRumble(0.5f, 1f);

		colorRing.GetComponent<Renderer>().enabled = false;
		
		StartCoroutine(CheckRagdollVelocity());
		
	}

	/// <summary>
	/// After 0.1 s, and for as long as time scale stays below 1, caps the ragdoll root's speed.
	/// Above about 44.7 (squared 2000) it is set to 44. It ends once time scale returns to 1.
	/// </summary>
	private IEnumerator CheckRagdollVelocity() {
		var r = ragdollBase.GetComponent<Rigidbody>();
		yield return new WaitForSeconds(0.1f);
		while (Time.timeScale < 1) {
			if (r.velocity.sqrMagnitude > 2000f) {
				r.velocity = r.velocity.normalized * 44;
			}
			yield return 0;
		}
	}

	/// <summary>
	/// Returns from the ragdoll to the animated body. It clears modifiers, copies the ragdoll's
	/// pose back onto the animator, and puts the player upright on the ground with its collider on
	/// and its rigidbody kinematic.
	/// </summary>
	public void StopRagdoll() {
		ragdoll = false;

		ragdollObj.SetActive(true);

		ResetModifiers();

		shadow.GetComponent<Renderer>().enabled = true;
		ragdollShadow.GetComponent<Renderer>().enabled = false;

		crossHairScript.SetActive(false, playerGameInstance);


		//Custom Animator
		if (customAnimators) {
			animatorObj.GetComponent<CustomAnimator>().SetRenders(true);

			var trans = ragdollObj.GetComponentsInChildren<Transform>(true);

			for (int i = 0; i < trans.Length; i++) {
				if (trans[i].GetComponent<Rigidbody>()) {
					trans[i].GetComponent<Rigidbody>().velocity = Vector3.zero;
				}
			}

		} else {

			//Set Animator renders on
			animatorObj.GetComponent<PlayerVisuals>().SetRender(true);
			//Set player visuals
			if (ragdollObj.GetComponent<PlayerVisuals>().glasses) {
				ragdollObj.GetComponent<PlayerVisuals>().glasses.SetActive(glasses);
			}
			//Move player
			Transform hp = ragdollObj.transform.FindChild("Human_Pelvis");
			// The player is moved to the ragdoll's horizontal position before the pelvis pose is
			// reset, so the player stands up where the body landed.
			_transform.position = new Vector3(ragdollSpline.position.x, _transform.position.y, ragdollSpline.position.z);
			hp.localPosition = new Vector3(0, 0.007283f, 0);
			hp.localEulerAngles = new Vector3(0, 0, 0);

			PlayerVisuals ragdollVisuals = ragdollObj.GetComponent<PlayerVisuals>();
			PlayerVisuals animatorVisuals = animatorObj.GetComponent<PlayerVisuals>();
			
			// Zeroes ragdoll velocities so the next StartRagdoll starts from rest, and copies each
			// bone back to the animator by name.
			foreach (var pair in ragdollVisuals.transformDictionary) {
				if (pair.Key == "Human_Head") {
					pair.Value.localPosition = Vector3.zero;
				}
				if (pair.Value.GetComponent<Rigidbody>()) {
					pair.Value.GetComponent<Rigidbody>().velocity = Vector3.zero;
				}
				animatorVisuals.transformDictionary[pair.Key].rotation = pair.Value.rotation;
				animatorVisuals.transformDictionary[pair.Key].position = pair.Value.position;
			}
			
		}


		_transform.position = new Vector3(_transform.position.x, 0, _transform.position.z);
		_transform.eulerAngles = new Vector3(0, 0, 0);

		GetComponent<CapsuleCollider>().enabled = true;

		// Stops shoot and push animations, and marks the last ball hit as now.
		playerShoot.stopAnimation = true;
		playerPush.stopAnimation = true;
		playerShoot.lastBallHit = Time.time;

		ragdollObj.SetActive(false);

		GetComponent<Rigidbody>().isKinematic = true;

		colorRing.GetComponent<Renderer>().material.mainTexture = GameManager.gameManager.playerCircle;
		colorRing.GetComponent<Renderer>().enabled = true;
	}

	public void SetRagdollFace(BaseAnimator.FacialExpressions expression) {
		if (!customAnimators) {
			ragdollPlayerVisuals.ForceExpression(expression);
		}
	}

	/// <summary>
	/// Turns toward the right stick when it is outside a 0.5 square dead zone, otherwise toward the
	/// left stick. With no input, the direction turns toward the current forward. Stunned, pushed
	/// or look-at states override how the transform itself turns.
	/// </summary>
	private void SetPlayerRotation() {
		Vector3 moveDir;
		if ((RS.y < 0.5 && RS.y > -0.5 && RS.x > -0.5f && RS.x < 0.5f)) {
			moveDir = LS.x * Vector3.right + LS.y * Vector3.forward;
		} else {
			moveDir = RS.x * Vector3.right + RS.y * Vector3.forward;
		}

		if (moveDir.x != 0 || moveDir.z != 0) {
			playerDirection = Vector3.RotateTowards(playerDirection, moveDir, rotationSpeed, 1000);
		} else {
			playerDirection = Vector3.RotateTowards(playerDirection, transform.forward, rotationSpeed, 1000);
		}

		if (playerDirection != Vector3.zero && !stunned && !pushed && !lookAtCharacter) {
			if (!lockLookDir) {
				_transform.rotation = Quaternion.LookRotation(playerDirection);
			}
		} else if (pushed) {
			_transform.forward = Vector3.RotateTowards(transform.forward, -new Vector3(pushX, 0, pushZ), 0.2f, 1000);
			playerDirection = _transform.forward;
		} else if (lookAtCharacter) {
			Vector3 lookDir = lookAtCharacter.transform.position - _transform.position;
			lookDir.y = 0;

			_transform.forward = Vector3.RotateTowards(_transform.forward, lookDir, 0.35f, 1000);
			playerDirection = _transform.forward;
		}
	}

	/// <summary>
	///  Controls the player movement and the dodge
	/// </summary>
	private void MoveThePlayer() {
		// Builds this step's displacement from one of four modes, checked in order: pushed, then
		// slippery or slow, then dodging, then normal walking. It then adds hook pulls and wind,
		// slides along or stops at walls, applies the move, and handles leaving the level edge.
		SetPlayerRotation();
		CheckForPush();

		// Checks if player is slowed or not
		Vector3 dispense = Vector3.zero;
		// Slow factors multiply, then clamp to 0.2 to 1. One hook and two crabs give 0.5 × 0.8 ×
		// 0.8 = 0.32. Two hooks and three crabs would give about 0.128, raised to 0.2.
		float slowSpeed = 1;
		if (inSlow) {
			slowSpeed = currentSlowFactor;
		}

		if (inBeachBall) {
			slowSpeed *= 0.7f;
		}

		for (int i = 0; i < streakerList.Count; i ++) {
			slowSpeed *= 0.5f;
		}
		for (int i = 0; i < hookList.Count; i ++) {
			slowSpeed *= 0.5f;
		}
		for (int i = 0; i < crabsList.Count; i ++) {
			slowSpeed *= 0.8f;
		}
		slowSpeed = Mathf.Clamp(slowSpeed, 0.2f, 1.0f);
		
		if (dodging) {
			speed = dodgeTempSpeed;
		} else {
			float magnitude = LS.magnitude;
			// Tilt above 0.8 counts as full speed; lighter tilt scales runSpeed directly.
			speed = runSpeed * (magnitude > 0.8 ? 1.0f : magnitude);
		}
		
		
		// Dodging
		if (stunned == false && pushed == false && inStreaker == false) { // no dodge when pushed or stunned
			// A dodge needs the reload to have passed, LT pressed below -0.05, and the trigger
			// released since the last dodge.
			if (Time.time > lastDodge + dodgeReload) {
				if (LT < -0.05f && dodgeRelease == false) { // is LT pressed?
					StartDodge();
				}
			}
		}

		// The Dodge coroutine sets dodgeTime in the same call as StartDodge, so this check uses
		// the current jump's length.
		if (dodging && Time.time > lastDodge + dodgeTime) {
			dodging = false;
			endInactiveTriggerCheck = true;
			if (dodgeAnimation) {
				playerAnimator.StopDodge();
				dodgeAnimation = false;
			}
		}
		
		// Carrying a ball moves the player at 80% speed.
		float carryingBallSlow = playerShoot.hasBall ? 0.8f : 1;

		/*
		*
		* Pushing
		*
		* */
		// every time you are pushed you start running in that direction
		if (pushed) {
			playerAnimator.BePushed();
			pushedAnimation = true;
			dispense.x += pushX * pushSpeed * slowSpeed * carryingBallSlow * Time.deltaTime;
			dispense.z += pushZ * pushSpeed * slowSpeed * carryingBallSlow * Time.deltaTime;
		} else if (inSlippery || inSlow) {
			// On slippery or oily ground the direction drifts: each step adds a fifteenth of the
			// stick and renormalizes, and the player keeps moving even without input. From (1, 0)
			// with the stick at (0, 1), it becomes about (0.998, 0.067).
			slipperyDir = (slipperyDir + LS / 15).normalized;
			
			dispense.x += slipperyDir.x * speed * slowSpeed * carryingBallSlow * Time.deltaTime;
			dispense.z += slipperyDir.y * speed * slowSpeed * carryingBallSlow * Time.deltaTime;
		} else if (dodging) {
			Vector3 ls;
			if (closestBall) {
				Vector3 dir = closestBall.transform.position - _transform.position;
				dir.y = 0;
				// A dodge keeps 60% of its start direction and steers 40% toward the locked ball,
				// or toward the stick when there is none.
				ls = (dodgeDirection * 0.6f) + (dir.normalized * 0.4f);
			} else {
				ls = (dodgeDirection * 0.6f) + (new Vector3(LS.x, 0, LS.y) * 0.4f);
			}
			
			dispense.x += ls.x * speed * slowSpeed * carryingBallSlow * Time.deltaTime;
			dispense.z += ls.z * speed * slowSpeed * carryingBallSlow * Time.deltaTime;


		}
		else if (!stunned) {
			if (pushedAnimation) {
				playerAnimator.StopBePushed();
				pushedAnimation = false;
			}
			// Each axis has a 0.05 dead zone, and uses the normalized stick, so the speed comes
			// from speed alone.
			if (LS.x > 0.05f || LS.x < -0.05f) {
				dispense.x += LS.normalized.x * speed * slowSpeed * carryingBallSlow * Time.deltaTime;
			}
			if (LS.y > 0.05f || LS.y < -0.05f) {
				dispense.z += LS.normalized.y * speed * slowSpeed * carryingBallSlow * Time.deltaTime;
			}

		}
		
		
		
		if (inHook) {
			foreach (GameObject hook in hookList) {
				if (hook) {
					float pullStrength = 0;
					float maxPull = 0;
					if (hook.GetComponent<PlayerEvent_Fishingrod>()) {
						var fishingRod = hook.GetComponent<PlayerEvent_Fishingrod>();
						pullStrength = fishingRod.pullStrength;
						maxPull = fishingRod.maxPull;
					} else if (hook.GetComponent<PlayerEvent_Arm>()) {
						var arm = hook.GetComponent<PlayerEvent_Arm>();
						pullStrength = arm.pullStrength;
						maxPull = arm.maxPull;
					}
					
					// Hook pull is added per step without deltaTime. After each hook the total
					// displacement is capped at that hook's maxPull.
					dispense.x += (hook.transform.position - _transform.position).normalized.x * pullStrength;
					dispense.z += (hook.transform.position - _transform.position).normalized.z * pullStrength;
					
					if (dispense.magnitude > maxPull) {
						dispense = dispense.normalized * maxPull;
					}
				}
			}
		}

		// The global wind is added in all modes, scaled by time scale.
		dispense = dispense + (GameManager.gameManager.windFactor / 7f * Time.timeScale); // Overal wind
		// Wind Events
		if (inWind) {
		    windList.RemoveAll(item => item == null);

		    for (int i = 0; i < windList.Count; i++) {
		        int layerMask = 1 << 23;
		        RaycastHit hit1;

		        Vector3 rayDir = _transform.position - windList[i].source.position;
		        rayDir.y = 0;
		        // A wind source counts only when no collider on layer 23 lies within 100 units
		        // between the player and the source. While hooked, the player gets a third of it.
		        if (!Physics.Raycast(_transform.position, -rayDir, out hit1, 100, layerMask)) {
		            if (inHook) {
		                dispense = dispense + (windList[i].DistanceToWind(_transform.position) / 3);
		            } else {
		                dispense = dispense + windList[i].DistanceToWind(_transform.position);
		            }
		        }

		    }
		}
		
		
		// Collision detection  // if can run everywhere is false, collision detection only takes play into account
		bool cantMove = false;
		Box box = null;
		if (canRunEverywere == false) {
			// Walls are raycast on layers 17 and 9, along the displacement, up to 2 units ahead.
			int layerMask = (1 << 17) | (1 << 9);
			RaycastHit hit;

			// Wall Collision
			if (Physics.Raycast(_transform.position, dispense, out hit, 2f, layerMask)) {
				if (hit.collider.gameObject.CompareTag("Whale")) {
					hit.collider.gameObject.transform.parent.parent.GetComponent<PlayerEvent_Whale>().Attack(_transform.position);
				}

				// A box within 1 unit halves the move, and is pushed after the player moves.
				if (hit.distance <= 1.0f && hit.collider.gameObject.name == "BoxCollider") {
					box = hit.collider.gameObject.transform.parent.GetComponent<Box>();
					dispense = dispense / 2f;
				}

				// Within 0.5 units the move is turned along the wall tangent, keeping the side
				// closer to the intended direction. If that slide also hits a wall within 0.5
				// units, the player does not move.
				if (hit.distance <= 0.5f) {
					float magnitute = dispense.magnitude;
					dispense.Normalize();
					dispense = hit.normal - (-dispense);

					if (Vector2.Angle(new Vector2(dispense.x, dispense.z), new Vector2(-hit.normal.z, hit.normal.x)) < 90) {
					    dispense = new Vector3(-hit.normal.z, 0, hit.normal.x)*dispense.magnitude*magnitute;
					} else {
						dispense = -new Vector3(-hit.normal.z, 0, hit.normal.x)*dispense.magnitude*magnitute;
					}

					if (Physics.Raycast(_transform.position, dispense, out hit, 0.5f, layerMask)) {
						cantMove = true;
					}
				}


				// A dodge stops at any hit within the first ray's range, except colliders whose
				// name contains BallColliderTest.
				if (hit.collider && !hit.collider.gameObject.name.Contains("BallColliderTest") && dodging) {
					cantMove = true;
				}

			}
		}
		
		speedDirectionVector = dispense;
		
		// During a dodge the reported speed vector is capped at runSpeed per frame, so auto-aim
		// does not lead too far.
		if (speed > runSpeed) {
			speedDirectionVector = speedDirectionVector.normalized * runSpeed * Time.deltaTime;
		}
	
		
		dispense += _transform.position;
		dispense.y = 0;

		if (cantMove == false) {
			_transform.position = dispense;
		}
		if (box) {
			box.MoveBox(transform.position);
		}
		
		/*DEATH PLAYER
		*
		*
		*
		*/
		if (canRunEverywere == false) {
			// Beyond the squared radius on a dangerous edge, only a pushed player dies and falls
			// off. Anyone else is pulled back to √(levelRadius − 5), or to √(levelRadius − 15) on
			// safe levels. With levelRadius 900 those radii are about 29.9 and 29.7.
			int range = (int)(_transform.position.x * _transform.position.x + _transform.position.z * _transform.position.z);
			if (range > GameManager.gameManager.currentLevel.levelRadius) {
				if (GameManager.gameManager.currentLevel.dangerousEdges && storyCanbePushedOff) {
					if (!pushed) {
						_transform.position = _transform.position.normalized * Mathf.Sqrt(GameManager.gameManager.currentLevel.levelRadius - 5);
					} else {

						if (pushedBy && !pushedBy.IsAI) {
							AchievementManager.achievementManager.AddPlayersPushedOut();
						}

						playerShoot.Die(this, GameManager.gameManager.currentLevel.gameObject, false, KillSound.FALL);
						if (GameManager.gameManager.currentLevel is Level_OilRig) {
							(GameManager.gameManager.currentLevel as Level_OilRig).BoardsFallOff(_transform.position);
						}
					}
				} else {
					_transform.position = _transform.position.normalized * Mathf.Sqrt(GameManager.gameManager.currentLevel.levelRadius - 15);
				}
			}
		}
	}


	/// <summary>
	/// Each call restarts the 0.4 s timer, so repeated calls keep the player facing the latest
	/// target.
	/// </summary>
	public void SetLookAtCharacter(PlayerMove lookAt) {
		StopCoroutine("ResetLookAt");
		lookAtCharacter = lookAt;
		StartCoroutine("ResetLookAt");
	}

	private IEnumerator ResetLookAt() {
		yield return new WaitForSeconds(0.4f);
		lookAtCharacter = null;
	}
	
	private GameObject skeleton;
	private bool electrocuded = false;
	/// <summary>
	/// Fires any held ball, then swaps rendering between the body and a pooled skeleton every 0.2
	/// s. With stunnedTime 3 the loop runs while i &lt; 13.5, so 14 toggles over 2.8 s.
	/// StartRagdoll stops it early through EndElectrocude.
	/// </summary>
	private IEnumerator Electrocude() {
		electrocuded = true;
		playerShoot.ShootBallOnPush();

		skeleton = ObjectPool.instance.GetObjectForType("Skeleton", false);
		Renderer[] skeletonRenders = skeleton.GetComponentsInChildren<Renderer>();
		bool ShowSkeleton = true;


		skeleton.transform.parent = _transform;
		skeleton.transform.localEulerAngles = new Vector3(0, 0, 0);
		skeleton.transform.localPosition = new Vector3(0, -0.3032597f, 0);

		playerAnimator.playerSkeleton = skeleton.transform.GetChild(0).gameObject;
		playerAnimator.Skeleton(true);
		
		for (int i = 0; i < (stunnedTime-0.3f)*5; i++) {
			animatorObj.GetComponent<PlayerVisuals>().SetRender(!ShowSkeleton);
			for (int j = 0; j < skeletonRenders.Length; j ++) {
				skeletonRenders[j].enabled = ShowSkeleton;
			}
			ShowSkeleton = !ShowSkeleton;
			yield return new WaitForSeconds(0.2f);
		}
		EndElectrocude();
	}

	/// <summary>
	/// Returns the skeleton to the pool and restores the body's rendering.
	/// </summary>
	private void EndElectrocude() {
		skeleton.transform.parent = null;


		animatorObj.GetComponent<PlayerVisuals>().SetRender(true);

		playerAnimator.Skeleton(false);
		ObjectPool.instance.PoolObject(skeleton);

		electrocuded = false;
	}
	
	//Updater for dodge dispense
	public void UpdateDodgeValue(float val) {
		// A push during a dodge forces plain run speed instead of the tween value.
		if (pushed) {
			dodgeTempSpeed = runSpeed;	
		} else {
			dodgeTempSpeed = val;	
		}
	}
	
	//Dodge Mechanic
	private void StartDodge() {
		
		// Uses the stick direction, or the facing when the stick is under 0.1, in which case the
		// animation angle is 0. Auto-aim is skipped while holding a ball, or for an AI with
		// auto-dodge off.
		dodgeDirection = moveDirectionVector;
		
		if (dodgeDirection.magnitude < 0.1f) {
			dodgeDirection = _transform.forward;
			dodgeDirFloat = 0;
		}
		
		closestBall = null;

		if (playerShoot.hasBall == false) {
			if (!IsAI || !AIscript.autoDodgeOff) {
				dodgeDirection = DodgeAutoAim(dodgeDirection);
			}
		}
		
		dodgeDirection = dodgeDirection.normalized;
		lastDodge = Time.time;
		dodgeRelease = true;
		
		dodging = true;
		
		// Catch and Dodge are started by name, so they can be stopped by name elsewhere.
		StartCoroutine("Catch"); // Required for the dodge code
		dodgeAnimation = true;


		// The animator returns a 1-based animation number, which selects the jump timings.
		int anim = playerAnimator.StartDodge(dodgeDirFloat, true);


		//Normal animation
		currentDodge = jumps[anim-1];

		StartCoroutine("Dodge");
		s_Dogde.PlaySound();
		
	}
	
	/// <summary>
	/// Sets this dodge's length and reload, then drives dodgeTempSpeed in three tweens. With
	/// runSpeed 10 it ramps 10 to 50, jumps to 60 and eases down to 2.5, then recovers to 10. Each
	/// wait counts from the previous tween's start, so tweens overlap when a wait is shorter than
	/// the tween.
	/// </summary>
	private IEnumerator Dodge() {
		dodgeTime = currentDodge.jumpTime();
		dodgeReload = currentDodge.jumpTime() + 0.5f;

		yield return new WaitForSeconds(currentDodge.wait0);
		iTween.ValueTo(gameObject, iTween.Hash("from", runSpeed, "to", runSpeed * 5, "time", currentDodge.speedUp, "onupdate", "UpdateDodgeValue", "easetype", iTween.EaseType.linear));
		yield return new WaitForSeconds(currentDodge.wait1);
		iTween.ValueTo(gameObject, iTween.Hash("from", runSpeed * 6, "to", runSpeed/4, "time", currentDodge.speedDown, "onupdate", "UpdateDodgeValue", "easetype", iTween.EaseType.easeInCubic));
		yield return new WaitForSeconds(currentDodge.wait2);
		iTween.ValueTo(gameObject, iTween.Hash("from", runSpeed / 4, "to", runSpeed, "time", currentDodge.speedNormal, "onupdate", "UpdateDodgeValue", "easetype", iTween.EaseType.easeInQuad));
	}

	/// <summary>
	/// Opens the catch window a short delay after the dodge starts and closes it after
	/// catchDuration.
	/// </summary>
	private IEnumerator Catch() {
		yield return new WaitForSeconds(catchDelay);
		catching = true;
		yield return new WaitForSeconds(catchDuration);
		catching = false;
	}
	
	/// <summary>
	/// Timings for one dodge animation, in seconds, read by the Dodge coroutine.
	/// </summary>
	[System.Serializable]
	public class Jump {
		
		public string name;
		public float wait0;
		public float speedUp;
		public float wait1;
		public float speedDown;
		public float wait2;
		public float speedNormal;
		
		/// <summary>
		/// Total dodge length: the three waits plus the final recovery. speedUp and speedDown run
		/// during the waits, so they are not added.
		/// </summary>
		public float jumpTime() {
			return wait0 + wait1 + wait2 + speedNormal;
		}
		
	}
	
	/// <summary>
	/// Finds the nearest ball of all balls. It turns the dodge toward that ball only if the ball is
	/// not a stun ball, has hit the floor, is within 20 units, and its position led by an eighth of
	/// its velocity lies within 35 degrees of the intended direction. Otherwise closestBall is
	/// cleared and the original direction is returned.
	/// </summary>
	private Vector3 DodgeAutoAim(Vector3 orgDir) {
		
		float closestDistance = float.MaxValue;
		
		float dist;
		foreach (GameObject ball in GameManager.gameManager.ballmanager.balls) {
			dist = Vector3.Distance(ball.transform.position, _transform.position);
			if (dist < closestDistance) {
				closestDistance = dist;
				closestBall = ball;
			}
		}
		if (closestBall && closestBall.GetComponent<BallScript>().stunBall == false && closestBall.GetComponent<BallScript>().hitFloor == true) {
			Vector3 ball = closestBall.transform.position + closestBall.GetComponent<Rigidbody>().velocity / 8;
			Vector3 dir = ball - _transform.position;
			dir.y = 0;
			
			
			if (Vector3.Angle(orgDir, dir.normalized) < 35 && closestDistance < 20) {
				return dir.normalized;
			} else {
				closestBall = null;
			}
		} else {
			closestBall = null;
		}
		
		return orgDir;
		
	}
	
	//Push Mechanic
	private void CheckForPush() {
		// On the first pushed step, locks control and cancels the dodge animation. After
		// pushRecovery seconds it releases the lock and the push, and re-arms the trigger recheck.
		// Standing inside a Push trigger sets pushed again each step, so the lock restarts on the
		// next step.
		if (pushed && noControl == false) {
			noControl = true;
			pushedAround = Time.time;

			playerAnimator.StopDodge();
			dodgeAnimation = false;
		}
		if (noControl && Time.time > pushedAround + pushRecovery) {
			pushedBy = null;
			pushed = false;
			noControl = false;
			endInactiveTriggerCheck = true;
		}
		
		// THIS BLOCK IS TO ALWAYS PUSH THEM WHEN IN TRIGGER
		// SINCE SETPUSH IS ONLY CALLED ON TRIGGERENTER >
		if (inPush) {
			pushed = true;
		}
	}
	
	public void StartRumble(float time, float amount) {
	}
	
	/// <summary>
	/// Clears every level effect, overlap list, stun and decal. It is used on knockout recovery and
	/// when the collider is disabled. The crab loop reads index 0 each pass, like StartRagdoll,
	/// before the list is replaced.
	/// </summary>
	public void ResetModifiers() {

		hitWater = false;

		usedBallsThisRound = false;

		SetBeingRevived(false);
		
		inSlow = false;
		slowList = new List<GameObject>();
		
		inSlippery = false;
		slipperyList = new List<GameObject>();
		
		waterParticles.enableEmission = false;
		oilParticles.enableEmission = false;
		
		inStreaker = false;
		streakerList = new List<GameObject>();
		
		inHook = false;
		hookList = new List<GameObject>();
		
		inPush = false;
		
		inWind = false;
		windList = new List<WindMovement>();
		
		for (int i = crabsList.Count, j = 0; j < i; j ++) {
			if (crabsList[0]) {
				crabsList[0].GetComponent<Crab>().ForceDetatch(4);
			} else {
				crabsList.Remove(crabsList[0]);
			}
		}
		
		crabsList = new List<GameObject>();
		
		inBallGraphics = new List<BallGraphics>();
		
		inBeachBall = false;

		firstDeathInRound = true;
		
		SetStunned(false, 0);
		semiStunned = false;
		stunnedStars.SetActive(false);

		if(!customAnimators) {
			animatorPlayerVisuals = animatorObj.GetComponent<PlayerVisuals>();
			ragdollPlayerVisuals = ragdollObj.GetComponent<PlayerVisuals>();
			ragdollPlayerVisuals.SetDecal(string.Empty, 0, -1, true);
		}

		playerAnimator.ShotOffOilrig(false);

		// Clearing a stun ball on the roundabout level lets it spawn a bee again.
		if (playerShoot.stunBall && GameManager.gameManager.currentLevel is Level_Roundabout) {
			(GameManager.gameManager.currentLevel as Level_Roundabout).canSpawnBee = true;
		}
		playerShoot.stunBall = false;
	}
	
	/// <summary>
	/// Removes one hook. When none remain, the streaker flag is cleared too, unless a streaker
	/// trigger is still active.
	/// </summary>
	public void Unhook(GameObject hook) {
		if (hookList.Contains(hook)) {
			hookList.Remove(hook);
		}
		
		if (hookList.Count == 0) {
			inHook = false;
			if (streakerList.Count == 0) {
				inStreaker = false;
			}
		}
	}
	
	/// <summary>
	/// Pins the ragdoll spine to the object while the object exists, is active and is above y -0.1.
	/// Then it stops Decay and hides the ragdoll and its shadow.
	/// </summary>
	private IEnumerator AttatchRagdollToObj(Transform obj) {
		GameObject objGObj = obj.gameObject;
		
		while (obj && objGObj.activeInHierarchy && obj.position.y > -0.1) {
			ragdollSpline.position = obj.position;
			yield return 0;
		}
		StopCoroutine("Decay");
		ragdollObj.SetActive(false);
		ragdollShadow.GetComponent<Renderer>().enabled = false;
	}
	
	//Level Stuff:
	
	void OnTriggerStay(Collider other) {
		// Replays the enter logic for triggers already overlapping, but only on physics steps
		// where a stun, push or dodge has just ended.
		if (endInactiveTriggerCheck) {
			OnTriggerEnter(other);
		}
	}
	
	/// <summary>
	/// Applies a trigger's effect by tag. Nothing applies while a ragdoll. During an invulnerable
	/// dodge only StunPickup triggers get through. Each tag sets a flag or list that MoveThePlayer
	/// reads, or stuns, pushes or kills directly.
	/// </summary>
	void OnTriggerEnter(Collider other) {

		if (ragdoll == false && !(dodgeInvulnerability && dodging && !other.gameObject.CompareTag("StunPickup"))) {
			if (other.gameObject.CompareTag("Slow")) {
				
				if (!inSlow) {//slow fade level
					animatorPlayerVisuals.SetDecal("Oil", 1, -1, false);
				}
				
				inSlow = true;
				oilParticles.enableEmission = true;
				
				// The first slow trigger seeds the drift direction from the current movement,
				// falling back to the facing when standing still.
				if (slowList.Count == 0) {
					slipperyDir = new Vector2(moveDirectionVector.x, moveDirectionVector.z).normalized;
				}
				
				if (slipperyDir == Vector2.zero) {
					slipperyDir = new Vector2(_transform.forward.x, _transform.forward.z);
				}
				
				if (!slowList.Contains(other.gameObject)) {
					slowList.Add(other.gameObject);
				}
				
			} else if (other.gameObject.CompareTag("BallSphere")) {
				
				BallScript tempBallScript = other.gameObject.transform.parent.GetComponent<BallScript>();
				
				if (!playerShoot.hasBall && !stunned && tempBallScript.stunBall == false && canUseBalls && !pushed) {
					
					// A thrown ball can be caught by anyone but its sender, unless the ball allows
					// the sender to pick it up.
					if (tempBallScript.sender != this || (tempBallScript.sender == this && tempBallScript.senderCanPickup)) {
						playerShoot.GetBall(tempBallScript.gameObject); //note: get ball has additional if statement
					}
				}
				
			} else if (other.gameObject.CompareTag("Slippery")) {
				
				inSlippery = true;
				waterParticles.enableEmission = true;
				
				if (slipperyList.Count == 0) {
					slipperyDir = new Vector2(moveDirectionVector.x, moveDirectionVector.z).normalized;
				}
				
				if (slipperyDir == Vector2.zero) {
					slipperyDir = new Vector2(_transform.forward.x, _transform.forward.z);
				}
				
				if (!slipperyList.Contains(other.gameObject)) {
					slipperyList.Add(other.gameObject);
				}
				
				
			} else if (other.gameObject.CompareTag("Stun")) {
				// Stun triggers have a 3 s cooldown. A bee adds 3 s more, making it 6.
				if (Time.time > lastStun + 3) {
					lastStun = Time.time;
					
					SetStunned(true, 0);
					
					if (GameManager.gameManager.challengeManager.currentChallenge) {
						GameManager.gameManager.challengeManager.currentChallenge.B_PlayerSetStunned(this);
					}
					
					if (other.gameObject.name == "BeeStunSphere") {
						lastStun += 3f;
					}
					
					if (other.gameObject.GetComponent<PlayerEvent_Swan>()) {
						GameManager.gameManager.textmanager.SpawnSmallText(_transform.position, LanguageManager.languageManager.l.l2SwanAttack);
						other.gameObject.GetComponent<PlayerEvent_Swan>().Attack();
					}

					if (other.gameObject.transform.parent.GetComponent<PlayerEvent_Ligthning>()) {
						StartCoroutine("Electrocude");
						other.gameObject.transform.parent.GetComponent<PlayerEvent_Ligthning>().Electrocute();
					} else {
						// Non-lightning stuns add a push of a hundredth of the facing. It barely
						// moves the player, but still starts the push control lock.
						SetPush(true, new Vector2(_transform.forward.x/100f, _transform.forward.z/100f));
					}
				}
			} else if (other.gameObject.CompareTag("PushAndKill") && storyTriggerOff == false) {


				if (GameManager.gameManager.challengeManager.currentChallenge) {
					GameManager.gameManager.challengeManager.currentChallenge.B_PlayerPushAndKill(this);
				}

				// A special player loses 1 HP per touch and dies at 0.
				if (specialPlayer) {
					specialHP--;

					if (specialHP <= 0) {
						playerShoot.Die(this, other.gameObject, true, KillSound.KILLED);
					}
				} else if (GameManager.gameManager.inStoryMode && other.gameObject.name == "MineCollider") {
					(GameManager.gameManager.challengeManager.currentChallenge as ChallengeG09DemonCoach).DestroyMine(other.gameObject.transform.parent.gameObject, null);
				} else if (semiStunned) {
					if (Time.time > lastIgnite + 0.4f) {
						playerShoot.Die(this, other.gameObject, true, KillSound.KILLED);

						if (other.gameObject.name == "FireCollider") {
							//fade in soot over 1 second
							if(!customAnimators) {
								ragdollPlayerVisuals.SetDecal("Soot", 1, -1, true);
							}
						} else {
							if(GameManager.gameManager.challengeManager.currentChallenge == null) {
								if (other.gameObject.name == "PushTriggerStalag") {
									PlayerEvent_Stalag script = other.transform.parent.parent.parent.GetComponent<PlayerEvent_Stalag>();
									if (script.sender && !script.sender.IsAI) {
										AchievementManager.achievementManager.SetAchievement(AchievementManager.Achievements.TAKETHINGSINTOYOUROWNHANDS);
									}
								}
							}
						}
					} else {
						Vector3 pos = other.gameObject.transform.position;
						pos.y = 0;
						SetPush(true, new Vector2((_transform.position - pos).normalized.x, (_transform.position - pos).normalized.z));
					}
				} else {
					
					Vector3 pos = other.gameObject.transform.position;
					pos.y = 0;
					SetPush(true, new Vector2((_transform.position - pos).normalized.x, (_transform.position - pos).normalized.z));
					
					
					if (other.gameObject.name == "SlipperyKillTrigger") {
						StartCoroutine("Electrocude");
					} else if (other.gameObject.name == "FireCollider") {
						//fade out soot over 3 second
						animatorPlayerVisuals.SetDecal("Soot", 1, 2, true, 2);
					}
					
					SetStunned(true, 0);
					inSlippery = false;
					inSlow = false;
					lastIgnite = Time.time;
					
					// In challenge mode the grace window doubles to 0.8 s.
					if (GameManager.gameManager.gameMode == GameManager.GameMode.Challenge) {
						lastIgnite = Time.time + 0.4f;
					}
				}
				
				
				
			} else if (other.gameObject.CompareTag("Streaker")) {
				bool didStartCha = other.gameObject.GetComponent<PlayerEvent_Streaker>().StartChallenge(_transform);
				if (didStartCha) {
					
					
					if (!streakerList.Contains(other.gameObject)) {
						streakerList.Add(other.gameObject);
					}
					
					inStreaker = true;
					playerAnimator.InStreaker(true);
				}
			} else if (other.gameObject.CompareTag("PushAway")) {
				
				Vector3 pos = other.gameObject.transform.position;
				pos.y = 0;
				SetPush(true, new Vector2((_transform.position - pos).normalized.x, (_transform.position - pos).normalized.z));
				
				
			} else if (other.gameObject.CompareTag("PushAndStun")) {
				Vector3 pos = other.gameObject.transform.position;
				pos.y = 0;
				SetPush(true, new Vector2((_transform.position - pos).normalized.x, (_transform.position - pos).normalized.z));
				SetStunned(true, 0);
				if (GameManager.gameManager.challengeManager.currentChallenge) {
					GameManager.gameManager.challengeManager.currentChallenge.B_PlayerSetStunned(this);
				}
				inSlippery = false;
				inSlow = false;
				lastIgnite = Time.time;
			} else if (other.gameObject.CompareTag("Push")) {
				
				inPush = true;
				SetPush(true, new Vector2(other.gameObject.transform.forward.x, other.gameObject.transform.forward.z));
				
				
			} else if (other.gameObject.CompareTag("PushUp")) {
				
				if (ragdoll == false) {
					playerShoot.Die(this, other.gameObject, true, KillSound.KILLED);
					// Kills the player, then launches the ragdoll upward at 120 plus a tenth of
					// its velocity, with a random spin.
					ragdollBase.GetComponent<Rigidbody>().velocity = ragdollBase.GetComponent<Rigidbody>().velocity * 0.10f + new Vector3(0, 1, 0) * 120;
					ragdollBase.GetComponent<Rigidbody>().AddTorque(Random.insideUnitSphere.normalized);
					if (other.transform.parent) {
						other.transform.parent.BroadcastMessage("HitPlayer", gameObject, SendMessageOptions.DontRequireReceiver);
					}
				}
				
			} else if (other.gameObject.CompareTag("BeachBall")) {
				
				inBeachBall = true;
				
				if (other.transform.name == "BeachBallTrigger") {
					Vector3 temp = other.transform.parent.GetComponent<Rigidbody>().velocity;
					temp.y = 0;
					
					// A beach ball moving faster than about 18.7 horizontally (squared 350)
					// bounces off the player, pushing them away and losing 30% of its speed.
					if (temp.sqrMagnitude > 350) {
						other.transform.parent.GetComponent<BeachBall>().s_Bounce.PlaySound();
						
						Vector3 dir = (transform.position - other.transform.position).normalized;
						other.transform.parent.GetComponent<Rigidbody>().velocity = other.transform.parent.GetComponent<Rigidbody>().velocity * 0.7f;
						SetPush(true, new Vector2(dir.x, dir.z));
					}
				}
				
			} else if (other.gameObject.CompareTag("Hook") && storyTriggerOff == false) {
				// The hook registered is the trigger's ancestor directly under the scene root.
				GameObject hook = GetFirstChild(other.gameObject);
				
				if (!hookList.Contains(hook)) {
					hookList.Add(hook);
				}
				
				inHook = true;
				inStreaker = true;
				playerAnimator.InStreaker(true);
				
				if (hook.GetComponent<PlayerEvent_Fishingrod>()) {
					hook.GetComponent<PlayerEvent_Fishingrod>().HookObj(gameObject);
				} else if (hook.GetComponent<PlayerEvent_Arm>()) {
					hook.GetComponent<PlayerEvent_Arm>().HookObj(gameObject);
				}
				
			} else if (other.gameObject.CompareTag("StunPickup") &&  storyTriggerOff == false && storyCanNotPickupStun == false) {
				
				BallGraphics script = other.GetComponent<BallGraphics>();
				
				if (!playerShoot.hasBall && !pushed && canUseBalls) {
					script.PickUp();
					playerShoot.GetBall(other.gameObject);
				}
				
				if (!inBallGraphics.Contains(script)) {
					inBallGraphics.Add(script);
				}
				
			} else if (other.gameObject.CompareTag("Wind")) {
				
				inWind = true;
				if (!windList.Contains(other.gameObject.GetComponent<WindMovement>())) {
					windList.Add(other.gameObject.GetComponent<WindMovement>());
				}
				
			} else if (other.gameObject.CompareTag("Crab")) {
				if (!GameManager.gameManager.roundEnded) {
					other.transform.parent.GetComponent<Crab>().AttatchToPlayer(this);
				}
				// Each crab entry is added without a duplicate check; each one adds another 0.8
				// slow factor.
				crabsList.Add(other.transform.parent.gameObject);
				
			} else if (other.gameObject.CompareTag("CrabFollow")) {
				other.transform.parent.GetComponent<Crab>().FollowPlayer(_transform);
				
			} else if (GameManager.gameManager.inStoryMode) {
				// In story mode below ALLSTAR difficulty, only players 1 and 2 can revive, and
				// only teammates.
				if(GameManager.gameManager.storyDifficulty != BaseChallenge.ChallengeDifficulty.ALLSTAR && other.gameObject.CompareTag("ReviveSphere")) {
					if(playerIndex == 1 || playerIndex == 2) {
						PlayerMove player = other.gameObject.GetComponent<PlayerReference>().playermove;
						if(player.playerTeam == playerTeam) {
							player.SetBeingRevived(true);
							if(!reviveList.Contains(player)) {
								reviveList.Add(player);
							}
						}
					}
				} else if (other.gameObject.CompareTag("WhaleMouth")) {
					playerShoot.Die(this, null, true, KillSound.KILLED);
					other.transform.parent.parent.parent.GetComponent<ChallengeG07Whale>().Eat(gameObject, true);
					ragdollShadow.GetComponent<Renderer>().enabled = false;
				}
			}
			
		}
	}
	
	/// <summary>
	/// Undoes what OnTriggerEnter set. List-based flags clear only when their last trigger leaves.
	/// Push and PushAway both clear the stay-push.
	/// </summary>
	void OnTriggerExit(Collider other) {
		
		if (other.gameObject.CompareTag("Slow")) {
			
			if (slowList.Contains(other.gameObject)) {
				slowList.Remove(other.gameObject);
			}
			
			if (slowList.Count == 0) {
				inSlow = false;
			}
			
			if (slowList.Contains(other.gameObject)) {
				slowList.Remove(other.gameObject);
			}
			
			// When the last oil trigger is left, the oil decal fades out and oil particles stop.
			if (slowList.Count == 0) {
				inSlow = false; //removed wp.enableEmission = false, added slowfade
				animatorPlayerVisuals.SetDecal("Oil", 1, 0.5f, false, 0.8f);
				oilParticles.enableEmission = false;
			}
			
		} else if (other.gameObject.CompareTag("Slippery")) {

			if (slipperyList.Contains(other.gameObject)) {
				slipperyList.Remove(other.gameObject);
			}
			
			if (slipperyList.Count == 0) {
				inSlippery = false;
				waterParticles.enableEmission = false;
			}
			
		} else if (other.gameObject.CompareTag("Push")) {
			
			inPush = false;
			
		} else if (other.gameObject.CompareTag("PushAway")) {
			
			inPush = false;
			
		} else if (other.gameObject.CompareTag("BeachBall")) {
			
			inBeachBall = false;
			
		}  else if (other.gameObject.CompareTag("Wind")) {
			
			if (windList.Contains(other.gameObject.GetComponent<WindMovement>())) {
				windList.Remove(other.gameObject.GetComponent<WindMovement>());
			}
			
			if (windList.Count == 0) {
				inWind = false;
			}
			
		} else if (GameManager.gameManager.inStoryMode && other.gameObject.CompareTag("ReviveSphere")) {
			
			if(playerIndex == 1 || playerIndex == 2) {
				PlayerMove player = other.gameObject.GetComponent<PlayerReference>().playermove;
				if(player.playerTeam == playerTeam) {
					player.SetBeingRevived(false);
					
					if(reviveList.Contains(player)) {
						reviveList.Remove(player);
					}
				}
			}
			
		} else if (other.gameObject.CompareTag("StunPickup")) {
			
			BallGraphics script = other.GetComponent<BallGraphics>();
			if (inBallGraphics.Contains(script)) {
				inBallGraphics.Remove(script);
			}
		}
		
	}
	
	//DESTROY
	public void DestroyPlayer() {
		
		//Remove
		if (GameManager.gameManager.Characters.Contains(this)) {
			// Removes the player from the manager lists the same way RemoveFromAI does. It then
			// destroys the indicator, move-out object and crosshair separately, since they were
			// detached from the player.
			GameManager.gameManager.Characters[GameManager.gameManager.Characters.IndexOf(this)] = null;
		}
		if (GameManager.gameManager.CharactersSpecial.Contains(this)) {
			GameManager.gameManager.CharactersSpecial.Remove(this);
		}
		
		Destroy(colorIndicator);
		Destroy(moveOutObject);
		Destroy(crossHair);

		if (gameObject) {
			Destroy(gameObject);
		}
		
	}
	
	
	
	//Decay of the ragdoll after death
	private IEnumerator Decay() {
		// After 2.5 s the ragdoll switches to a transparent shader and fades out over 1.5 s, with
		// its shadow at half the alpha. At 0.75 s the alpha is 0.5 and the shadow 0.25. Then both
		// are hidden.
		yield return new WaitForSeconds(2.5f);
		ragdollPlayerVisuals.UpdateShader("Priritix/AlphaVertexLitZDecal");
		ragdollPlayerVisuals.UpdateAlpha(1f);
		Color shadowColor = Color.white;

		float t = 0;
		while (t < 1.5f) {
			float alpha = Mathf.Clamp01(1 - (t/1.5f));

			ragdollPlayerVisuals.UpdateAlpha(alpha);

			shadowColor.a = alpha/2;
			ragdollShadow.GetComponent<Renderer>().material.color = shadowColor;

			yield return 0;
			t += Time.deltaTime;
		}

		ragdollShadow.GetComponent<Renderer>().enabled = false;
		ragdollObj.SetActive(false);
	}
	/// <summary>
	/// Fades custom ragdolls the same way. The body gets a new material copy, but the band material
	/// is changed in place, so both are put back to opaque with full alpha after the ragdoll is
	/// hidden.
	/// </summary>
	private IEnumerator DecayCustomAnimator() {
		yield return new WaitForSeconds(2.5f);

		Material customMaterial = new Material(ragdollObj.transform.GetChild(1).GetComponent<Renderer>().material);
		Material customBand = ragdollObj.GetComponent<CustomAnimator>().bandMaterial;
		ragdollObj.GetComponent<CustomAnimator>().UpdateMaterial(customMaterial);


		Color shadowColor = Color.white;
		Color color1 = Color.white;
		Color color2 = customBand.GetColor("_Color");



		color1.a = 1;
		customMaterial.shader = Shader.Find("Priritix/AlphaVertexLitZDecal");
		customMaterial.SetColor("_Color", color1);
		customBand.shader = Shader.Find("Priritix/AlphaVertexLitZDecal");
		customBand.SetColor("_Color", color1);
		
		float t = 0;
		while (t < 1.5f) {
			float alpha = Mathf.Clamp01(1 - (t/1.5f));

			color1.a = alpha;
			color2.a = alpha;

			customMaterial.SetColor("_Color", color1);
			customBand.SetColor("_Color", color2);

			shadowColor.a = alpha/2;
			ragdollShadow.GetComponent<Renderer>().material.color = shadowColor;
			
			yield return 0;
			t += Time.deltaTime;
		}
		
		ragdollShadow.GetComponent<Renderer>().enabled = false;
		ragdollObj.SetActive(false);

		color1.a = 1;
		customMaterial.SetColor("_Color", color1);
		customMaterial.shader = Shader.Find("Priritix/Diffuse Outlined");
		color2.a = 1;
		customBand.SetColor("_Color", color2);
		customBand.shader = Shader.Find("Priritix/Diffuse Outlined");

	}
	
	/// <summary>
	/// Picks the knockout follow-up. Story players 1 and 2 below ALLSTAR difficulty stay on the
	/// field crying for help so a teammate can revive them; everyone else fades out.
	/// </summary>
	public void StartDecay() {
		
		
		if (customAnimators) {
			StartCoroutine("DecayCustomAnimator");
		} else {
			if (GameManager.gameManager.inStoryMode) {
				if (playerIndex == 1 || playerIndex == 2) {
					if (GameManager.gameManager.storyDifficulty != BaseChallenge.ChallengeDifficulty.ALLSTAR) {
						StartCoroutine("CryForHelp");
					} else {
						StartCoroutine("Decay");
					}
				} else {
					StartCoroutine("Decay");
				}
			} else {
				StartCoroutine("Decay");
			}
		}
		
	}

	/// <summary>
	/// Walks up the parents and returns the ancestor just below the root. For root/A/B/trigger it
	/// returns A; for an object with no parent it returns the object itself.
	/// </summary>
	private GameObject GetFirstChild(GameObject child) {
		GameObject output = child;
		GameObject previous = child;
		while (output.transform.parent != null) {
			previous = output;
			output = output.transform.parent.gameObject;
		}
		return previous;
	}

	/// <summary>
	/// AutoAimable members. Direction and speed come from the live movement state, and the setters
	/// ignore writes.
	/// </summary>
	GameObject AutoAimable.gameObject {
		get { return this.gameObject; }
	}
	Transform AutoAimable.transform {
		get { return this.transform; }
	}
	public Vector3 autoAimDirection {
		get { return playerDirection; }
		set { }
	}
	public float autoAimSpeed {
		get { return speed; }
		set { }
	}

	public Vector3 speedDirection {
		get { return speedDirectionVector; }
	}

	public PlayerMove playerMove {
		get { return this; }
	}

	/// <summary>
	/// Uses Unity's overloaded bool check, so a destroyed component reads false, as does one that
	/// is inactive or disabled.
	/// </summary>
	public bool exists {
		get { return this && isActiveAndEnabled; }
	}
}
