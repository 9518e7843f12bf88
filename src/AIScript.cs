/*
 * Drives one computer-controlled dodgeball player by writing virtual stick, trigger and bumper
 * values every physics tick. Trigger callbacks fill lists of nearby balls, pickups, enemies,
 * hazards and cover. FixedUpdate prunes those lists, and then React picks a short-lived reaction
 * such as pushing, dodging, catching or avoiding a hazard. When no reaction is active,
 * EvaluateMindset picks a longer-running mindset (find a pickup, shoot, stand still, or a
 * single-player challenge routine) and the matching method runs. Most movement ends in
 * MoveToPosition, which plans an Apex path and steers through MoveTo. Timestamps and the per-bot
 * AIRandom offset spread timings and thresholds so bots do not act in lockstep.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Rewired;
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using Apex.WorldGeometry;
using Random = UnityEngine.Random;

public partial class AIScript : MonoBehaviour {
	
	/// <summary>
	/// Which players count as blockers when CanHit sweeps a line: None ignores players, Enemy and
	/// Ally block on the shooter's opposing or own team, and All blocks on every player.
	/// </summary>
	public enum CharacterType {
		Enemy,
		Ally,
		None,
		All, 
	}
	/// <summary>
	/// Short-lived reactions chosen in React; while one is set it replaces the mindset dispatch in
	/// FixedUpdate.
	/// </summary>
	public enum AIReaction {
		Null,
		PushPlayer,
		PushPlayerInto,
		PushPlayerOut,
		DodgeFromHazards,
		CatchBall,		
		RoundStart,
		AvoidBus,
		HasStars,
		TeamMoveAway,
		TeamMoveToPas,
		TeamProtect,
		DodgeFromBall,
		MoveAwayFromEdge
	}

	/// <summary>
	/// Longer-running behaviours picked by EvaluateMindset or forced through forceAIMindset; the
	/// S-prefixed values run the single-player challenge routines at the end of the class.
	/// </summary>
	public enum AIMindset {
		Null,
		FindPickup,
		ShootPlayers,
		HarassingPlayers,
		Defend,
		Dead,
		StandStill,
		RandomRunning,
		MovetoStartPos,
		DEBUGFollowObj,
		DEBUGRunInCircle,
		DEBUGPushTarget,
		DEBUGHideFrom,
		DEBUGPlayDef,
		SBeachtoy,
		SBus,
		STutorial,
		SWhale,
		SDemonCoach,
		SSuperDemon
	}
	/// <summary>
	/// Opening move picked at random by RoundStart and carried out by ReactionRoundStart during the
	/// RoundStart reaction.
	/// </summary>
	public enum AIRoundStart {
		Null,	
		Dodge,
		Hide,
		GoForPickup
	}

	/// <summary>
	/// Of these values, only Has_Vendetta is read in this class, by SetAIDifficulty.
	/// </summary>
	public enum AIAbilities {
		NONE,
		Has_Vendetta,
		Ability2,
		Ability3,
		Ability4,
		Ability5
	}

	/// <summary>
	/// The values are single bits so several layers can be combined in one flags value.
	/// </summary>
	[Apex.Common.EntityAttributesEnum()]
	[Flags]
	public enum AIPathLayer
	{
		NORMALPLAYERS = 1,
		SINGLEPLAYERS = 2,		
	}
	
	/// <summary>
	/// Holds every chance, toggle and timing the decision code reads; it is set through
	/// SetAIDifficulty.
	/// </summary>
	public AIDifficultyManager.Difficulty difficulty;

	/// <summary>
	/// Virtual controller state written by the decision code each tick; the fields are public so
	/// other components can read them.
	/// </summary>
	public Vector2 leftStick;
	public Vector2 rightStick;
	public float rightTrigger;
	public float leftTrigger;
	public bool rightBumber;

	public PlayerMove playerMove;
	public PlayerApex playerApex;
	/// <summary>
	/// When this is not Null it wins over the mindset EvaluateMindset would choose, and RoundStart
	/// skips choosing an opening move.
	/// </summary>
	public AIScript.AIMindset forceAIMindset;
	public AIScript.AIReaction currentAIReaction;
	public AIScript.AIRoundStart currentAIRoundStart;
	
	/// <summary>
	/// Set every tick by EvaluateMindset whenever no reaction is active.
	/// </summary>
	public AIScript.AIMindset currentAIMindset = AIMindset.StandStill;
	
	/// <summary>
	/// Shared wander and escape target: RandomRunning, AvoidBus and DEBUGRunInCircle all read and
	/// overwrite it.
	/// </summary>
	public Vector3 currentRandomPosition = Vector3.zero;
	
	/// <summary>
	/// Start stores the square root of this in circleLengtSquared, so wander targets lie within
	/// about 22.4 units of the origin.
	/// </summary>
	private float circleLength = 500;
	private float circleLengtSquared;
	/// <summary>
	/// React commits a new reaction only once Time.time passes lastReaction + reactionWait, which
	/// stops two reactions from starting back to back.
	/// </summary>
	private float lastReaction = 0;
	private float reactionWait = 0;

	/// <summary>
	/// Target player and object of the current reaction, set together with currentAIReaction when
	/// React commits.
	/// </summary>
	private PlayerMove reactionPlayerMove = null;
	public GameObject reactionObject = null;

	/// <summary>
	/// Time of the last RoundStart call; React keeps returning the RoundStart reaction until
	/// roundStart + reactionWait has passed.
	/// </summary>
	private float roundStart = 0;
	private bool reactionDodgeFromBallBool = false;
	private bool reactionDodgeHazardBool = false;
	/// <summary>
	/// Timestamps of the last chance roll for each push or dodge decision, so each roll happens at
	/// most once per interval.
	/// </summary>
	private float reactionAttack = 0;
	private float reactionDodgeFromBall = 0;
	private float reactionDodgeHazard = 0;
	private float reactionPushInto = 0;
	private float reactionPushOut = 0;
	/// <summary>
	/// Player to hide from or to target with a vendetta; PlayDefensive may fill it in story mode,
	/// and SetMoveToStartLS clears it.
	/// </summary>
	public PlayerMove lastHitPlayer;

	/// <summary>
	/// Set only after the random delay in SetAvoidBusParms; while it is non-null React checks every
	/// tick whether the bus is coming toward this bot.
	/// </summary>
	private PlayerEventAI avoidingBus = null;
	private int avoidingBusDir = 0;

	/// <summary>
	/// The near lists are filled by OnTriggerEnter, emptied by OnTriggerExit and pruned of dead or
	/// inactive entries at the top of FixedUpdate.
	/// </summary>
	public List<GameObject> nearBalls = new List<GameObject>();
	public List<BallGraphics> nearPickups = new List<BallGraphics>();
	public List<PlayerMove> nearEnemies = new List<PlayerMove>();
	public List<PlayerEventAI> nearChallenges = new List<PlayerEventAI>();
	public List<PathAvoid> nearPushInto = new List<PathAvoid>();
	public List<PathAvoid> nearCover = new List<PathAvoid>();
	/// <summary>
	/// Rebuilt by UpdateEnemiesAndTeammates from the game manager's character list, sorted by team.
	/// </summary>
	public List<PlayerMove> enemies = new List<PlayerMove>();
	public List<PlayerMove> teammates = new List<PlayerMove>();
	/// <summary>
	/// 529 is 23 squared: cover farther than 23 units from the level origin is never added to
	/// nearCover and is pruned from it.
	/// </summary>
	private float coverMaxDistanceSqr = 529;
	
	/// <summary>
	/// The previous steering direction; MoveTo blends toward new directions from it so turns are
	/// gradual.
	/// </summary>
	private Vector3 lastDirection;
	
	/// <summary>
	/// True after a tick with a zero left stick; MoveTo then skips the blend so the bot starts
	/// moving at once in the new direction.
	/// </summary>
	private bool standStill;
	
	/// <summary>
	/// The last destination sent to Apex; the far-off starting value makes sure the first
	/// MoveToPosition call always plans a path.
	/// </summary>
	Vector3 lastApexPosition = new Vector3(0,99999f,0);

	/// <summary>
	/// MoveTo recomputes wallInfluence only on every second call, using wallChecks as the counter;
	/// the starting value of 10 makes the first call compute it.
	/// </summary>
	Vector3 wallInfluence = Vector3.zero;
	private int wallChecks = 10;

	/// <summary>
	/// A small random offset that FindOptimalPosition and PlayTeamOffensive re-roll after
	/// randomApexWait seconds, so bots do not settle on one spot.
	/// </summary>
	private float randomApexWait = 0;
	private float lastRandomApex = 0;
	private Vector3 RandomApex;
	
	/// <summary>
	/// The object FindPickup last chose to go for, or null when it found none.
	/// </summary>
	public GameObject moveToPickup;
	
	/// <summary>
	/// FindPickup switches to PlayOffensive once defensiveTime passes this value scaled by 1 +
	/// AIRandom * 0.5; at 7 seconds with AIRandom 0.4 that is 8.4 seconds.
	/// </summary>
	public float defensiveThreshold = 7;
	public float defensiveTime;
	public bool ignorePathAvoidInfluence;
	public bool ignorePlayerEvent;
	
	Vector2 randomDodge = new Vector2(0,0);

	/// <summary>
	/// dodging and dodgingTime open a 0.5-second slide window that FixedUpdate acts on;
	/// DodgeDirection ignores new requests while it is open.
	/// </summary>
	private bool dodging = false;
	private float dodgingTime;
	private Vector2 slideDirection;

	public bool autoDodgeOff;
	
	/// <summary>
	/// Time of the last slide toward a pickup; FindPickup waits 0.8 seconds after it before sliding
	/// again.
	/// </summary>
	private float lastSlideforBall;

	/// <summary>
	/// pushing guards the Push coroutine so only one press runs at a time; lastPush and pushWait
	/// set the cooldown between presses.
	/// </summary>
	private bool pushing = false;
	private float lastPush = 0;
	
	bool debugShow;
	Vector3 debugDodgeTo;
	
	/// <summary>
	/// PushActivistOut lowers this to 0.31 seconds, and the lower value then stays for later
	/// pushes.
	/// </summary>
	private float pushWait = 0.6f;
	
	public bool broadCastWhenShotAt;
	
	/// <summary>
	/// The current shot or pass target; FixedUpdate clears it once it stops existing, and ShotBall
	/// clears it after each throw.
	/// </summary>
	public AutoAimable target;

	/// <summary>
	/// Story mode turns on extra single-player rules in passing, pickup choice and defence, and
	/// creates SinglePlayerAvoid objects.
	/// </summary>
	public bool isSinglePlayerStory;
	public GameObject singlePlayerAvoid;
	/// <summary>
	/// One SinglePlayerAvoid per enemy, created in UpdateEnemiesAndTeammates and destroyed when
	/// that list is rebuilt.
	/// </summary>
	List<SinglePlayerAvoid> singlePlayerAvoids;

	/// <summary>
	/// SSuperDemon sets this for good, which turns off one of the story-mode checks in
	/// CloserThanOtherPlayers.
	/// </summary>
	bool ignoreSinglePlayerPickupDistance;
	
	/// <summary>
	/// Ball and target of the last throw, kept so CurveBall can steer the ball in flight;
	/// thrownBallDir caches the launch direction.
	/// </summary>
	public GameObject thrownBall;
	public GameObject thrownBallTarget;
	public Vector2 thrownBallDir;

	/// <summary>
	/// False until ShootTarget has run its one-time shot setup for the current ball; GotBall resets
	/// it for the next ball.
	/// </summary>
	public bool obtainedBall;
	bool shootPowerball;
	/// <summary>
	/// Shot settings rolled once per ball in ShootTarget: charge level, curve, back-away, aim
	/// error, delay and trick shot.
	/// </summary>
	float shootPowerThreshold = 1f;
	bool shootCurveBall;
	bool shootMovingAway;
	public bool cannotShootMoveForward;
	float angleError = 0;
	float waitToShoot = 0;
	bool shootingAroundCover = false;
	bool targetWasOutofSight = false;
	bool trickShot = false;

	/// <summary>
	/// Earliest time CatchBall may act, set by GetShootAt from the ball's estimated arrival time.
	/// </summary>
	public float catchTime;
	
	/// <summary>
	/// ShootTarget looks for a new visible target once Time.time passes this value plus 0.3 +
	/// AIRandom * 0.1 seconds.
	/// </summary>
	float reEvaluateTarget = 0;

	/// <summary>
	/// How the story bot treats passing to teammates[0] in ShootTarget: always, never, or on a coin
	/// flip.
	/// </summary>
	public enum SingleplayerPass
	{
		ALWAYS,
		NEVER,
		HALFNHALF
	}
	
	/// <summary>
	/// Set only by SetAIDifficulty; when true, FindOpponent goes for lastHitPlayer before anyone
	/// else.
	/// </summary>
	bool hasVendetta;
	public SingleplayerPass SingleplayerPassMethod;
	/// <summary>
	/// Lets PassBall pass even when CanPass fails; the tutorial turns it on in the pass phase and
	/// off in the dodge phase.
	/// </summary>
	public bool storyPassNoMatterWhat;
	/// <summary>
	/// While true, the ShootPlayers mindset runs PassBall instead of ShootTarget.
	/// </summary>
	public bool passBall;
	float passPress;
	/// <summary>
	/// PassBall multiplies aimLerp by this and clamps the result to 1, so passes aim much faster
	/// than shots; an aimLerp of 0.02 becomes 0.5.
	/// </summary>
	public float passLerpFactor = 25f;
	float lastPass = 0;
	float reEvaluatePass = 0;
	
	/// <summary>
	/// Angle in degrees used by IsClearPosition to decide whether a spot lies in the teammate's
	/// line of fire.
	/// </summary>
	public float angleAvoid = 30f;

	/// <summary>
	/// Either 1 or -1; it sets which way the bot runs around the coach in SDemonCoach and is
	/// flipped by SDemonCoachEvaluateDirection.
	/// </summary>
	float runDirectionDemonCoach = 1f;

	/// <summary>
	/// Time of the last throw; FindPickup ignores the bot's own freshly thrown ball for 0.3 seconds
	/// after it.
	/// </summary>
	float lastBallShoot = 0;

	/// <summary>
	/// A per-bot value in [-1, 1] rolled in Start and added to many thresholds, so each bot reacts
	/// a little differently.
	/// </summary>
	float AIRandom;

	/// <summary>
	/// Replaces reactionWait directly, which changes how soon React may commit the next reaction.
	/// </summary>
	public void OverrideReactionWait(float newOverride)
	{
		reactionWait = newOverride;
	}
	
	/// <summary>
	/// Copies the current left stick into lastDirection, so MoveTo's blending starts from the
	/// current heading.
	/// </summary>
	public void OverrideLastDirection()
	{
		lastDirection = new Vector3(leftStick.x,0f,leftStick.y);
	}
	
	/// <summary>
	/// A static setting shared by all bots; at ALL it turns on extra logging in ShootTarget and
	/// debug rays in IsOnSameSide.
	/// </summary>
	public static AIDebug AIDebugState = AIScript.AIDebug.NONE;
	public enum AIDebug
	{
		ALL,
		SOME,
		NONE
	}

	/// <summary>
	/// Must run before the bot acts, because ShootTarget, React and FindPickup all read difficulty
	/// values.
	/// </summary>
	public void SetAIDifficulty(AIDifficultyManager.Difficulty d) { 
		difficulty = d;
		
		// hasVendetta ends up true when the ability list contains Has_Vendetta and false
		// otherwise; with an empty list the loop never runs and the previous value stays.
		for(int i =0;i<d.AIAbilities.Count;i++)
		{
			if(d.AIAbilities.Contains((AIAbilities.Has_Vendetta)))
			{
				hasVendetta = true;
			}
			else
			{
				hasVendetta = false;
			}

		}
		// Run speed scales a base of 16 by baseSpeed; a baseSpeed of 1.2 gives 19.2.
		playerMove.runSpeed = 16f * difficulty.baseSpeed;
		playerMove.speed = 16f;
	}

	/// <summary>
	/// Destroys and removes only the first SinglePlayerAvoid aimed at p, because the loop breaks
	/// after one match.
	/// </summary>
	public void RemoveAllSinglePlayerAvoid(PlayerMove p)
	{
		for (int i = 0; i < singlePlayerAvoids.Count; i++)
		{
			if (singlePlayerAvoids[i].toPlayer == p)
			{
				Destroy(singlePlayerAvoids[i].gameObject);
				singlePlayerAvoids.RemoveAt(i);
				break;
			}
		}
	}

	/// <summary>
	/// Call this whenever characters join or leave or teams change, since enemies and teammates are
	/// never updated anywhere else.
	/// </summary>
	public void UpdateEnemiesAndTeammates()
	{
		enemies = new List<PlayerMove>();
		teammates = new List<PlayerMove>();

		if (singlePlayerAvoids != null)
		{
			// The loop runs backwards and checks each entry, so avoid objects that were already
			// destroyed are skipped.
			for (int i = singlePlayerAvoids.Count - 1; i >= 0; i--)
			{
				if (singlePlayerAvoids[i])
					Destroy(singlePlayerAvoids[i].gameObject);
			}
		}
		
		// A fresh list is created even outside story mode, so later code can always read
		// singlePlayerAvoids.
		singlePlayerAvoids = new List<SinglePlayerAvoid>();

		for (int i = 0; i < GameManager.gameManager.Characters.Count; i++)
		{
			if (GameManager.gameManager.Characters[i] && GameManager.gameManager.Characters[i] != playerMove)
			{
				if (GameManager.gameManager.Characters[i].playerTeam == playerMove.playerTeam)
				{
					teammates.Add(GameManager.gameManager.Characters[i]);
				}
				else
				{
					enemies.Add(GameManager.gameManager.Characters[i]);

					// Only in story mode, each enemy gets its own SinglePlayerAvoid linking this
					// bot to that enemy.
					if (isSinglePlayerStory)
					{
						var spa = Instantiate(singlePlayerAvoid);
						spa.GetComponent<SinglePlayerAvoid>().fromPlayer = playerMove;
						spa.GetComponent<SinglePlayerAvoid>().toPlayer = GameManager.gameManager.Characters[i];
						singlePlayerAvoids.Add(spa.GetComponent<SinglePlayerAvoid>());
					}
				}
			}
		}
	}
	
	/// <summary>
	/// Sets the per-bot randomness once; everything below depends on AIRandom.
	/// </summary>
	private void Start () {
		AIRandom = UnityEngine.Random.Range(-1f, 1f);
		// The trigger sphere grows or shrinks by up to 2 units, so bots notice balls and players
		// at slightly different ranges.
		GetComponent<SphereCollider>().radius += AIRandom * 2;
		// sqrt(500) ≈ 22.36; this radius bounds the wander targets.
		circleLengtSquared = Mathf.Sqrt(circleLength);
		// The first wander target is a random flat direction times a random length within that
		// radius.
		currentRandomPosition = new Vector3(UnityEngine.Random.Range(-1f, 1f), 0, UnityEngine.Random.Range(-1f, 1f)).normalized *
										UnityEngine.Random.Range(0, circleLengtSquared);
	}
	
	/// <summary>
	/// Runs once per physics step: it prunes the near lists, picks a reaction, runs either the
	/// reaction or the mindset, then applies any active slide and ball curving.
	/// </summary>
	private void FixedUpdate()
	{
		// A target whose exists flag has gone false is dropped before anything reads it.
		if (target != null && !target.exists)
		{
			target = null;
		}
		
		// While movement is disabled, nothing below runs, including list pruning.
		if (!playerMove.playerMoveEnabled)
		{
			return;
		}
		
		// Pruning keeps later code from touching destroyed or inactive objects left in the lists
		// by the trigger callbacks.
		if (nearBalls.Count > 0)
		{
			nearBalls.RemoveAll(item => item == null || !item.activeInHierarchy);
		}

		if (nearEnemies.Count > 0)
		{
			nearEnemies.RemoveAll(item => item == null || item.ragdoll);
		}

		if (nearChallenges.Count > 0)
		{
			nearChallenges.RemoveAll(item => item == null || !item.gameObject.activeInHierarchy);
		}

		if (nearPushInto.Count > 0)
		{
			nearPushInto.RemoveAll(item => item == null || !item.gameObject.activeInHierarchy);
		}

		if (nearPickups.Count > 0)
		{
			nearPickups.RemoveAll(item => item == null);
		}
		
		if (nearCover.Count > 0)
		{
			// Cover also drops out when it lies more than 23 units from the origin (squared
			// distance above 529).
			nearCover.RemoveAll(
				item => item == null ||
						!item.gameObject.activeInHierarchy ||
						item.transform.position.sqrMagnitude > coverMaxDistanceSqr);
		}

		// Without AIOverwrite the lists are still kept up to date, but the bot makes no decisions.
		if (!playerMove.AIOverwrite)
		{
			return;
		}

		// Any story override hands control to outside code for this tick.
		if (currentStoryOverride != StoryOverride.NONE)
		{
			return;
		}
		
		// React must run first, because an active reaction replaces the mindset dispatch below.
		React();
		
		if (currentAIReaction == AIReaction.Null) {
			EvaluateMindset ();
			// A ragdolled bot outside story mode follows its own crosshair's position each tick.
			if (currentAIMindset == AIMindset.Dead && !isSinglePlayerStory)
			{
				gameObject.transform.position = playerMove.crossHair.transform.position;
			}
			switch (currentAIMindset) {
				case AIScript.AIMindset.RandomRunning:
					RandomRunning();
					break;
				case AIScript.AIMindset.FindPickup:
					FindPickup();
					break;
				case AIScript.AIMindset.ShootPlayers:
					// passBall is set by ShootTarget when it decides to pass; PassBall clears it
					// again.
					if(passBall)                                            
					{
						PassBall();
					}
					else
					{
						ShootTarget();
					}
					break;
				case AIScript.AIMindset.StandStill:                         
					StandStill ();
					break;
				case AIScript.AIMindset.Dead:
					Dead();
					break;
				case AIScript.AIMindset.MovetoStartPos:
					MoveToStartPos ();
					break;
				case AIScript.AIMindset.DEBUGFollowObj:
					DEBUGFollowObj ();
					break;
				case AIScript.AIMindset.DEBUGRunInCircle:
					DEBUGRunInCircle ();
					break;
				case AIScript.AIMindset.DEBUGPushTarget:
					// Debug mode: push the first character toward the AIMOVETO object.
					PushTarget(GameManager.gameManager.Characters[0], (GameManager.gameManager.AIMOVETO.transform.position - GameManager.gameManager.Characters[0].transform.position).normalized);
					break;
				case AIScript.AIMindset.DEBUGHideFrom:
					HideFrom(GameManager.gameManager.Characters[0]);
					break;
				case AIScript.AIMindset.DEBUGPlayDef:
					PlayDefensive();
					break;
				case AIScript.AIMindset.SBeachtoy:
					SBeachtoy();
					break;
				case AIScript.AIMindset.SBus:
					SBus();
					break;
				case AIScript.AIMindset.STutorial:
					STutorial();
					break;
				case AIScript.AIMindset.SWhale:
					SWhale();
					break;
				case AIScript.AIMindset.SDemonCoach:
					SDemonCoach();
					break;
				case AIScript.AIMindset.SSuperDemon:
					SSuperDemon();
					break;
				default:
					break;
			}
		}
		else
		{
			// Each reaction runs until its own end condition, or until React replaces or clears
			// it.
			switch (currentAIReaction) {
				case AIScript.AIReaction.PushPlayer:
					// A plain push ends once the target ragdolls, is pushed, or no longer holds
					// the ball.
					PushTarget(reactionPlayerMove);
					if(reactionPlayerMove.ragdoll || reactionPlayerMove.pushed || !reactionPlayerMove.playerShoot.hasBall)
					{
						currentAIReaction = AIReaction.Null;
					}
					break;
				case AIScript.AIReaction.PushPlayerInto:
					// A push-into reaction pushes the target along the line from it to the hazard
					// object, and ends when the hazard is gone.
					if (reactionObject)
					{
						PushTarget(reactionPlayerMove, (reactionObject.transform.position - reactionPlayerMove.transform.position)
										.normalized);

						if(reactionPlayerMove.ragdoll || reactionPlayerMove.pushed)
						{
							currentAIReaction = AIReaction.Null;
						}
					}
					else
					{
						currentAIReaction = AIReaction.Null;
					}
					break;
				case AIScript.AIReaction.PushPlayerOut:
					if (reactionPlayerMove.ragdoll || reactionPlayerMove.pushed)
					{
						currentAIReaction = AIReaction.Null;
					}
					// The push direction is the target's position from the origin made unit
					// length, so the target is pushed away from the level centre.
					PushTarget(reactionPlayerMove,reactionPlayerMove.transform.position.normalized);

					break;
				case AIScript.AIReaction.DodgeFromHazards:
					AvoidHazards();
					break;
				case AIScript.AIReaction.CatchBall:
					CatchBall(reactionObject);
					break;
				case AIScript.AIReaction.RoundStart:
					ReactionRoundStart();
					break;
				case AIScript.AIReaction.AvoidBus:
					AvoidBus();
					break;
				case AIScript.AIReaction.HasStars:
					// Hiding with stars ends when the stun wears off, the attacker is ragdolled,
					// or this bot gets the ball.
					if(!playerMove.semiStunned || (lastHitPlayer && lastHitPlayer.ragdoll) ||
					   playerMove.playerShoot.hasBall)
					{
						currentAIReaction = AIReaction.Null;
					}
					PlayDefensive(true);
					break;
				case AIScript.AIReaction.TeamMoveAway:
					MoveOutOfTheWay();
					break;
				case AIScript.AIReaction.TeamProtect:
					TeamProtect();
					break;
				case AIScript.AIReaction.MoveAwayFromEdge:
					MoveAwayFromEdges();
					break;
				default:
					currentAIReaction = AIReaction.Null;
					break;
			}
		}
		
		
		// For 0.5 seconds after DodgeDirection, the left stick is held on the slide direction and
		// the left trigger at -1; the right stick keeps facing the target if there is one.
		if (UnityEngine.Time.time < dodgingTime + .5f && dodging) {
			if (slideDirection != Vector2.zero) {
				leftStick = slideDirection;

				// With no live target the right stick is zeroed during the slide.
				if (target != null && target.exists)
				{
					var dir = GetDirection(target.transform.position);
					rightStick = new Vector2(dir.x, dir.z).normalized;
				}
				else
				{
					rightStick = Vector2.zero;
				}
			}
			// A zero slide direction skips the stick override but still holds the trigger at -1.
			leftTrigger = -1;
		}
		else if (dodging) {
			// Clearing dodging after the window is what lets DodgeDirection accept a new slide.
			leftTrigger = 0;
			dodging = false;
		}
		
		// Marks the bot as stopped so MoveTo's next call skips direction blending.
		if (!standStill && leftStick == Vector2.zero) {
			standStill = true;
		}
		
		//Curve a ball.
		CurveBall ();
	}
	
	/// <summary>
	/// Slides and walks toward the origin until within sqrt(300) ≈ 17.3 units, then ends the
	/// reaction.
	/// </summary>
	private void MoveAwayFromEdges()
	{
		// DodgeDirection does nothing if a slide is already under way, so this starts one slide at
		// most.
		DodgeDirection(new Vector2(-transform.position.x, -transform.position.z));
		MoveToPosition(Vector3.zero, 2f);

		if (transform.position.sqrMagnitude < 300f)
		{
			currentAIReaction = AIReaction.Null;
		}
	}

	/// <summary>
	/// Called when this bot is hit; it resets the reaction, may start hiding, and may ask a nearby
	/// teammate to protect it.
	/// </summary>
	public void GotHit()
	{
		currentAIReaction = AIReaction.Null;
		// With canHideWhenStars and a successful roll, the bot enters HasStars, which keeps it
		// hiding while semi-stunned.
		if (difficulty.canHideWhenStars && Random.Range(0f, 1f) < difficulty.hideWhenStarsChance)
		{
			currentAIReaction = AIReaction.HasStars;
		}

		//Try to protect people.
		for (int i = 0; i < teammates.Count; i++)
		{
			// Only the first teammate found that is standing, has no ball, and is within sqrt(200)
			// ≈ 14.1 units is asked to protect.
			if (teammates[i] && !teammates[i].ragdoll && !teammates[i].playerShoot.hasBall)
			{
				if ((transform.position - teammates[i].transform.position).sqrMagnitude < 200)
				{
					teammates[i].AIscript.TeamProtectPlayer(playerMove);
					return;
				}
			}
		}
	}

	/// <summary>
	/// Builds a candidate reaction from the checks below, where later checks overwrite earlier
	/// ones, then commits or clears it subject to the reactionWait gate.
	/// </summary>
	private void React() {

		// Ragdoll, round end and moving to start positions all clear the reaction at once, with no
		// wait.
		if (playerMove.ragdoll || GameManager.gameManager.roundEnded || GameManager.gameManager.moveToStartPos)
		{
			currentAIReaction = AIReaction.Null;
			return;
		
		}

		// Re-evaluates at most every 0.2 seconds after the last committed reaction.
		if (Time.time < lastReaction + 0.2f)
		{
			return;
		}

		// A catch attempt is not interrupted while the ball is still in the air.
		if (currentAIReaction == AIReaction.CatchBall && reactionObject && reactionObject.GetComponent<BallScript>() &&
		    !reactionObject.GetComponent<BallScript>().hitFloor)
		{
			return;
		}
		
		// Priority follows the order of assignment below: TeamProtect, then bus, hazards, edge,
		// TeamMoveAway, the pushes, HasStars and RoundStart, each overwriting the one before.
		AIReaction newReaction = AIReaction.Null;
		PlayerMove newPlayerMove = null;
		GameObject newObject = null;
		
		//At the start of a round
		if (Time.time < roundStart + reactionWait) {
			newReaction = AIReaction.RoundStart;
		}
		
		// The push and HasStars checks apply only while this bot has no ball.
		if (!playerMove.playerShoot.hasBall) {
			//If you don't have the ball then search for closeby players that you need to react to
			if (currentAIReaction == AIReaction.HasStars && playerMove.semiStunned && difficulty.canHideWhenStars)
			{
				newReaction = AIReaction.HasStars;
			}

			// Each enemy in range is checked; when more than one qualifies, the last one checked
			// sets the target.
			for (int i = 0; i < nearEnemies.Count; i++)
			{
				if (!nearEnemies[i]|| nearEnemies[i].ragdoll || nearEnemies[i].playerTeam == playerMove.playerTeam)
				{
					continue;
				}

				//AI logic, if you see an enemy try to push it
				if (difficulty.punchForBall && (currentAIReaction == AIReaction.PushPlayer || (Time.time > reactionAttack + ((0.5f - difficulty.punchForBallChance) + AIRandom * 0.25f))))
				{
					// A push is rolled at most once per (0.5 - punchForBallChance) + AIRandom *
					// 0.25 seconds; with a chance of 0.3 and AIRandom 0.4 that is every 0.3
					// seconds. An ongoing push is kept without a roll.
					reactionAttack = Time.time;
					if (currentAIReaction == AIReaction.PushPlayer || (nearEnemies[i].playerShoot.hasBall && Random.Range(0f, 1f) < difficulty.punchForBallChance))
					{
						newPlayerMove = nearEnemies[i];
						newReaction = AIReaction.PushPlayer;
					}
				}
				//Logic for pushing the player into hazards, right now melon
				if (difficulty.punchForHazards &&
				    (currentAIReaction == AIReaction.PushPlayerInto ||
				     Time.time > reactionPushInto +
				     ((0.5f - difficulty.punchForHazardsChance) + AIRandom * 0.25f)))
				{
					// The roll interval for pushing into hazards works like the one above, but
					// uses punchForHazardsChance.
					reactionPushInto = Time.time;

					// An ongoing push-into continues while the enemy still has a hazard nearby. A
					// new one needs a won roll, the hazard on the same side, the enemy closer to
					// the hazard than this bot, and the enemy within 10 + AIRandom units of the
					// hazard's sphere surface.
					if (currentAIReaction == AIReaction.PushPlayerInto &&
					    nearEnemies[i].AIscript.nearPushInto.Count > 0 &&
					    nearEnemies[i].AIscript.nearPushInto[0] ||
					    (Random.Range(0f, 1f) <
					     difficulty.punchForHazardsChance &&
					     nearEnemies[i].AIscript.nearPushInto.Count > 0 &&
					     nearEnemies[i].AIscript.nearPushInto[0] &&
					     IsOnSameSide(nearEnemies[i].AIscript.nearPushInto[0].transform.position,
						     nearEnemies[i].transform.position) &&
					     (nearEnemies[i].AIscript.nearPushInto[0].transform.position -
					      nearEnemies[i].transform.position).sqrMagnitude <
					     (nearEnemies[i].AIscript.nearPushInto[0].transform.position - transform.position)
					     .sqrMagnitude &&
					     (nearEnemies[i].AIscript.nearPushInto[0].transform.position -
					      nearEnemies[i].transform.position).magnitude - nearEnemies[i].AIscript.nearPushInto[0].GetSphereRadius() < 10f +
					     AIRandom))
					{
						newReaction = AIReaction.PushPlayerInto;
						newPlayerMove = nearEnemies[i];
						newObject = nearEnemies[i].AIscript.nearPushInto[0].gameObject;
					}
				}

				//Logic for pushing players out
				if (currentAIReaction == AIReaction.PushPlayerOut ||
				    (GameManager.gameManager.currentLevel.dangerousEdges && difficulty.punchOut &&
				     Time.time > reactionPushOut +
				     ((0.5f - difficulty.punchForHazardsChance) + AIRandom * 0.25f)))
				{	
					// Push-out needs dangerous edges and punchOut, and reuses
					// punchForHazardsChance for its roll interval.
					reactionPushOut = Time.time;	
					
					// A new push-out is skipped when the roll fails or the enemy is within about
					// sqrt(400 + 30 * AIRandom) ≈ 20 units of the origin.
					if (currentAIReaction != AIReaction.PushPlayerOut && (Random.Range(0f, 1f) >= difficulty.punchOutChance || 
					                                                      nearEnemies[i].transform.position.sqrMagnitude <= (400f + (AIRandom * 30f))))
					{
						continue;
					}
					
					// The push-out is kept only when the enemy's signed angle from the +X axis
					// falls outside [-163, -134] degrees.
					var k = PriritixMath.FullAngleV3(nearEnemies[i].transform.position, new Vector3(1f, 0, 0));

					if (k < -163f || k > -134f)
					{
						newReaction = AIReaction.PushPlayerOut;
						newPlayerMove = nearEnemies[i];
					}
				}
			}
		}

		//If in a team game, move out the way of your teammates
		if (currentAIReaction == AIReaction.TeamMoveAway)
		{
			// A TeamMoveAway reaction stays as the candidate until MoveOutOfTheWay clears it.
			newReaction = AIReaction.TeamMoveAway;
		}
		
		if (difficulty.awareOfDangerousEdges && GameManager.gameManager.currentLevel.dangerousEdges && newReaction == AIReaction.Null)
		{
			// Outside sqrt(500) ≈ 22.4 units from the origin with enemies nearby, a bot aware of
			// dangerous edges heads back inward.
			if (transform.position.sqrMagnitude > 500 && nearEnemies.Count > 0)
			{
				newReaction = AIReaction.MoveAwayFromEdge;
			}
		}
		
		//Logic for hazards
		if (nearChallenges.Count > 0)
		{
			// Any nearby hazard overrides every candidate chosen so far.
			newReaction = AIReaction.DodgeFromHazards;
		}
		
		//If the Bus is headed for your pos
		if (avoidingBus)
		{
			// The bus counts as coming only when its angle from this bot lies within 120 degrees
			// on the side given by avoidingBusDir.
			var busAngle = PriritixMath.FullAngleV3(transform.position, avoidingBus.transform.position);
			var inDirOfBus = false;
			if (avoidingBusDir == 1 && busAngle > 0 && busAngle < 120)
			{
				inDirOfBus = true;
			}
			else if (avoidingBusDir == -1 && busAngle < 0 && busAngle > -120)
			{
				inDirOfBus = true;
			}

			// The bot reacts when the bus is coming and within about 33 units (squared 1100), or
			// when the bus is within about 24.5 units of the current path destination.
			if (inDirOfBus && (transform.position - avoidingBus.transform.position).sqrMagnitude < 1100 || (lastApexPosition - avoidingBus.transform.position).sqrMagnitude < 600)
			{
				newReaction = AIReaction.AvoidBus;
				// Zeroing lastReaction lets the commit gate below pass at once.
				lastReaction = 0;
			}
		}
		
		
		//Logic for the AI whenever a ball goes 
		if (Time.time > reactionDodgeFromBall + 1f -  difficulty.dodgeFromBallChance)
		{
			// Incoming balls are checked once per 1 - dodgeFromBallChance seconds; at a chance of
			// 0.7 that is every 0.3 seconds.
			reactionDodgeFromBall = Time.time;
			for (int i = 0; i < nearBalls.Count; i++)
			{
				// Only balls still in the air and heading within 30 degrees of this bot trigger
				// GetShootAt, which can set a catch reaction directly.
				var ball = nearBalls[i].GetComponent<BallScript>();
				if (!ball.hitFloor)
				{
					var vel = ball._rigidbody.velocity; vel.y = 0f;
					// The y part of the velocity is zeroed so the check compares flat headings
					// only.
					if (Vector3.Angle(vel, transform.position - ball._transform.position) < 30f)
					{
						GetShootAt(nearBalls[i]);
					}
				}

			}
		}

		//Try to protect people
		if (currentAIReaction == AIReaction.TeamProtect && reactionPlayerMove && reactionPlayerMove.stunned &&
		    reactionPlayerMove.playerTeam == playerMove.playerTeam)
		{
			// Protecting a teammate continues while they stay stunned and on this bot's team.
			newReaction = AIReaction.TeamProtect;
			newPlayerMove = reactionPlayerMove;
		}
		
		//Checks for max lastreaction time so the AI does not start two reaction events at once.
		if (newReaction != AIReaction.Null)
		{
			// A candidate is committed only after the current wait expires; the committed type
			// sets the next wait, 1 second for pushes and HasStars and 0.5 for hazards.
			if (Time.time > (lastReaction + reactionWait))
			{
				reactionPlayerMove = newPlayerMove;
				reactionObject = newObject;
				currentAIReaction = newReaction;
				lastReaction = Time.time;

				// Other reaction types keep whatever reactionWait was already set.
				if (currentAIReaction == AIReaction.PushPlayer)
				{
					reactionWait = 1f;
				}
				else if (currentAIReaction == AIReaction.PushPlayerInto)
				{
					reactionWait = 1f;
				}
				else if (currentAIReaction == AIReaction.DodgeFromHazards)
				{
					reactionWait = 0.5f;
				}
				else if (currentAIReaction == AIReaction.HasStars)
				{
					reactionWait = 1f;
				}
			}
		}
		else if (newReaction == AIReaction.Null && currentAIReaction != AIReaction.Null)
		{
			// With no candidate, the active reaction is cleared once the wait expires, and a short
			// 0.2-second wait follows.
			if (Time.time > (lastReaction + reactionWait))
			{
				reactionPlayerMove = null;
				reactionObject = null;
				currentAIReaction = newReaction;
				lastReaction = Time.time;
				reactionWait = 0.2f;
			}
		}
	}

	public StoryOverride currentStoryOverride;
	public enum StoryOverride {
		NONE,
		OVERRIDE
	}
	
	/// <summary>
	/// Chooses the mindset by rising priority: ball state, then ragdoll, then moving to start, then
	/// any forced mindset.
	/// </summary>
	private void EvaluateMindset()
	{
		//If AI does not have the ball then the AI should try to find a pickup.
		if (!playerMove.playerShoot.hasBall)
		{
			// Without the ball the bot looks for one; with it, it shoots, and defensiveTime
			// restarts so the next defensive spell starts at zero.
			currentAIMindset = AIMindset.FindPickup;
		}
		else if (playerMove.playerShoot.hasBall)
		{
			currentAIMindset = AIMindset.ShootPlayers;
			defensiveTime = 0;

		}

		if (playerMove.ragdoll)
		{
			currentAIMindset = AIMindset.Dead;
		}

		if (GameManager.gameManager.moveToStartPos)
		{
			currentAIMindset = AIMindset.MovetoStartPos;
		}

		if (forceAIMindset != AIMindset.Null)
		{
			currentAIMindset = forceAIMindset;
		}
	}

	/// <summary>
	/// Sends position to Apex when it has moved more than sqrt(5) ≈ 2.24 units since the last plan
	/// or when forced. It steers straight at the target if Apex is stopped, and toward Apex's own
	/// position otherwise. Returns the flat distance to the target.
	/// </summary>
	public float MoveToPosition(Vector3 position, float stopDistance, bool forcePlanApex = false)
	{
			
		Vector3 toposition = position;
		toposition.y = 0;
		
		float distanceTo = Vector3.Distance(transform.position, toposition);
			
		// Replanning only on larger changes stops a moving target from restarting the path every
		// tick.
		if ((position - lastApexPosition).sqrMagnitude > 5 || forcePlanApex) {
			playerApex.MoveTo(position);
			lastApexPosition = position;
		}
					
		// Inside stopDistance the left stick is zeroed; callers often scale the stick down further
		// as they close in.
		if (distanceTo > stopDistance) {
			//Go directly to the position
			if (playerApex.IsStopped()) {
				MoveTo (position, 0.1f);
			} else {
				MoveTo (playerApex.transform.position, 0.1f);
			}
		} else {
			//Stop
			leftStick = Vector2.zero;
		}

		// The returned distance uses the target with y set to 0, and callers use it to decide
		// arrival.
		return distanceTo;
	}
	
	/// <summary>
	/// Starts a 0.5-second slide that FixedUpdate carries out; while a slide is under way, later
	/// calls are ignored.
	/// </summary>
	public void DodgeDirection(Vector2 direction) {
		if (dodging) {
			return;
		}
		
		dodging = true;
		dodgingTime = Time.time;
		// A zero direction stays zero after normalizing, and FixedUpdate then only presses the
		// trigger.
		slideDirection = direction.normalized;
		
		Debug.DrawRay (transform.position, new Vector3 (slideDirection.x, 0, slideDirection.y) * 10, Color.red,2f);
	}

	private void DodgeFromPosition() {
	}

	/// <summary>
	/// towards slides onto the ball to reach it first. Otherwise the bot slides across the ball's
	/// flight line, to the side it already stands on, or straight away from a ball that is not
	/// moving.
	/// </summary>
	private void DodgeForBall(GameObject ball, bool towards) {
		// Flat vector from this bot to the ball.
		Vector2 toBall = new Vector2(ball.transform.position.x - transform.position.x, ball.transform.position.z - transform.position.z);

		if (towards) {
			DodgeDirection(toBall);
			return;
		}

		// Rotating the flat velocity by 90 degrees gives a direction across the ball's path;
		// velocity (1, 0, 0) gives side (0, 1).
		Vector3 velocity = ball.GetComponent<Rigidbody>().velocity;
		Vector2 side = new Vector2(-velocity.z, velocity.x);

		// If the ball is not moving, side is zero, and the bot slides straight away from it.
		if (side == Vector2.zero) {
			side = -toBall;
		} else if (Vector2.Dot(side, -toBall) < 0) {
			side = -side;
		}

		DodgeDirection(side);
	}
	
	/// <summary>
	/// Steers straight at position, mixing in half of the wall influence, blending 10% toward the
	/// new direction from lastDirection while moving, and easing the stick down inside
	/// stopDistance. Returns the flat distance.
	/// </summary>
	private float MoveTo(Vector3 position, float stopDistance) {
		Vector3 direction = GetDirection (position);
		
		Vector3 toposition = position;
		toposition.y = 0;
		
		float distanceTo = Vector3.Distance(transform.position, toposition);
		
		direction.Normalize ();

		// Wall influence is recomputed on alternate calls, and the cached value is used in
		// between.
		if (wallChecks >= 1)
		{
			wallChecks = 0;
			wallInfluence = PathAvoid.GetInfluence(playerMove.transform.position, position);
		}
		else
		{
			wallChecks++;
		}
		
		// Half-weight wall influence bends the path away from obstacles, and the sum is normalized
		// again.
		if (!ignorePathAvoidInfluence && wallInfluence != Vector3.zero) {
			//direction
			direction += wallInfluence*0.5f;
			
			direction.Normalize();
		}

		if (!standStill)
		{
			// The blend keeps turns gradual: from (1, 0, 0) toward (0, 0, 1) gives (0.9, 0, 0.1),
			// whose length of about 0.906 is not normalized again, so the stick also eases off
			// while turning.
			direction = Vector3.Lerp(lastDirection,direction,0.1f);	
		}

		lastDirection = direction;

		leftStick = new Vector2 (direction.x, direction.z);
		rightStick = Vector2.zero;
		standStill = false;

		// Within stopDistance the stick loses 10% per call instead of dropping to zero at once.
		if (distanceTo < stopDistance)
		{
			leftStick = Vector2.Lerp(leftStick, Vector2.zero, 0.1f);
		}

		if (GameManager.gameManager.AIdebugMode)
		{
			Debug.DrawLine(transform.position, position, playerMove.playerColor);
		}

		return distanceTo;
		 
		
	}

	/// <summary>
	/// Extra degrees to add to the 30-degree turn around a blocker: at distance 4 it gives 11, at
	/// 30 it gives 15, and between 10 and 25 it gives 0.
	/// </summary>
	private float CurveAroundAngle(float distance)
	{
		if (distance < 10f)
		{
			return 15f - distance;
		}
		else if (distance > 25f)
		{
			return  distance*0.5f;
		}

		return 0f;
	}
	
	public void TeamMoveOutOfTheWay(PlayerMove player) {
	}
	
	/// <summary>
	/// If this bot stands within 25 degrees of the ball-holding teammate's facing, it moves to a
	/// point 50 degrees off that facing at the same distance; otherwise the reaction ends.
	/// </summary>
	private void MoveOutOfTheWay() {
		if (reactionPlayerMove && !reactionPlayerMove.ragdoll && reactionPlayerMove.playerShoot.hasBall)	{
			Vector3 dir = transform.position - reactionPlayerMove.transform.position;
			float ang = PriritixMath.FullAngleV3(reactionPlayerMove.transform.forward, dir);

			if (Mathf.Abs(ang) < 25f) {
				// The 50-degree turn goes to the side the bot is already on, given by the sign of
				// ang.
				var moveTo = reactionPlayerMove.transform.position + Quaternion.Euler (new Vector3 (0, 50 * (ang < 0 ? -1 : 1), 0)) * reactionPlayerMove.transform.forward * dir.magnitude;
				MoveToPosition (moveTo, 0.1f);
			} else {
				currentAIReaction = AIReaction.Null;
			}
		} else {
			currentAIReaction = AIReaction.Null;
		}
	}
	
	/// <summary>
	/// Called by a teammate's GotHit; it takes effect only when this bot has no active reaction.
	/// </summary>
	public void TeamProtectPlayer(PlayerMove player) {
		if (currentAIReaction == AIReaction.Null) {
			currentAIReaction = AIReaction.TeamProtect;
			reactionPlayerMove = player;

		}
	}

	//Called when this AI has thrown the ball.
	public void ShotBall(GameObject ball)
	{
		// Clearing the cached launch direction makes CurveBall read the new ball's shoot
		// direction.
		thrownBallDir = Vector2.zero;
		if (target != null)
		{
			// The target is kept as thrownBallTarget so CurveBall can steer toward it after target
			// is cleared.
			thrownBallTarget = target.gameObject;
		}

		lastBallShoot = Time.time;
		// Clearing target makes the next possession choose again through FindOpponent.
		target = null;
		thrownBall = ball;
		rightBumber = false;
		passBall = false;
	}

	//Called when this AI has picked up a ball.
	public void GotBall()
	{
		// Releasing the trigger and clearing obtainedBall makes ShootTarget run its one-time shot
		// setup for this ball.
		rightTrigger = 0f;
		obtainedBall = false;
		passBall = false;
	}

	/// <summary>
	/// Walks to a spot dir behind the target and, once there, aims along dir and presses a push.
	/// The default zero dir means standing on the target's own position and leaving the right stick
	/// at zero.
	/// </summary>
	public void PushTarget(PlayerMove pmtarget, Vector3 dir = default(Vector3), bool canDodge = false)
	{
		// The stand-off point is the target's position minus dir, so the push drives the target
		// along dir.
		Vector3 pushFrom = pmtarget.transform.position - dir;
		float distToPush = (transform.position - pushFrom).sqrMagnitude;

		// More than sqrt(4.5) ≈ 2.1 units from the stand-off point, the bot keeps walking.
		if (distToPush > 4.5f)
		{
			MoveToPosition(pushFrom, 0.1f);

			//Slide towards the target when it is charging a shot
			if (difficulty.dodgeFromBall && Random.Range(0f, 1f) < difficulty.dodgeFromBallChance &&
			    distToPush < 150f + 25f * AIRandom && pmtarget.playerShoot.GetShotPower() > 0.9f)
			{
				// When the target is charging a shot past 0.9 and the bot is within about
				// sqrt(150) ≈ 12 units, it may slide toward where the target is heading, but only
				// if IsDodgeSafe passes.
				Vector3 slideTo = pmtarget.transform.position - dir + pmtarget.moveDirectionVector - transform.position;
				if (IsDodgeSafe(slideTo.normalized))
				{
					DodgeDirection(new Vector2(slideTo.normalized.x, slideTo.normalized.z));
				}
			}

			// Within about 4.5 units, the right stick is aimed early so the push goes out right on
			// arrival.
			if (distToPush < 20f)
			{
				if (dir == Vector3.zero)
				{
					rightStick = Vector2.zero;
				}
				else
				{
					rightStick = new Vector2(dir.x, dir.z);
				}
			}
		}
		else
		{
			// At the stand-off point the bot stops, aims, and starts a push if none is running and
			// the cooldown has passed.
			leftStick = Vector2.zero;
			if (dir == Vector3.zero)
			{
				rightStick = Vector2.zero;
			}
			else
			{
				rightStick = new Vector2(dir.x, dir.z);
			}

			if (!pushing && Time.time > lastPush + pushWait)
			{
				StartCoroutine(Push());
			}
		}
	}

	/// <summary>
	/// Holds the right trigger for 0.3 seconds, then releases it and starts the pushWait cooldown.
	/// </summary>
	private IEnumerator Push()
	{
		// The second pushing check stops two coroutines started in the same tick from overlapping.
		if (!pushing)
		{
			pushing = true;
			rightTrigger = 1f;
			yield return new WaitForSeconds(0.3f);
			rightTrigger = 0f;
			pushing = false;
			lastPush = Time.time;
		}

		// Any push, even one that was skipped, resets defensiveTime.
		defensiveTime = 0f;
		yield return 0;
	}

	//Checks if a slide in the direction stays inside the level and free of obstacles.
	private bool IsDodgeSafe(Vector3 direction)
	{
		// The slide counts as safe only when points 7 and 15 units ahead are both unblocked on the
		// grid, and the 7-unit point stays inside the level; the check compares a squared
		// magnitude with levelRadius.
		debugDodgeTo = transform.position + direction * 7f;
		debugDodgeTo.y = 0f;

		if (debugDodgeTo.sqrMagnitude > GameManager.gameManager.currentLevel.levelRadius)
		{
			return false;
		}

		// The two points roughly cover where the slide ends and the area just past it.
		bool nearFree = !GridManager.instance.IsBlokked(debugDodgeTo);

		debugDodgeTo = transform.position + direction * 15f;
		debugDodgeTo.y = 0f;

		bool farFree = !GridManager.instance.IsBlokked(debugDodgeTo);

		return nearFree && farFree;
	}

	/// <summary>
	/// parms[0] must be the bus as a PlayerEventAI and parms[1] its int direction of 1 or -1; the
	/// coroutine is started by name.
	/// </summary>
	public void StartAvoidBus(object[] parms)
	{
		StartCoroutine("SetAvoidBusParms", parms);
	}

	private IEnumerator SetAvoidBusParms(object[] parms)
	{
		// The random 0.2 to 0.6 second delay keeps several bots from reacting to the bus at the
		// same moment.
		yield return new WaitForSeconds(Random.Range(0.2f, 0.6f));
		avoidingBus = (PlayerEventAI)parms[0];
		avoidingBusDir = (int)parms[1];
	}
	
	/// <summary>
	/// Stands 5 units from a stunned teammate on the side facing the threat, which keeps this bot
	/// between them.
	/// </summary>
	private void TeamProtect() {
		if (reactionPlayerMove && reactionPlayerMove.stunned) {

			// The threat defaults to whoever last hit the teammate.
			PlayerMove lastP = reactionPlayerMove.AIscript.lastHitPlayer;
				
			// The last enemy in the list that holds a ball replaces that default.
			for (int i = 0; i < enemies.Count; i++)
			{
				if (enemies[i] && !enemies[i].ragdoll && enemies[i].playerShoot.hasBall)
				{
					lastP = enemies[i];
				}
			}
				
			if(lastP) {
				// The guard point is the teammate's position plus 5 units toward the threat.
				Vector3 moveTo = reactionPlayerMove.transform.position + (lastP.transform.position - reactionPlayerMove.transform.position).normalized * 5;
				MoveToPosition (moveTo, 0.1f);
			}
		}
		
	}
	
	/// <summary>
	/// Only when the bot is more than sqrt(320) ≈ 17.9 units out, it retreats to a point about 14 +
	/// AIRandom units from the origin, ending the reaction on arrival or once it is inside that
	/// ring.
	/// </summary>
	private void AvoidBus()
	{
		if (avoidingBus) {

			if (transform.position.sqrMagnitude > 320) {
				// The default escape point lies straight inward along this bot's own direction
				// from the origin.
				Vector3 avoidmove = transform.position.normalized * (14f + AIRandom);

				// With cover nearby, the escape point follows the cover's direction instead,
				// turned 20 degrees the way the bus travels.
				if (nearCover.Count > 0)
				{
					avoidmove = nearCover[0].transform.position.normalized * (14f + AIRandom);
					avoidmove = Quaternion.Euler(new Vector3(0, 20 * avoidingBusDir, 0)) * avoidmove;
				}
				
				// The target is changed only when it moves more than sqrt(10) ≈ 3.2 units, which
				// stops Apex from replanning every tick.
				if ((currentRandomPosition - avoidmove).sqrMagnitude > 10)
				{
					currentRandomPosition = avoidmove;
				}

				// The reaction ends within 3 units of the escape point.
				float dist = MoveToPosition(currentRandomPosition, 1f);
				if (dist < 3f) {
					currentAIReaction = AIReaction.Null;
				}
				
				// If the bus comes within 10 units while the bot is still out past the ring, the
				// bot slides toward the origin.
				if (transform.position.sqrMagnitude > 320 && (transform.position - avoidingBus.transform.position).sqrMagnitude < 100)
				{							
					DodgeDirection( -new Vector2(transform.position.x, transform.position.z));
				}
			}
			else
			{
				currentAIReaction = AIReaction.Null;
			}
		} else {
			currentAIReaction = AIReaction.Null; 
		}
	}
	
	/// <summary>
	/// Reacts to the first nearby hazard: if a roll succeeds and the bot is within 3.5 units of its
	/// surface, it slides away in a direction suited to the hazard; otherwise the reaction ends,
	/// unless the bot is on a slippery surface.
	/// </summary>
	private void AvoidHazards() {
		// DodgeFrom is asked each tick; once it returns false the reaction ends.
		if(nearChallenges.Count > 0 && nearChallenges[0].DodgeFrom())
		{
			Vector3 dodgeto;
			float collisionRadius = 0;
			float vanishAngle = 0;
			// collisionRadius shrinks the measured distance so large hazards trigger from farther
			// away.
			if (nearChallenges[0].pathAvoid)
			{
				collisionRadius = nearChallenges[0].pathAvoid.GetSphereRadius();
			}

			
			if (difficulty.dodgeForHazards && Random.Range(0f, 1f) < difficulty.dodgeForHazardsChance)
			{
				// The distance to the hazard's centre minus its radius must be below 3.5 units.
				if ((nearChallenges[0].transform.position - transform.position).magnitude - collisionRadius < 3.5f)
				{
					dodgeto =  transform.position - nearChallenges[0].transform.position;

					// With challengeG03 set, a hazard more than sqrt(550) ≈ 23.5 units from the
					// origin makes the bot slide toward the origin.
					if (challengeG03)
					{
						if (nearChallenges[0].transform.position.sqrMagnitude > 550)
						{
							dodgeto = -transform.position;
						}
					}
					else if(challengeG09)
					{
						// With challengeG09 set, the bot slides straight away from the hazard,
						// unless that lies within 30 degrees of the hazard's own motion, in which
						// case it slides at a right angle to that motion.
						dodgeto = transform.position - nearChallenges[0].transform.position;
						dodgeto.y = 0;
						var currDir = nearChallenges[0].velocityAI;
						currDir.y = 0;

						if (Vector3.Angle(dodgeto, currDir) < 30)
						{
							dodgeto = Quaternion.AngleAxis(
								Random.value > 0.5f ? 90 : -90,
								Vector3.up) * currDir;
							dodgeto = dodgeto.normalized;
						}
					}
					else
					{
						// Push hazards send the bot toward the origin.
						if (nearChallenges[0].playerEventType == PlayerEventAI.PlayerEventType.Push)
						{
							dodgeto = -transform.position;
						}	
						else
						{
							// Otherwise the bot combines moving away from the hazard with moving
							// away from the point given by its velocityAI value.
							dodgeto = dodgeto.normalized + (transform.position - nearChallenges[0].velocityAI).normalized;

							var towardsEventPos = nearChallenges[0].transform.position - transform.position;
							towardsEventPos.y = 0;

							// When the hazard moves almost straight at or away from the bot (under
							// 30 or over 150 degrees), the slide is turned 90 degrees so it
							// crosses the hazard's path.
							vanishAngle = Vector3.Angle(towardsEventPos, nearChallenges[0].velocityAI);
							if (vanishAngle < 30 || vanishAngle > 150)
							{
								dodgeto = Quaternion.Euler(new Vector3(0,90,0)) * dodgeto;
							}
						}

						// iter only counts the retries and is not read afterward.
						int iter = 0;

						Vector3 dodgetoOld = dodgeto;
						
						//If that is not a safe dode
						if (!IsDodgeSafe(dodgeto))
						{
							// If the slide is not safe, up to four more headings are tried, each
							// 60 degrees further round: 60, 120, 180 and 240 degrees, in the
							// direction set by the sign of AIRandom.
							for (int j = 1; j < 5; j++)
							{
								iter++;
								dodgetoOld = Quaternion.Euler(new Vector3(0, (AIRandom > 0 ? 1 : -1) * 60 * j, 0)) * dodgeto;
								
								vanishAngle = Vector3.Angle(dodgetoOld, nearChallenges[0].velocityAI);
								
								// A retry also has to stay between 30 and 150 degrees from the
								// hazard's motion.
								if (IsDodgeSafe(dodgetoOld) && vanishAngle > 30f && vanishAngle < 150f)
								{
									dodgeto = dodgetoOld;
									break;
								}
							}
						}
					}

					// If no retry passes, the first unsafe heading is still used.
					DodgeDirection(new Vector2(dodgeto.x, dodgeto.z));
					
					return;
				}
			}
			
			// On a slippery surface, the reaction stays active even after a failed roll.
			if (playerMove.inSlippery)
			{
			}
			else
			{
				currentAIReaction = AIReaction.Null;
				return;				
			}
		}
		else
		{
			currentAIReaction = AIReaction.Null;
			return;
		}
	}
	//Attempt to catch balls
	public void CatchBall(GameObject ball) {
		// Waits until the ball is close to arriving; the reaction stays CatchBall in the meantime.
		if (Time.time < catchTime)
		{
			return;
		}
		
		// The reaction is cleared right away, so each catch attempt ends in a single slide.
		currentAIReaction = AIReaction.Null;
		var pos = new Vector2(transform.position.x - ball.transform.position.x, transform.position.z -ball.transform.position.z);

		Vector2 dir = -pos.normalized;
		
		// Within 12 units the bot slides back against its last slide direction instead of toward
		// the ball.
		if (pos.magnitude < 12f)
		{
			dir = -slideDirection;
		}
		

		// If the chosen slide is not safe, it slides across the ball's path instead.
		if (!IsDodgeSafe(dir))
		{
			DodgeForBall(ball, false);
		}
		else
		{
			DodgeDirection(dir);
		}
	}

	/// <summary>
	/// Team version of defence; it always hides from lastHitPlayer when no other threat is found.
	/// </summary>
	private void PlayTeamDefensive()
	{
		PlayDefensive(true);
	}
	
	//A player plays defensive when it has no ball and no enemies with the ball to hide from and just wants to hide from opponents.
	private void PlayDefensive(bool alwaysHide = false) {

		// Time spent in defence builds up here; FindPickup compares it against defensiveThreshold
		// to switch to offence.
		defensiveTime += Time.fixedDeltaTime;
		
		//If there is an enemy with the ball near by hide from them
		for (int i = 0;i<nearEnemies.Count;i++) {
			// A nearby ball-holding enemy comes first; the bot hides from them and stops.
			if (nearEnemies [i] && nearEnemies[i] != playerMove && !nearEnemies[i].ragdoll && nearEnemies[i].playerShoot.hasBall) {
				HideFrom (nearEnemies [i]);
				return;
			}
		}
	
		PlayerMove enemy = null;
		float maxDist = float.MaxValue;
		
		// Otherwise the nearest ball-holding enemy anywhere, measured by squared distance, is
		// hidden from.
		for (int i = 0;i<GameManager.gameManager.Characters.Count;i++) {
			if (!GameManager.gameManager.Characters[i] || GameManager.gameManager.Characters[i] == playerMove || GameManager.gameManager.Characters[i].ragdoll 
				|| !GameManager.gameManager.Characters[i].playerShoot.hasBall || GameManager.gameManager.Characters[i].playerTeam == playerMove.playerTeam)
			{
				continue;
			}
			
			var dist = (transform.position - GameManager.gameManager.Characters[i].transform.position).sqrMagnitude;
				if (dist < maxDist)
				{
					enemy = GameManager.gameManager.Characters [i];
					maxDist = dist;
				}
		}

		//Hide that player, in single player games this includes the player.
		if (enemy != null)
		{
			// HideFrom reads pmtarget right away, which is why the null check comes first.
			HideFrom(enemy);
			return;
		}

		//If it still does not find one. 
		if (isSinglePlayerStory)
		{
			// In story mode a missing or ragdolled lastHitPlayer is replaced by the first standing
			// enemy.
			if (!lastHitPlayer || lastHitPlayer.ragdoll)
			{
				foreach (var p in enemies)
				{
					if (p && !p.ragdoll)
					{
						lastHitPlayer = p;
						break;
					}
				}
			}
		}

		//If the enemy is the last hit player 
		if (alwaysHide && lastHitPlayer && !lastHitPlayer.ragdoll &&
		    lastHitPlayer.playerTeam != playerMove.playerTeam)
		{
			// With alwaysHide, the bot hides from that player even when they hold no ball.
			HideFrom(lastHitPlayer);
			return;
		}
		
		//If it can't for some reason move to its optimal pos
		float dis = MoveToPosition(FindOptimalPosition(), 0.5f);
		// With no one to hide from, the bot drifts to FindOptimalPosition and slows down linearly
		// over the last 5 units.
		if (dis < 5f)
		{
			leftStick *= (dis / 5f);
		}
	}

	//A player plays offensive when it goes after the nearest enemy with the ball to push it.
	private void PlayOffensive() {

		//If there is an enemy with the ball near by push them
		for (int i = 0;i<nearEnemies.Count;i++) {
			// Starts a PushPlayer reaction directly, bypassing React's gate; setting lastReaction
			// restarts the wait from now.
			if (nearEnemies [i] && nearEnemies[i] != playerMove && !nearEnemies[i].ragdoll && nearEnemies[i].playerShoot.hasBall) {
				reactionPlayerMove = nearEnemies[i];
				currentAIReaction = AIReaction.PushPlayer;
				lastReaction = Time.time;
				return;
			}
		}
	
		PlayerMove enemy = null;
		float maxDist = float.MaxValue;
		
		// If no ball-holding enemy is near, the nearest one anywhere becomes the push target; if
		// none exists, nothing changes.
		for (int i = 0;i<GameManager.gameManager.Characters.Count;i++) {
			if (!GameManager.gameManager.Characters[i] || GameManager.gameManager.Characters[i] == playerMove 
			    || GameManager.gameManager.Characters[i].ragdoll 
				|| !GameManager.gameManager.Characters[i].playerShoot.hasBall || GameManager.gameManager.Characters[i].playerTeam == playerMove.playerTeam)
			{
				continue;
			}
			
			var dist = (transform.position - GameManager.gameManager.Characters[i].transform.position).sqrMagnitude;

			if (dist < maxDist)
			{
				enemy = GameManager.gameManager.Characters [i];
				maxDist = dist;
			}
		}

		//Push that player
		if (enemy)
		{	
			reactionPlayerMove = enemy;
			currentAIReaction = AIReaction.PushPlayer;
			lastReaction = Time.time;
			return;
		}
	}
	
	private void PlayTeamOffensive(PlayerMove stayBehind) {	

		// The random offset is re-rolled every 1 to 2.5 seconds, with a length of up to 4 units.
		if (Time.time > lastRandomApex + randomApexWait)
		{
			RandomApex = new Vector3(Random.Range(-1f, 1f), 0, Random.Range(-1f, 1f)).normalized * Random.Range(0f, 4f);
			
			randomApexWait = Random.Range(1f, 2.5f);
			lastRandomApex = Time.time;
		}
		
		//Move away from everyone
		Vector3 dirToMove = Vector3.zero;
		// addCount starts at 1, so the average is pulled toward zero; two other players give a sum
		// divided by 3.
		int addCount = 1;
		// Each standing player adds a push of 14 + AIRandom units away from them, in their
		// direction from this bot.
		for (int i = 0;i<GameManager.gameManager.Characters.Count;i++) {
			if(GameManager.gameManager.Characters[i] && GameManager.gameManager.Characters[i] != playerMove && !GameManager.gameManager.Characters[i].ragdoll )
			{
				addCount++;
				dirToMove += (transform.position - GameManager.gameManager.Characters[i].transform.position).normalized * (14f + AIRandom);
			}
		}

		// The result is used as an absolute position, as if it were measured from the level
		// origin.
		dirToMove = dirToMove/addCount + RandomApex;
		
		// The spot is kept at least 15 + 2 * AIRandom units out; a shorter vector is stretched to
		// that length.
		if (dirToMove.magnitude < (15f + AIRandom*2))
		{
			dirToMove = dirToMove.normalized * (15f + AIRandom*2) ;
		}

		// When a ball-holding teammate is given, the spot is pushed sideways off their facing line
		// until it is about 12 + AIRandom units clear, with at most 14 units added.
		if (stayBehind && IsOnSameSide(stayBehind.transform.position, stayBehind.transform.position + stayBehind.transform.forward))
		{
			var stayDist = PriritixMath.DistanceToLine(stayBehind.transform.position, stayBehind.transform.forward, dirToMove);

			// The sign of the angle sets which side of the line the spot is pushed to.
			if (PriritixMath.FullAngleV3(stayBehind.transform.forward, (dirToMove - stayBehind.transform.position)) < 0)
			{
				dirToMove += stayBehind.transform.right * Mathf.Clamp(12f + AIRandom - stayDist, 0, 14f);
			}
			else
			{
				dirToMove -= stayBehind.transform.right * Mathf.Clamp(12f + AIRandom - stayDist, 0, 14f);
			}
		}

		// Hazards within about 14 units (squared 200 + 10 * AIRandom) of the spot push it away,
		// scaled by each hazard's influence.
		for (int i = 0; i < PlayerEventAI.playerEvents.Count; i++)
		{
			if ((PlayerEventAI.playerEvents[i].transform.position - dirToMove).sqrMagnitude < (200 + AIRandom*10f))
			{
				dirToMove += (transform.position - PlayerEventAI.playerEvents[i].transform.position).normalized *
				             PlayerEventAI.playerEvents[i].GetInfluence();
			}
		}

		// Stops within 0.5 units and slows down over the last 5.
		var dis = MoveToPosition(dirToMove, 0.5f);
		if (dis < 5f)
		{
			leftStick *= (dis / 5f);
			
			
			// In story mode, if an enemy blocks the line to teammates[0] more than 5 units out, a
			// new offset is rolled within about a second.
			if (isSinglePlayerStory)
			{
				RaycastHit hitInfo;
				var playerBack =
					!CanHit(teammates[0], playerMove.transform, out hitInfo, CharacterType.Enemy);

				
				if (playerBack && hitInfo.distance > 5)
				{
					randomApexWait = 1f;
				}
			}	
		}
	}
	
	private void HideFrom(PlayerMove pmtarget) {
		
		// Without canHide, the bot only backs off to the optimal spot away from pmtarget.
		if (!difficulty.canHide)
		{
			MoveToPosition(FindOptimalPosition(pmtarget.transform), 0.5f);
			return;
		}
		
		bool hideNearMap = true;
		
		// On dangerous-edge levels, an aware bot only uses cover within sqrt(500) ≈ 22.4 units of
		// the origin.
		if (GameManager.gameManager.currentLevel.dangerousEdges && difficulty.awareOfDangerousEdges)
		{
			hideNearMap = false;
		}
	
		// The first cover in nearCover is the current hiding place; HideFrom keeps it at the front
		// once chosen.
		if (nearCover.Count > 0 && nearCover[0].gameObject.activeInHierarchy) {
			if (hideNearMap || (!hideNearMap && nearCover[0].transform.position.sqrMagnitude < 500))
			{
				
				// The hiding spot is 5 units behind the cover on the far side from pmtarget,
				// measured flat.
				var coverAway = nearCover[0].transform.position - pmtarget.transform.position;
				coverAway.y = 0;
			
				var distHid = (transform.position - (nearCover[0].transform.position + coverAway.normalized * 5f)).sqrMagnitude;
			
				// Further than sqrt(5) ≈ 2.2 units from the spot, the bot moves there.
				if (distHid > 5) {
					Vector3 moveTo = nearCover[0].transform.position + coverAway.normalized*5f;
				
					var distToMoveTo = (playerMove.transform.position - moveTo).sqrMagnitude;

					// A bot already standing still within 4 units stays put instead of moving
					// again.
					if (leftStick == Vector2.zero && distToMoveTo < 16)
					{
						moveTo = transform.position;
					}
					
					var dis = MoveToPosition(moveTo, 0.5f);
					
					if (dis < 5f)
					{
						leftStick *= (dis / 5f);
					}
				} 
				else 
				{ 
					// While hidden, the bot pushes enemies that come within about sqrt(10 +
					// AIRandom) ≈ 3 units on its side of the cover.
					leftStick = Vector3.zero; 
					for (int i = 0; i < nearEnemies.Count; i++) { 
						if (nearEnemies[i] && !nearEnemies[i].ragdoll) { 
							if ((transform.position - nearEnemies[i].transform.position).sqrMagnitude < 10 + AIRandom && 
							    IsOnSameSide(nearCover[0].transform.position, nearEnemies[i].transform.position)) { 
								PushTarget(nearEnemies[i]); 
							} 
						} 
					} 
				}
				return;
			}
		}
		
		
		//If there is no nearby cover then search for more cover.
		if(PathAvoid.pathAvoidList.Count > 0) {	
			//Find cover
			PathAvoid foundCover = null;
			
			//Search in range
			float coverDistance = float.MaxValue;
			
			// With no usable nearby cover, the bot searches all bot cover within 23 units of the
			// origin for the closest spot that is nearer to it than to pmtarget, or on the other
			// side of pmtarget.
			for(int i = 0; i < PathAvoid.pathAvoidList.Count;i++)
			{
				PathAvoid cover = PathAvoid.pathAvoidList[i];
				if (cover.botCover && cover.transform.position.sqrMagnitude < coverMaxDistanceSqr)
				{
					float pmtargetDist = (pmtarget.transform.position - cover.transform.position).sqrMagnitude;
					// Both distances are squared and only compared with each other.
					float toCoverDist = (transform.position - cover.transform.position).sqrMagnitude;
					//If the cover is closer to this player than to the target
					if (toCoverDist < pmtargetDist ||
					    !IsOnSameSide(cover.transform.position, pmtarget.transform.position))
					{		
						//If the static cover is closer
						if(toCoverDist < coverDistance) {
							// The same limit of sqrt(500) units on edge levels applies here.
							if (hideNearMap || (!hideNearMap && cover.transform.position.sqrMagnitude < 500))
							{
								coverDistance = toCoverDist;
								foundCover = cover;
							}
						}
					}
				}				
			}

			//If there is cover
			if(foundCover != null) {
				// The found cover moves to the front of nearCover, and the next call hides behind
				// it.
				nearCover.Remove(foundCover);
				nearCover.Insert(0, foundCover);
			}
			else
			{
				// With no cover, the bot moves to the optimal spot when more than 4 units away, or
				// keeps adjusting while already moving.
				Vector3 pos = FindOptimalPosition(pmtarget.transform);
				float distOtimal = (playerMove.transform.position - pos).sqrMagnitude;
				
				//If far enough from the optimal position
				if (distOtimal > 16f)
				{
					// Movement still finishes after the bot comes within 4 units, so it does not
					// stop abruptly.
					MoveToPosition(pos, 0.5f);
				}	
				else if (leftStick != Vector2.zero && (distOtimal < 16f))
				{
					MoveToPosition(pos, 0.5f);
				}
			}			
		}
		else
		{
			// The same fallback applies when no cover exists in the level at all.
			Vector3 pos = FindOptimalPosition(pmtarget.transform);
			float distOtimal = (playerMove.transform.position - pos).sqrMagnitude;
				
			//If far enough from the optimal position
			if (distOtimal > 16f)
			{
				MoveToPosition(pos, 0.5f);
			}	
			else if (leftStick != Vector2.zero && (distOtimal < 16f))
			{
				MoveToPosition(pos, 0.5f);
			}
		}

	}

	private Vector3 FindOptimalPosition(Transform from = null) {

		// The random offset is re-rolled every 0.3 to 1.5 seconds, with a length of up to 2 units.
		if (Time.time > lastRandomApex + randomApexWait)
		{
			RandomApex = new Vector3(Random.Range(-1f, 1f), 0, Random.Range(-1f, 1f)).normalized * Random.Range(0f, 2f);
			
			randomApexWait = Random.Range(0.3f, 1.5f);
			lastRandomApex = Time.time;
		}
		
		// The spot is an average of push vectors away from every standing player, used as an
		// absolute position.
		Vector3 optimalPos = Vector3.zero;
		// The count starts at 1: with one enemy and no teammates, a 10-unit push is halved to 5.
		float totalAdd = 1f;
		// Enemies push by 10 + 2 * AIRandom units.
		for (int i = 0;i<enemies.Count;i++) {
			if(enemies[i] && !enemies[i].ragdoll)
			{
				totalAdd += 1f;
				optimalPos += (transform.position - enemies[i].transform.position).normalized * (10f + AIRandom * 2);
			}			
		}
		
		// Teammates push by 5 + AIRandom units, which spreads a team out more gently.
		for (int i = 0;i<teammates.Count;i++) {
			if(teammates[i] && !teammates[i].ragdoll)
			{
				totalAdd += 1f;
				optimalPos += (transform.position - teammates[i].transform.position).normalized * (5f + AIRandom
				              );
			}
		}
		
		optimalPos = optimalPos / totalAdd;
		

		
		// When hiding from a transform, the spot is moved 15 + AIRandom units opposite to it from
		// the origin and 5 units outward along this bot's own direction.
		if(from != null) {
			optimalPos += -from.position.normalized*(15f + AIRandom) + transform.position.normalized * 5f;
		}

		// Hazards within about 14 units of the spot push it away.
		for (int i = 0; i < PlayerEventAI.playerEvents.Count; i++)
		{
			if ((PlayerEventAI.playerEvents[i].transform.position - optimalPos).sqrMagnitude < (200 + AIRandom*10f))
			{
				optimalPos += (transform.position - PlayerEventAI.playerEvents[i].transform.position).normalized *
				             PlayerEventAI.playerEvents[i].GetInfluence();
			}
		}
		
		// If the spot is over about 20 units away and on the same side as from, the bot instead
		// circles along the ring: it turns its own direction by half the angle toward the spot and
		// keeps a radius of 20 + AIRandom.
		if (((transform.position - optimalPos).sqrMagnitude > (400 + (AIRandom * 10f))) && from && IsOnSameSide(optimalPos, from.position)) {
			// Bots near the origin, within sqrt(30) ≈ 5.5 units, skip the circling.
			if (transform.position.sqrMagnitude > 30)
			{
				float angle = PriritixMath.FullAngleV3(transform.position, transform.position - optimalPos);
			
				return (Quaternion.Euler (new Vector3 (0, angle / 2, 0)) * transform.position.normalized) *
				       (20f + AIRandom);
			}
		}
		
		
		// Spots beyond levelRadius, compared as a squared magnitude, are pulled back to
		// GetSQRDRadius from the origin.
		if (optimalPos.sqrMagnitude > GameManager.gameManager.currentLevel.levelRadius)
		{
			optimalPos = optimalPos.normalized * GameManager.gameManager.currentLevel.GetSQRDRadius();
		}

		// On dangerous-edge levels, an aware bot keeps the spot 6 units inside that radius once it
		// is past sqrt(500).
		if (difficulty.awareOfDangerousEdges && GameManager.gameManager.currentLevel.dangerousEdges && optimalPos.sqrMagnitude > 500)
		{
			optimalPos = optimalPos.normalized * (GameManager.gameManager.currentLevel.GetSQRDRadius() - 6f);
		}

		return optimalPos;
	}

	/// <summary>
	/// Called when a ball is flying at this bot; it either schedules a catch or slides out of the
	/// way, unless a wall or bot cover stands between them.
	/// </summary>
	public void GetShootAt(GameObject ball) {
		RaycastHit tohit;
		// Bits 18 and 9 select the two physics layers used for the obstruction ray.
		int layer = (1<<18) | (1 << 9);
		// The ray starts 2 units up and stops at the ball's distance, so only objects between the
		// bot and the ball count.
		Vector3 direction = GetDirection(ball.transform.position);
		
		//Avoid walls and cover.
		if (Physics.Raycast (transform.position + new Vector3(0,2,0), direction, out tohit,(transform.position - ball.transform.position).magnitude, layer)) {
			// A hit on a wall or bot cover means the ball cannot reach the bot, so it does
			// nothing.
			if(tohit.collider.CompareTag("Cover") && tohit.collider.gameObject.GetComponent<PathAvoid>().botCover || tohit.collider.CompareTag("Wall")) {
				return;
			}
		}
		
		// Catching needs an empty hand, canCatchBalls and a won roll; otherwise a dodge roll may
		// follow.
		if (!playerMove.playerShoot.hasBall && difficulty.canCatchBalls && Random.Range(0f, 1f) < difficulty.canCatchBallsChance) {
			//When the AI can't push it has to catch the ball
			Vector2 distance = new Vector2(transform.position.x - ball.transform.position.x, transform.position.z -ball.transform.position.z);
			// Flat distance from the bot to the ball.
			float distanceToBall = distance.magnitude;
					
			// Arrival time is distance divided by speed: 20 units at 40 units per second gives 0.5
			// seconds.
			float catchTimeLenght = ((1f / (ball.GetComponent<Rigidbody>().velocity.magnitude / distanceToBall)));

			currentAIReaction = AIReaction.CatchBall;
			reactionObject = ball;
			// CatchBall waits until the arrival time minus the catch delay and duration, so the
			// catch window lines up with the ball's arrival.
			catchTime = Time.time + catchTimeLenght - (playerMove.catchDelay + playerMove.catchDuration);
			CatchBall (ball);
		}
		else if (difficulty.dodgeFromBall && Random.Range(0f, 1f) < difficulty.dodgeFromBallChance) {
			//When the AI is going to be shot at, it will try to dodge from the balls
			var ballScript = ball.GetComponent<BallScript>();

			// Balls thrown by this script are never dodged.
			if (ballScript.sender != this)
			{
				DodgeForBall(ball, false);	
			}
		}
	}

	/// <summary>
	/// Walks to currentRandomPosition and picks a new one on arrival or when that point is blocked;
	/// maxDistanceFromCenter of -1 means the default radius of about 22.4 units.
	/// </summary>
	private void RandomRunning(bool nullRightStick = true, float maxDistanceFromCenter = -1)
	{
		// The 0.3 stop distance and the 1-unit arrival check mean the bot slows down before it
		// picks a new point.
		float dist = MoveToPosition(currentRandomPosition, 0.3f);

		//Pick a new random spot when reached or blocked
		if (dist < 1f || GridManager.instance.IsBlokked(currentRandomPosition))
		{
			float radius = maxDistanceFromCenter == -1 ? circleLengtSquared : maxDistanceFromCenter;
			currentRandomPosition = new Vector3(Random.Range(-1f, 1f), 0, Random.Range(-1f, 1f)).normalized *
			                        Random.Range(0f, radius);
		}

		if (nullRightStick)
		{
			rightStick = Vector2.zero;
		}
	}

	public void SetMoveToStartLS()
	{
		// This destination can never match a real target, so the next MoveToPosition call always
		// plans a fresh path.
		lastApexPosition = new Vector3(0f, -999f, 9f);
		// Starting the stick on the current facing, and copying it into lastDirection, avoids a
		// blended turn from a stale heading.
		leftStick = new Vector2(playerMove.transform.forward.x, playerMove.transform.forward.z);
		playerMove.LS = leftStick;
		lastDirection = new Vector3(leftStick.x, 0f, leftStick.y);
		leftTrigger = 0f;
		rightTrigger = 0f;
		lastHitPlayer = null;
	}

	private void MoveToStartPos()
	{
		// Pins this object at its parent's origin on every tick before steering.
		transform.localPosition = Vector3.zero;

		//When arrived look towards the center
		if (MoveToPosition(playerMove.teamPosition, 0.5f) <= 0.5f)
		{
			// On arrival, the right stick eases 5% per tick toward the level centre.
			leftStick = Vector2.zero;
			rightStick = Vector2.Lerp(rightStick, new Vector2(-transform.position.x, -transform.position.z), 0.05f);
			leftTrigger = 0f;
			rightTrigger = 0f;
		}
	}

	private void ReactionRoundStart()
	{
		switch (currentAIRoundStart)
		{
			case AIRoundStart.Null:
				break;
			case AIRoundStart.Hide:
				HideFrom(reactionPlayerMove);
				break;
			case AIRoundStart.Dodge:
				// The Dodge opening is a single slide toward the first ball, after which
				// roundStart is zeroed so React stops choosing RoundStart.
				if (GameManager.gameManager.ballmanager.balls.Count > 0)
				{
					DodgeForBall(GameManager.gameManager.ballmanager.balls[0], true);
				}

				// Zeroing roundStart ends the opening window at once.
				roundStart = 0f;
				currentAIReaction = AIReaction.Null;
				break;
			case AIRoundStart.GoForPickup:
				FindPickup(true);
				break;
		}
	}

	public void RoundStart()
	{
		// A forced mindset skips the opening move entirely.
		if (forceAIMindset != AIMindset.Null)
		{
			currentAIRoundStart = AIRoundStart.Null;
			return;
		}

		// During the opening, reactionWait is at most 0.5 seconds, since it is half of |AIRandom|.
		lastReaction = Time.time;
		reactionWait = Mathf.Abs(AIRandom) / 2f;
		currentAIReaction = AIReaction.RoundStart;
		roundStart = Time.time;

		// A roll below 0.2 hides, one above 0.6 dodges, and anything else stands by; when pickups
		// exist, every roll above 0.2 goes for a pickup instead.
		float choice = Random.Range(0f, 1f);

		if (choice < 0.2f)
		{
			// Hiding needs an opponent; without one there is no opening move.
			reactionPlayerMove = FindOpponent();
			if (reactionPlayerMove)
			{
				currentAIRoundStart = AIRoundStart.Hide;
				// The hide wait is 0.6 to 0.8 seconds, raised to at least 3 * |AIRandom|: with
				// |AIRandom| at 0.5 the lower bound of 1.5 wins.
				reactionWait = Mathf.Clamp(Random.Range(0.6f, 0.8f), Mathf.Abs(AIRandom) * 3f, Random.Range(2.8f, 3.2f));
			}
			else
			{
				currentAIRoundStart = AIRoundStart.Null;
			}
		}
		else if (choice > 0.6f)
		{
			currentAIRoundStart = AIRoundStart.Dodge;
		}
		else
		{
			currentAIRoundStart = AIRoundStart.Null;
		}

		// This check runs last, so pickups override a Dodge roll.
		if (BallGraphics.pickups.Count > 0 && choice > 0.2f)
		{
			currentAIRoundStart = AIRoundStart.GoForPickup;
		}
	}

	//Checks if this AI should go for the object instead of the other players.
	private bool CloserThanOtherPlayers(Transform t)
	{
		// Both the squared and the plain distance are kept because the checks below use each.
		float distSqr = (transform.position - t.position).sqrMagnitude;
		float dist = (transform.position - t.position).magnitude;
		float otherDist;

		// An enemy closer to t makes this bot give up only when it is more than 25 units closer,
		// with up to ±2 units of random slack: at 40 against 12 with AIRandom 0, the gap of 28
		// gives up.
		for (int i = 0; i < enemies.Count; i++)
		{
			if (enemies[i] && !enemies[i].ragdoll)
			{
				if ((enemies[i].transform.position - t.position).sqrMagnitude < distSqr)
				{
					otherDist = (enemies[i].transform.position - t.position).magnitude;
					if (dist - otherDist + AIRandom * 2f > 25f ||
					    otherDist < distSqr && isSinglePlayerStory && !ignoreSinglePlayerPickupDistance)
					{
						return false;
					}
				}
			}
		}

		// In story mode, a free and standing teammate who is closer also makes the bot give up the
		// object.
		if (isSinglePlayerStory)
		{
			for (int i = 0; i < teammates.Count; i++)
			{
				if (teammates[i] && !teammates[i].ragdoll && !teammates[i].playerShoot.hasBall && !teammates[i].stunned)
				{
					otherDist = (t.position - teammates[i].transform.position).sqrMagnitude;
					if (otherDist < distSqr)
					{
						return false;
					}
				}
			}
		}

		return true;
	}

	/// <summary>
	/// Chooses a target among nearby floor balls, nearby pickups and the closest reachable ones,
	/// clears pushable enemies out of the way, moves toward where the target will be, and may slide
	/// onto it. With no target it falls back to team play, offence or defence.
	/// </summary>
	private void FindPickup(bool ignoreBall = false)
	{
		GameObject pickup = null;
		float pickupDist = float.MaxValue;
		Vector3 pickupVelocity = Vector3.zero;
		bool isBall = false;
		// Only balls[0]'s state gates the global search, but the loop then checks every ball.
		var balls = GameManager.gameManager.ballmanager.balls;

		//A ball lying near by
		if (!ignoreBall && nearBalls.Count > 0 && nearBalls[0].GetComponent<BallScript>().hitFloor)
		{
			// The bot's own ball counts as a target again 0.3 seconds after the throw.
			if (nearBalls[0].GetComponent<BallScript>().sender != playerMove || Time.time > lastBallShoot + 0.3f)
			{
				isBall = true;
				pickup = nearBalls[0];
				pickupVelocity = pickup.GetComponent<Rigidbody>().velocity;
				pickupVelocity.y = 0f;
				pickupDist = (transform.position - pickup.transform.position).sqrMagnitude;
			}
		}

		//A pickup near by
		if (difficulty.canPickupStunballs && nearPickups.Count > 0 && nearPickups[0])
		{
			// Fake pickups count only with canPickupFakeBall; the nearby pickup wins when it is
			// closer than the nearby ball.
			if (difficulty.canPickupFakeBall && nearPickups[0].fakeBall || !nearPickups[0].fakeBall)
			{
				if ((transform.position - nearPickups[0].transform.position).sqrMagnitude < pickupDist)
				{
					pickup = nearPickups[0].gameObject;
					pickupDist = (transform.position - pickup.transform.position).sqrMagnitude;
				}
			}
		}

		//Any ball on the floor that this AI is closest to
		if (!ignoreBall && !pickup && balls.Count > 0 && balls[0].GetComponent<BallScript>().hitFloor)
		{
			// Among floor balls this bot is closest to, the last in the list wins, not the nearest
			// one.
			if (balls[0].GetComponent<BallScript>().sender != playerMove || Time.time > lastBallShoot + 0.3f)
			{
				for (int i = 0; i < balls.Count; i++)
				{
					if (balls[i].GetComponent<BallScript>().hitFloor && CloserThanOtherPlayers(balls[i].transform))
					{
						isBall = true;
						pickup = balls[i];
						pickupVelocity = pickup.GetComponent<Rigidbody>().velocity;
						pickupVelocity.y = 0f;
						pickupDist = (transform.position - pickup.transform.position).sqrMagnitude;
					}
				}
			}
		}

		//Any pickup that this AI is closest to
		if (difficulty.canPickupStunballs && !pickup && BallGraphics.pickups.Count > 0)
		{
			// The same rule holds for pickups: the last qualifying pickup is chosen.
			for (int i = 0; i < BallGraphics.pickups.Count; i++)
			{
				if (BallGraphics.pickups[i])
				{
					if (difficulty.canPickupFakeBall && BallGraphics.pickups[i].fakeBall || !BallGraphics.pickups[i].fakeBall)
					{
						if (CloserThanOtherPlayers(BallGraphics.pickups[i].transform))
						{
							pickup = BallGraphics.pickups[i].gameObject;
							pickupDist = (transform.position - pickup.transform.position).sqrMagnitude;
						}
					}
				}
			}
		}

		// moveToPickup keeps the first choice even when the story checks below drop it.
		moveToPickup = pickup;

		if (pickup && isSinglePlayerStory)
		{
			// In story mode the target is dropped when another player is closer or the spot lies
			// in teammates[0]'s line of fire.
			if (!CloserThanOtherPlayers(pickup.transform) || !IsClearPosition(pickup.transform.position))
			{
				pickup = null;
			}
		}
		else if (pickup && difficulty.punchForBall)
		{
			//Push enemies that are in front of the pickup
			pickupDist = (transform.position - pickup.transform.position).sqrMagnitude;
			// An enemy closer to the target, not stunned or pushed, and within 20 degrees of the
			// bot's line to it, is pushed first, at most once per 0.3 seconds.
			for (int i = 0; i < GameManager.gameManager.Characters.Count; i++)
			{
				var character = GameManager.gameManager.Characters[i];
				if (character && !character.ragdoll && character != playerMove && character.playerTeam != playerMove.playerTeam)
				{
					if (pickupDist > (character.transform.position - pickup.transform.position).sqrMagnitude &&
					    !character.stunned && !character.pushed &&
					    Vector3.Angle(transform.position - pickup.transform.position,
						    character.transform.position - pickup.transform.position) < 20f &&
					    Time.time > lastPush + 0.3f)
					{
						PushTarget(character);
						return;
					}
				}
			}
		}

		if (pickup)
		{
			// If the target's position a fifth of a second ahead leaves the level, its velocity is
			// mirrored off the rim so the bot heads to the rebound point.
			if ((pickup.transform.position + pickupVelocity / 5f).sqrMagnitude > GameManager.gameManager.currentLevel.levelRadius)
			{
				//The ball will bounce off the edge
				Vector3 predicted = pickup.transform.position + pickupVelocity / 4f;
				// The rim normal is the flat outward direction of the point a quarter second
				// ahead.
				Vector2 normal = new Vector2(predicted.x, predicted.z).normalized;
				// ReflectVector keeps the speed along the rim and flips the part that points
				// outward.
				pickupVelocity = ReflectVector(new Vector2(pickupVelocity.x, pickupVelocity.z), normal);
				pickupDist = MoveToPosition(pickup.transform.position + pickupVelocity / 4f, 0.3f);
			}
			else
			{
				// The bot aims a quarter second ahead along the target's velocity.
				pickupDist = MoveToPosition(pickup.transform.position + pickupVelocity / 4f, 0.3f);
			}

			//Slide towards the pickup
			if (difficulty.dodgeForBall && Time.time > lastSlideforBall + 0.8f &&
			    Time.time > playerMove.pushedAround + playerMove.pushRecovery + 0.5f)
			{
				// Slides are tried only within 9 flat units, below a height of 4, at least 0.8
				// seconds after the last slide, and after a 0.5-second margin once push recovery
				// ends.
				if (Vector2.Distance(new Vector2(transform.position.x, transform.position.z),
					    new Vector2(pickup.transform.position.x, pickup.transform.position.z)) < 9f)
				{
					if (pickup.transform.position.y < 4f)
					{
						bool pathClear = true;
						// A failed roll still moves the timer, so the next try comes 0.4 seconds
						// later instead of 0.8.
						if (Random.Range(0f, 1f) < difficulty.dodgeForBallChance)
						{
							int layer = (1 << 9);
							RaycastHit hitInfo;
							Vector3 dir = GetDirection(pickup.transform.position);

							// A ray on layer 9, as long as the distance to the target, must not
							// hit before the target for the slide to go ahead.
							if (Physics.Raycast(transform.position, dir, out hitInfo, Mathf.Sqrt(pickupDist), layer))
							{
								if ((hitInfo.point - transform.position).sqrMagnitude < pickupDist)
								{
									pathClear = false;
								}
							}

							if (pathClear && IsDodgeSafe((pickup.transform.position - transform.position).normalized))
							{
								if (isBall)
								{
									DodgeForBall(pickup, true);
								}
								else
								{
									Vector3 toPickup = pickup.transform.position - transform.position;
									DodgeDirection(new Vector2(toPickup.x, toPickup.z));
								}

								lastSlideforBall = Time.time;
							}
						}
						else
						{
							lastSlideforBall = Time.time - 0.4f;
						}
					}
				}
			}

			// pickupDist now holds the distance returned by MoveToPosition, and under 0.3 units
			// the bot stops.
			if (pickupDist < 0.3f)
			{
				leftStick = Vector2.zero;
			}
		}
		else if (GameManager.gameManager.teamMode)
		{
			// In team mode with no target, the bot supports a ball-holding teammate first.
			PlayerMove ballHolder = null;
			for (int i = 0; i < teammates.Count; i++)
			{
				if (teammates[i] && !teammates[i].ragdoll && teammates[i].playerShoot.hasBall)
				{
					ballHolder = teammates[i];
				}
			}

			if (ballHolder)
			{
				PlayTeamOffensive(ballHolder);
			}
			else
			{
				// During challengeG09 in story mode, the bot plays team defence when no teammate
				// holds the ball.
				if (isSinglePlayerStory && challengeG09)
				{
					PlayTeamDefensive();
					return;
				}

				// An enemy with the ball means defence until defensiveTime passes the scaled
				// threshold, then offence; semi-stunned bots stay defensive.
				for (int i = 0; i < enemies.Count; i++)
				{
					if (enemies[i] && !enemies[i].ragdoll && enemies[i].playerShoot.hasBall)
					{
						ballHolder = enemies[i];
					}
				}

				if (ballHolder)
				{
					if (defensiveTime > defensiveThreshold * (1f + AIRandom * 0.5f) && !playerMove.semiStunned)
					{
						PlayOffensive();
					}
					else
					{
						PlayDefensive();
					}
				}
				else
				{
					// If no one holds a ball, the bot spreads out with no teammate to stay clear
					// of.
					PlayTeamOffensive(null);
				}
			}
		}
		else if (defensiveTime > defensiveThreshold * (1f + AIRandom * 0.5f) && !playerMove.semiStunned)
		{
			// The same defensive-time switch applies outside team mode.
			PlayOffensive();
		}
		else
		{
			PlayDefensive();
		}
	}

	private void Dead()
	{
		// During a round or outside story mode, a ragdolled bot holds the right trigger and now
		// and then picks a new random sideways stick value.
		if (GameManager.gameManager.roundEnded || isSinglePlayerStory)
		{
			return;
		}

		rightTrigger = 1f;

		// Nearby enemies push the next stick change 5 + AIRandom seconds out, using lastReaction
		// as the timer.
		if (nearEnemies.Count > 0)
		{
			lastReaction = Time.time + 5f + AIRandom;
		}

		// The stick changes once the scheduled time is within reactionWait; each change schedules
		// the next one about 5 seconds later.
		if (Time.time + difficulty.reactionWait > lastReaction)
		{
			// Random.Range with integer bounds gives -100 to 99, so the stick value ranges from
			// -1.0 to 0.99.
			leftStick.x = Random.Range(-100, 100) / 100f;
			lastReaction = Time.time + 5f + AIRandom;
		}
	}

	//In single player, checks that going to the position won't block the teammate's shot.
	private bool IsClearPosition(Vector3 position)
	{
		// Outside story mode every spot counts as clear.
		if (!isSinglePlayerStory)
		{
			return true;
		}

		// If teammates[0] has no ball, there is no line of fire to keep clear.
		if (!teammates[0].playerShoot.hasBall)
		{
			return true;
		}

		Vector3 toPosition = position - teammates[0].transform.position;
		float positionDist = toPosition.sqrMagnitude;

		foreach (var enemy in enemies)
		{
			if (!enemy.ragdoll)
			{
				Vector3 toEnemy = enemy.transform.position - teammates[0].transform.position;
				float enemyDist = toEnemy.sqrMagnitude;

				// A spot is unclear when an enemy farther than it lies within angleAvoid degrees
				// of the same line from teammates[0].
				if (Vector3.Angle(toPosition, toEnemy) < angleAvoid && enemyDist > positionDist)
				{
					return false;
				}
			}
		}

		return true;
	}

	private void StandStill()
	{
		leftStick = Vector2.zero;
		// Stands still and faces the level origin.
		rightStick = new Vector2(-transform.position.x, -transform.position.z);
	}
	
	/// <summary>
	/// Runs each tick while holding the ball: it may pass in story mode, picks a target, rolls the
	/// shot plan once per ball, then either aims and charges along a clear line or turns the shot
	/// around a blocker, moving if moveToShoot allows.
	/// </summary>
	private void ShootTarget(bool moveToShoot = true) {
		// A story pass needs an ordinary ball, a passable teammates[0], a released trigger, and no
		// shot plan rolled yet for this ball.
		if (SingleplayerPassMethod != SingleplayerPass.NEVER && isSinglePlayerStory && !playerMove.playerShoot.stunBall &&
		    CanPass(teammates[0]) && rightTrigger == 0 && !obtainedBall)
		{
			if (SingleplayerPassMethod == SingleplayerPass.ALWAYS || (SingleplayerPassMethod == SingleplayerPass.HALFNHALF &&
			                                                          Random.Range(0,2) == 0))
			{
				lastPass = Time.time;
				target = teammates[0];
				passBall = true;
				return;
			}
		}
		
		
		// A ragdolled target is dropped so a new one is chosen.
		if (target != null && target.playerMove && target.playerMove.ragdoll)
		{
			target = null;
		}
		
		if (target == null) {
			target = FindOpponent();
		}
		
		//No target found; shoot at random autoaimobj
		if (target == null && GameManager.gameManager.AutoAimObjects.Count > 0)
		{

			// With no player to shoot, the nearest active auto-aim object becomes the target.
			var ind = GetNearest(GameManager.gameManager.AutoAimObjects.Select(x => x.transform).ToList());
			if (ind >= 0)
			{
				target = GameManager.gameManager.AutoAimObjects[ind];
			}
		}
		
		if (target == null) {
			if (AIDebugState == AIDebug.ALL)
			{
				Debug.Log (playerMove.name + " No Shoot Target! " + Time.time);
			}

			// With nothing to shoot at, the bot wanders at 30% stick.
			RandomRunning();
			leftStick = leftStick * 0.3f;
			return;
		}
		
		//Only called once to set everything so it will always be somewhat unpredictable.
		float dist = (transform.position - target.transform.position).sqrMagnitude;
		// The setup below runs once per ball and fixes the plan, so each shot behaves a little
		// differently.
		if (!obtainedBall)
		{			
			rightBumber = false;
			rightTrigger = 0f;
			obtainedBall = true;
			shootingAroundCover = false;
			targetWasOutofSight = false;
			cannotShootMoveForward = false;
			shootPowerball = false;
			shootCurveBall = false;
			shootMovingAway = false;
			passBall = false;
			angleError = 0f;
			thrownBall = null;
			trickShot = false;
			thrownBallDir = Vector2.zero;
			rightTrigger = 0f;

			// Both re-evaluation timers start now; retargeting waits at least an extra 0.5
			// seconds.
			reEvaluatePass = Time.time;
			
			reEvaluateTarget = Time.time + 0.5f;

			// Power balls are planned only beyond about 10 units (squared 100 + 20 * AIRandom);
			// closer targets get a normal threshold.
			if (difficulty.canPowerball && Random.Range(0f, 1f) < difficulty.powerBallChance)
			{
				if (dist > 100f + 20f*AIRandom)
				{
					shootPowerThreshold = Random.Range(playerMove.playerShoot.powerShotThreshold,1.09f);
					shootPowerball = true;
				}
				else
				{
					// A lower threshold means releasing sooner on average.
					shootPowerThreshold = Random.Range(0.65f, 0.9f);
				}
			}
			else
			{
				//The lower, the faster the AI fires (on average).
				shootPowerThreshold = Random.Range(0.65f, 0.9f);
			}

			// Trick shots need a distance above about 18.7 units (squared 350 + 20 * AIRandom).
			if (difficulty.canTrickshot && Random.Range(0f, 1f) < difficulty.TrickshotChance)
			{
				if (dist > 350f + 20f*AIRandom)
				{
					trickShot = true;
				}
			}

			//Shooting curveball?
			if (shootPowerball && !trickShot && difficulty.canCurveBall && Random.Range(0f, 1f) < difficulty.curveBallChance) {
				// Only a power ball that is not a trick shot may be curved.
				shootCurveBall = true;
			}
			
			//Shooting back away?
			if (difficulty.canShootBackAway) {
				// The bot backs away on a won roll, or always when the target is within about 11.4
				// units (squared 130 + 20 * AIRandom).
				if (Random.Range(0f, 1f) < difficulty.shootBackAwayChance || dist < 130f + 20f*AIRandom) //Move back if target is close
				{
					shootMovingAway = true;
				}
			}

			if (difficulty.canShootRandom && Random.Range(0f, 1f) < difficulty.shootRandomChance) {
				// Aim error is a random size between the difficulty's minimum and maximum, with a
				// random sign.
				angleError = ((Random.Range(0, 2) == 0) ? 1 : -1) * Random.Range(difficulty.shootRandomMin, difficulty.shootRandomMax);
			}
			
			if (difficulty.canWaitToStartShoot && Random.Range(0f, 1f) < difficulty.waitToStartShootChance) {
				waitToShoot = Time.time + Random.Range(difficulty.waitToStartShootMin, difficulty.waitToStartShootMax);
			}

			// In team mode the bot may pass straight away instead, at most once per 4 + AIRandom
			// seconds.
			if (GameManager.gameManager.teamMode && ShouldPass(target) && Time.time > lastPass + 4f + AIRandom)
			{
				lastPass = Time.time;
				target = FindTeammate();
				passBall = true;
				return;
			}
		}

		
		
		//Check if shooting the ball is no problem
		
		bool shootClear = true;
		// teamHitInstead is set when a teammate blocks the line, but nothing below reads it.
		bool teamHitInstead = false;
		//Will hit something else out of the clear line of sight.
		Transform otherTarget = null;
		
		Vector3 targetDirection = GetDirection(target.transform.position);
		
		int layer = (1 << 18);
		
		Debug.DrawLine(transform.position, target.transform.position,playerMove.playerColor);
		
		RaycastHit hitInfo;

		// CharacterType.Ally makes teammates in the line count as blockers.
		if (!CanHit(playerMove, target.transform, out hitInfo, CharacterType.Ally))
		{
			
			trickShot = false;
			
			shootClear = false;
			targetWasOutofSight = true;
			
			// CanHit fills hitInfo whenever it returns false, so the blocker's transform is always
			// available here.
			otherTarget = hitInfo.collider.transform;
			
			if (GameManager.gameManager.teamMode)
			{
				if (hitInfo.collider && hitInfo.collider.gameObject.GetComponent<PlayerMove>())
				{
					var hitPlayer = hitInfo.collider.gameObject.GetComponent<PlayerMove>();

					if (teammates.Contains(hitPlayer))
					{
						teamHitInstead = true;
					}
				}
			}
			
		}

		//Look at the location of everyone between here and then plan the shot angle
		if (shootClear) {
			// With a clear line, the stick is zeroed and only the back-away or move-forward flags
			// move the bot.
			leftStick = Vector2.zero;
			
			// Backing away happens only if the target has not dropped out of sight during this
			// possession.
			if (shootMovingAway && !targetWasOutofSight) {
				MoveToPosition(FindOptimalPosition(target.transform), 0.5f);
			}
			
			if (cannotShootMoveForward) {
				MoveToPosition (target.transform.position, 0.5f);
			}
			
			// The planned aim error turns the aim direction about the vertical axis.
			Vector3 Direction = (Quaternion.Euler (new Vector3 (0, angleError, 0))) * GetDirection (target.transform.position);
			// An aimLerp below 1 turns the aim gradually; exactly 1 snaps it.
			if (difficulty.aimLerp != 1f) {
				rightStick = Vector2.Lerp (rightStick, new Vector2 (Direction.x, Direction.z).normalized, difficulty.aimLerp);
			} else {
				rightStick = new Vector2 (Direction.x, Direction.z).normalized;
			}
			
			// An AI teammate within 75 units along the shot line is told about the shot through
			// TeamMoveOutOfTheWay.
			if (GameManager.gameManager.teamMode &&
			         Physics.Raycast(transform.position + new Vector3(0,2,0), targetDirection, out hitInfo, 75f,(1 << 14)))
			{
				var player = hitInfo.collider.GetComponent<PlayerMove>();
				
				if (teammates.Contains(player) && player.IsAI)
				{
					player.AIscript.TeamMoveOutOfTheWay(playerMove);
				}	
			}
			
			// The trigger is held while power is below the threshold, or always for a trick shot,
			// and also while the facing is more than 20 degrees plus the aim error off the right
			// stick; otherwise it drops to 0.
			if (Time.time > waitToShoot) {
				//Shoot the ball if all conditions are oke
				if (playerMove.playerShoot.shootPower < shootPowerThreshold || trickShot) {
					rightTrigger = 1f;
				}
				else if (Vector2.Angle (rightStick, new Vector2 (transform.forward.x, transform.forward.z)) > 20f + Mathf.Abs (angleError)) {
					rightTrigger = 1f;
				} else {
					rightTrigger = 0f;
				}
			}
		}
		//When the player can curve the ball and there is cover in the way, curve the ball.
		else {
			// Blocked: the shot heading turns 30 degrees plus CurveAroundAngle away from the
			// blocker; a blocker 6 units away gives 39 degrees.
			leftStick = Vector2.zero;

			// Both vectors point from the target and the blocker back to the bot; the sign of the
			// angle between them sets the turn direction.
			var toTargetPos = transform.position - target.transform.position;
			var toOtherPos = transform.position - otherTarget.position;
			
			//Get the angle from the target to the static cover		
			float degreeAngle = PriritixMath.FullAngleV3 (toTargetPos, toOtherPos);
			
			//When the shot is directed to much towards the cover direct it away from the cover.
			if (degreeAngle < 0)
				degreeAngle = -30 - CurveAroundAngle((transform.position - otherTarget.position).magnitude);
			else
				degreeAngle = 30 + CurveAroundAngle((transform.position - otherTarget.position).magnitude);
			
			//Get the direction of the shot
			targetDirection = Quaternion.Euler (new Vector3 (0, degreeAngle, 0)) * targetDirection;
			

			// Curving around is tried only beyond about 24.5 units (squared 600) when the turned
			// heading is clear, and it stays on for the rest of the possession once started.
			if (difficulty.canCurveBall) {
				if (shootingAroundCover || 
				    (dist > 600f && !Physics.Raycast(transform.position + new Vector3(0,2,0), targetDirection, out hitInfo, 75f,layer)) )
				{ //To prevent random hits from the ball.
					// Latching this makes later ticks keep curving without repeating the raycast.
					shootingAroundCover = true;
					shootCurveBall = true;
					rightStick = new Vector2(targetDirection.x, targetDirection.z).normalized;
					
					if (Time.time > waitToShoot) {
						// Same release rule as the clear shot, but with a 10-degree facing
						// tolerance.
						if (playerMove.playerShoot.shootPower < shootPowerThreshold) {
							rightTrigger = 1f;
						}
						else if (Vector2.Angle (rightStick, new Vector2 (targetDirection.x, targetDirection.z)) > 10f) {
							rightTrigger = 1f;
						} else {
							rightTrigger = 0f;
						}

					} else {
							// Before the wait ends, the bot drifts to a good spot at 30% stick.
							if (moveToShoot)
							{
								MoveToPosition (FindOptimalPosition (target.transform), 0.5f);
								leftStick *= (0.3f);
							}
					}
					
					return;
				}
			}
			
			//Team pass for cant shoot
			if (GameManager.gameManager.teamMode && Time.time > reEvaluatePass + 0.4f + AIRandom * 0.1f)
			{
				// A stuck shot re-checks passing every 0.4 + 0.1 * AIRandom seconds, still capped
				// at one pass per 4 + AIRandom seconds.
				reEvaluatePass = Time.time;
				if (ShouldPass(target) && Time.time > lastPass + 4f + AIRandom && rightTrigger == 0)
				{
					waitToShoot = Time.time + 0.1f;
					lastPass = Time.time;
					target = FindTeammate();
					passBall = true;
					return;
				}
			}

			//Try to shoot at other players if it finds new ones
			if (Time.time > reEvaluateTarget + 0.3f + AIRandom*0.1f)
			{
				// Every 0.3 + 0.1 * AIRandom seconds, any visible opponent replaces the blocked
				// target; when none is found the old target stays.
				reEvaluateTarget = Time.time;
				var newEnemy = FindOpponent(true);

				if (newEnemy != null)
				{
					target = newEnemy;
				}
			}
			
			//Move towards target
			if (moveToShoot)
			{
				// Otherwise the bot closes in on the blocked target and keeps aiming straight at
				// it.
				MoveToPosition (target.transform.position, 0.1f);
			}
			
			targetDirection = GetDirection (target.transform.position);
			
			if (difficulty.aimLerp != 1f) {
				rightStick = Vector2.Lerp (rightStick, new Vector2 (targetDirection.x, targetDirection.z).normalized, difficulty.aimLerp);
			}
			else
			{
				rightStick = new Vector2 (targetDirection.x, targetDirection.z).normalized;
			}
		}

	}

	//If the AI so pass the ball this function will be called.
	public PlayerMove FindTeammate()
	{
		// Returns the last standing teammate in the character list, or null when there is none.
		PlayerMove teamtarget = null;

		for (int i = 0; i < GameManager.gameManager.Characters.Count; i++)
		{
			if (GameManager.gameManager.Characters[i] && GameManager.gameManager.Characters[i] != playerMove &&
			    !GameManager.gameManager.Characters[i].ragdoll &&
			    GameManager.gameManager.Characters[i].playerTeam == playerMove.playerTeam)
			{
				teamtarget = GameManager.gameManager.Characters[i];
			}
		}

		return teamtarget;
	}


	//Logic where the AI will decide to pass
	private bool ShouldPass(AutoAimable _target)
	{
		// Stun balls and a held trigger both rule out passing.
		if (playerMove.playerShoot.stunBall)
		{
			return false;
		}
		
		if (rightTrigger == 1)
		{
			return false;
		}
		
		// Passing is considered only when the target cannot be hit directly.
		if (_target == null || !CanHit(playerMove,_target.transform ,CharacterType.Ally ))
		{
			PlayerMove teamtarget = null;

			teamtarget = FindTeammate();

				
			if (teamtarget)
			{
				// A teammate within about 11 units (squared 120 + 20 * AIRandom) is too close to
				// pass to.
				if ((teamtarget.transform.position - playerMove.transform.position).sqrMagnitude < 120 + 20 * AIRandom)
				{
					return false;
				}
					
				// The teammate must be able to receive, and must have a clear line to the target
				// themselves.
				if (!CanPass(teamtarget))
				{
					return false;
				}
				if (!CanHit(teamtarget, _target.transform, CharacterType.Ally))
				{
					return false;
				}
			}
			else
			{
				return false;
			}
					
			return true;	
		}

		return false;
	}

	
	private void PassBall()
	{
		
		// The target falls back to a teammate when it is missing or is not a player.
		if (target == null || !target.playerMove)
		{
			target = FindTeammate();
		}

		// A back-away plan keeps the bot moving to a good spot while passing; otherwise it stands.
		if (shootMovingAway && target != null)
		{
			MoveToPosition(FindOptimalPosition(target.transform), 0.5f);
		}
		else
		{
			leftStick = Vector2.zero;
		}

		if (target != null)
		{
			// When the pass is possible, or forced by storyPassNoMatterWhat, the bot aims at the
			// teammate and returns; otherwise the pass is cancelled below.
			if (CanPass(target.playerMove) || storyPassNoMatterWhat)
			{
				Vector3 targetDirection = GetDirection(target.transform.position);

				if (difficulty.aimLerp != 1f && !isSinglePlayerStory)
				{
					// Outside story mode, the aim turns faster than for shots.
					float aimLerp = Mathf.Clamp01(difficulty.aimLerp * passLerpFactor);
					rightStick = Vector2.Lerp(rightStick, new Vector2(targetDirection.x, targetDirection.z).normalized,
						aimLerp);
				}
				else
				{
					rightStick = new Vector2(targetDirection.x, targetDirection.z).normalized;
				}

				if (Time.time > waitToShoot)
				{
					// Once the bot faces within 20 degrees of the teammate, the bumper is pressed
					// and then released 0.4 + 0.1 * AIRandom seconds later, so it pulses.
					if (Vector2.Angle(new Vector2(playerMove.playerDirection.x, playerMove.playerDirection.z),
						    new Vector2(targetDirection.x, targetDirection.z)) < 20f)
					{
						if (!rightBumber)
						{
							rightBumber = true;
							passPress = Time.time;
						}

						if (rightBumber && Time.time > passPress + 0.4f + AIRandom * 0.1f)
						{
							rightBumber = false;
						}
					}
				}

				return;
			}
		}

		// Reaching here cancels the pass, and the next tick goes back to ShootTarget.
		passBall = false;
		rightBumber = false;
	}

	private bool CanPass(PlayerMove teamTarget)
	{
		PlayerMove playerTarget = teamTarget as PlayerMove;
					
		// Stunned or ragdolled teammates cannot receive.
		if (playerTarget.stunned || playerTarget.ragdoll)
		{
			return false;
		}
					
		// A teammate already holding a ball, or a stun ball, cannot receive either.
		if(playerTarget.playerShoot.hasBall || playerTarget.playerShoot.stunBall)
		{
			return false;
		}

		// Enemies in the line block a pass, but other teammates do not.
		return CanHit(playerMove, teamTarget.transform, CharacterType.Enemy);

	}

	/// <summary>
	/// Sweeps a 1.5-unit sphere from fromPlayer 2 units up toward toTarget, over at most 75 units.
	/// It returns false, with hit set, on the first wall, bot cover or chosen player type met
	/// before the target.
	/// </summary>
	private bool CanHit(PlayerMove fromPlayer, Transform toTarget, out RaycastHit hit, CharacterType characterTypeAvoid = CharacterType.None)
	{
		hit = new RaycastHit();
		// The mask starts at 0 and gains layer 18 only for player targets and layer 14 only when a
		// character type is to be avoided.
		int layer = 0;
		
		// For a non-player target with None, the mask stays empty, so this returns true.
		if (toTarget.tag == "Player")
		{
			layer = (1 << 18);
		}
		
		if (characterTypeAvoid != CharacterType.None)
		{
			layer += (1 << 14);
		}
		
		// The squared flat distance to the target is the cut-off for blockers.
		Vector3 distance = toTarget.position - fromPlayer.transform.position;
		distance.y = 0;
		float distanceToTeamTarg = distance.sqrMagnitude;
		
		bool ret = true;
		var info = Physics.SphereCastAll(fromPlayer.transform.position +new Vector3(0,2,0), 1.5f, distance, 75f, layer);
		
		if (info.Length > 0) {
			foreach (var info2 in info) {
				
				// The target and the shooter never block.
				if (info2.transform.Equals(toTarget) || info2.transform.Equals(fromPlayer.transform)) {
					continue;
				}
				
				bool overwrite = false;
						
				// overwrite marks a player of the kind to be avoided.
				if (info2.collider.tag == "Player") {
					PlayerMove charac = info2.collider.GetComponent<PlayerMove>();
					switch (characterTypeAvoid) {
						case CharacterType.None:
							overwrite = false;
							break;
						case CharacterType.Enemy:
							overwrite = (charac.playerTeam != fromPlayer.playerTeam);	
							break;
						case CharacterType.Ally:
							overwrite = (charac.playerTeam == fromPlayer.playerTeam);		
							break;
						case CharacterType.All:
							overwrite = true;
							break;
						default:
							throw new ArgumentOutOfRangeException();
					}
				}
				
				// Only hits closer than the target count, so objects behind it never block.
				if ((info2.point - fromPlayer.transform.position).sqrMagnitude < distanceToTeamTarg) {
					if (info2.collider.CompareTag("Cover") && info2.collider.gameObject.GetComponent<PathAvoid>().botCover || (info2.collider.CompareTag ("Wall") || overwrite)) {
						hit = info2;
						return false;
					}
				}
			}
		}
		
		return ret;
	}

	/// <summary>
	/// Same check as the overload above, for callers that do not need the hit.
	/// </summary>
	private bool CanHit(PlayerMove fromPlayer, Transform toTarget, CharacterType characterTypeAvoid = CharacterType.None)
	{
		RaycastHit hit;
		return CanHit(fromPlayer, toTarget, out hit, characterTypeAvoid);
	}
	
	//If the AI is near the ball, the player has te ball, the AI is shooting a power ball and the ball is curveble, then curve it.
	private void CurveBall() {

		// Curving requires canCurveBall, a live ball and target, no trick shot, and a curve
		// planned for this shot.
		if (difficulty.canCurveBall && thrownBall && thrownBallTarget && !trickShot && shootCurveBall) {
			
			
			//Check if ball can be curved
			if (thrownBall.GetComponent<BallScript>().curveBall) {
				// The launch direction is read once per throw and reused for each steering input.
				if (thrownBallDir == Vector2.zero) {
					thrownBallDir = new Vector2(thrownBall.GetComponent<BallScript>().shootDirection.x,thrownBall.GetComponent<BallScript>().shootDirection.z);
				}
				
				// The error is the flat angle between where the ball is moving and where the
				// target is.
				Vector3 targetdirection = thrownBallTarget.transform.position - thrownBall.transform.position;	
				Vector2 direction = new Vector2(targetdirection.x, targetdirection.z);
				
				Vector2 ballmovedir = new Vector2(thrownBall.GetComponent<Rigidbody>().velocity.x,thrownBall.GetComponent<Rigidbody>().velocity.z);

				//Find the angle error
				float angleError = Vector2.Angle(direction , ballmovedir);
					
				// The cross product's z sign gives the angle a direction, so curving works both
				// ways.
				Vector3 a = Vector3.Cross (direction, ballmovedir);
								
				if (a.z > 0) {
					angleError = -angleError;
				}
				
				// Converted to radians; 0.25 rad is about 14.3 degrees, and smaller errors get no
				// steering.
				float oldAng = (angleError / 180) * Mathf.PI;
				//Has to curve the ball
				if (oldAng > 0.25f) {
	
					// Steering uses the launch direction turned 90 degrees, one way or the other
					// by error sign.
					rightStick = -new Vector2(thrownBallDir.y, -thrownBallDir.x);
				}
				else if (oldAng < -0.25f) {
					rightStick = new Vector2(thrownBallDir.y, -thrownBallDir.x);
				} 
				return;
			}
			else {
				// cancel, otherwise AI will not redirect next time
				thrownBall = null;
				thrownBallTarget = null;
				thrownBallDir = Vector2.zero;
			}
		}
	}
	
	/// <summary>
	/// Flat unit direction from this bot to position; a position straight above or below gives
	/// zero.
	/// </summary>
	private Vector3 GetDirection (Vector3 position) {

		Vector3 output = position - transform.position;
		output.y = 0;
		return output.normalized;
	}

	/// <summary>
	/// Same as GetDirection, as a 2D stick value.
	/// </summary>
	public Vector2 GetDirection2D(Vector3 position)
	{
		Vector3 direction = position - transform.position;
		direction.y = 0;
		direction.Normalize ();
		
		return new Vector2(direction.x,direction.z);
	}
	
	/// <summary>
	/// Picks an opponent in order: vendetta target, then the top scorer, then a hiding player, then
	/// nearby enemies, then any enemy. With mustBeAbleToSee set, every choice must pass
	/// CanSeeTarget.
	/// </summary>
	public PlayerMove FindOpponent(bool mustBeAbleToSee = false) {
		PlayerMove enemy = null;
		
		// With a vendetta, the points and hiding rolls are skipped, even if lastHitPlayer does not
		// qualify.
		if (hasVendetta)
		{
			if (lastHitPlayer && !lastHitPlayer.ragdoll && lastHitPlayer.playerTeam != playerMove.playerTeam)
			{
				if(!mustBeAbleToSee || ( mustBeAbleToSee && CanSeeTarget(lastHitPlayer.transform)))
				{
					enemy = lastHitPlayer;
					return enemy;
				}
			}
		}
		else
		{
			//Chance the other ai's dont have a vendetta against each other.
			
			//Go for players with many points
			float goForMostPoints = 0.5f + (AIDifficultyManager.instance.IsAtMatchPoint() ? 0.3f : 0);
			// The top scorer is tried with chance 0.5, rising to 0.8 at match point.
			if (Random.Range(0f, 1f) < goForMostPoints)
			{
				enemy = AIDifficultyManager.instance.GetMostPointsPlayer();
				
				if (enemy && enemy != playerMove && enemy.playerTeam != playerMove.playerTeam)
				{
					if(!mustBeAbleToSee || ( mustBeAbleToSee && CanSeeTarget(enemy.transform)))
					{
						return enemy;
					}
				}

				enemy = null;
			}
			
			//Go for hiding players
			if (Random.Range(0f, 1f) < 0.5f)
			{
				// A hiding player is tried with chance 0.5, checked after the top scorer.
				enemy = AIDifficultyManager.instance.GetHidingPlayer();
				
				if (enemy && enemy != playerMove && enemy.playerTeam != playerMove.playerTeam)
				{
					if(!mustBeAbleToSee || ( mustBeAbleToSee && CanSeeTarget(enemy.transform)))
					{
						return enemy;	
					}
				}

				enemy = null;
			}
		}

		//Attack nearby enemies
		for (int i = 0; i < nearEnemies.Count; i++) {
			// Among nearby enemies, the last qualifying one is kept, unless goForWeak returns the
			// first semi-stunned one straight away.
			if (nearEnemies[i] && !nearEnemies[i].ragdoll && nearEnemies[i].playerTeam != playerMove.playerTeam) {
				
				if(!mustBeAbleToSee || ( mustBeAbleToSee && CanSeeTarget(nearEnemies[i].transform))) {
					enemy = nearEnemies[i];
					if (difficulty.goForWeak && nearEnemies[i].semiStunned) {
						enemy = nearEnemies [i];
						return enemy;
					}
				}
			}
		}

		// The full enemy list is searched only when no nearby enemy qualified.
		if (enemy == null) {
			for (int i = 0; i < enemies.Count; i++) {
				if (enemies[i] && !enemies[i].ragdoll && enemies[i].playerTeam != playerMove.playerTeam ) {
					if(!mustBeAbleToSee || ( mustBeAbleToSee && CanSeeTarget(enemies[i].transform))) {
						enemy = enemies[i];
						if (difficulty.goForWeak && enemies[i].semiStunned) {
							enemy = enemies [i];
							return enemy;
						}
					}
				}
			}
		}
		
		return enemy;
	}
	
	/// <summary>
	/// A ray 2 units up on layer 18 over 75 units; vision is blocked only by bot cover or a wall
	/// closer than the target.
	/// </summary>
	private bool CanSeeTarget(Transform _target)
	{
		int layer = (1 << 18);
		RaycastHit hit;
		
		var distToTargetSqr = (transform.position - _target.position).sqrMagnitude;
		var dirToTarget = GetDirection (_target.position);
				
		if (Physics.Raycast (transform.position + new Vector3(0,2,0), dirToTarget, out hit,75f,layer)) {
			if ((hit.point - transform.position).sqrMagnitude < distToTargetSqr &&
			    (hit.collider.CompareTag("Cover") && hit.collider.gameObject.GetComponent<PathAvoid>().botCover ||
			    (hit.collider.CompareTag ("Wall")))) {
				return false; 
			}
		}
		return true;
	}
	
	void DEBUGFollowObj()
	{
		MoveToPosition (GameManager.gameManager.AIMOVETO.transform.position, 0.3f);
	}
	
	void DEBUGRunInCircle()
	{
		// The circle radius is kept at 22 units or more.
		if (currentRandomPosition.magnitude < 20) {
			currentRandomPosition = currentRandomPosition.normalized*22;
		}
		
		// On arrival the waypoint turns 30 degrees about the origin, giving 12 waypoints per lap.
		if (MoveToPosition (currentRandomPosition, 0.3f) < 0.8f) {
			currentRandomPosition = Quaternion.Euler(new Vector3(0,30f, 0)) * currentRandomPosition;
		}
	}
	
	/// <summary>
	/// Sorts entering objects into the near lists by tag; duplicates are skipped.
	/// </summary>
	void OnTriggerEnter(Collider other) {
		if (other.gameObject.CompareTag("Ball")) {
			
			if (!nearBalls.Contains(other.gameObject)) {
				nearBalls.Add(other.gameObject);
			}
			
			
			// A flying ball thrown by another bot, heading within 30 degrees of this bot, triggers
			// GetShootAt at once, without waiting for React's interval.
			if (currentAIMindset != AIMindset.MovetoStartPos && !other.gameObject.GetComponent<BallScript>().hitFloor && other.gameObject.GetComponent<BallScript>().sender != null && other.gameObject.GetComponent<BallScript>().sender.AIscript != this) {
				//Check where the ball is going
				BallScript ball = other.gameObject.GetComponent<BallScript>();
				var vel = ball._rigidbody.velocity; vel.y = 0f;
				if (Vector3.Angle(vel, transform.position - ball._transform.position) < 30f) { 
					GetShootAt(other.gameObject);
				}
			}
			
		} else if (other.gameObject.CompareTag("Pickup")) {
			if (!nearPickups.Contains(other.gameObject.GetComponent<BallGraphics>())) {
				nearPickups.Add(other.gameObject.GetComponent<BallGraphics>());
			}
			
		} else if (other.gameObject.CompareTag("Player") && other.gameObject.GetComponent<PlayerMove>() != playerMove) {
			var player = other.gameObject.GetComponent<PlayerMove>(); 	

			// Only standing enemies that are not story-invulnerable are added; ragdolled ones are
			// also pruned each tick.
			if (!nearEnemies.Contains(player) && !player.ragdoll && player.playerTeam != playerMove.playerTeam && !player.storyInvulnerable) {			
				nearEnemies.Add(player);
			}
			
		} else if (other.gameObject.CompareTag("ChallengeAI")) {
			// With ignorePlayerEvent, hazards are not tracked at all.
			if (!ignorePlayerEvent)
			{
				var challengeai = other.gameObject.GetComponent<PlayerEventAI>();
				if (!nearChallenges.Contains(challengeai)) {			
					nearChallenges.Add(challengeai);
				}
				
				// A hazard marked botPushInto also becomes a push-into candidate.
				if (challengeai.pathAvoid && challengeai.pathAvoid.botPushInto && !nearPushInto.Contains (challengeai.pathAvoid)) {
					nearPushInto.Add (challengeai.pathAvoid);
				}
			}
		} else if (other.gameObject.CompareTag("Cover")) {


			PathAvoid cover = other.gameObject.GetComponent<PathAvoid>();
			
			// Cover beyond 23 units from the origin is not recorded.
			if (!nearCover.Contains(cover)) {
				
				//If the cover is close enough so the AI can just shoot it
				if (cover.transform.position.sqrMagnitude < coverMaxDistanceSqr) {
					nearCover.Add(cover);
				}
			}
		} else if (other.gameObject.CompareTag("PushIntoAI")) {
			PathAvoid cover = other.gameObject.GetComponent<PathAvoid>();
			if (cover.botPushInto && !nearPushInto.Contains(cover)) {
				nearPushInto.Add(cover);
			}
		}	
	}

	/// <summary>
	/// Removes leaving objects from the matching lists; nothing happens if they were never
	/// recorded.
	/// </summary>
	void OnTriggerExit(Collider other) {
		if (other.gameObject.CompareTag("Ball")) {
			if (nearBalls.Contains(other.gameObject)) {
				nearBalls.Remove(other.gameObject);
			}
		} else if (other.gameObject.CompareTag("Player")) {
			if (nearEnemies.Contains(other.gameObject.GetComponent<PlayerMove>())) {
				nearEnemies.Remove(other.gameObject.GetComponent<PlayerMove>());
			}
		} else if (other.gameObject.CompareTag("ChallengeAI")) {
			var challengeai = other.gameObject.GetComponent<PlayerEventAI>();
			if (nearChallenges.Contains(challengeai)) {
				nearChallenges.Remove (challengeai);
			}
			if (challengeai.pathAvoid && challengeai.pathAvoid.botPushInto && nearPushInto.Contains(challengeai.pathAvoid)) {
				nearPushInto.Remove (challengeai.pathAvoid);
			}
		} else if (other.gameObject.CompareTag("Cover")) {
			if (nearCover.Contains(other.gameObject.GetComponent<PathAvoid>())) {
				nearCover.Remove(other.gameObject.GetComponent<PathAvoid>());
			}
		} else if (other.gameObject.CompareTag("Pickup")) {
			if (nearPickups.Contains(other.gameObject.GetComponent<BallGraphics>())) {
				nearPickups.Remove(other.gameObject.GetComponent<BallGraphics>());
			}
		} else if (other.gameObject.CompareTag("PushIntoAI") && nearPushInto.Contains(other.gameObject.GetComponent<PathAvoid>())) {
			nearPushInto.Remove(other.gameObject.GetComponent<PathAvoid>());
		}
	}
	
	/// <summary>
	/// Turns the player-to-object line by 90 degrees and measures the signed angle to the object
	/// from this bot; a negative angle returns true. Callers use it to tell which side of the
	/// object this bot is on compared with the player.
	/// </summary>
	bool IsOnSameSide(Vector3 objectPos, Vector3 player) {
		// Flat vector from the player to the object.
		Vector2 posDirct = new Vector2(objectPos.x - player.x, objectPos.z - player.z);
		// Swapping the components and negating one turns the vector by 90 degrees.
		posDirct = new Vector2(posDirct.y, -posDirct.x);
		
		var ang = PriritixMath.FullAngle(new Vector2(objectPos.x - transform.position.x, objectPos.z - transform.position.z),posDirct);
		
		if (AIDebugState == AIDebug.ALL) {
			Debug.DrawRay(objectPos - new Vector3(posDirct.x, 0, posDirct.y) * 5, new Vector3(posDirct.x, 0, posDirct.y) * 10, playerMove.playerColor);
		}
		
		if (ang < 0)
		{
			return true;
		}
		
		return false;
	}
	
	/// <summary>
	/// Mirrors a flat vector across a line with the given normal: v = (3, 1) and n = (1, 0) give
	/// (-3, 1).
	/// </summary>
	Vector3 ReflectVector(Vector2 vector, Vector2 normal) {
		// Projection onto the normal, which is divided by the normal's squared length, so n need
		// not be unit length.
		Vector2 proj_vector_normal = (Vector2.Dot(vector,normal)/(Vector2.Dot(normal,normal))) * normal;
		Vector2 proj_vector_onto_normal = vector - proj_vector_normal;
		Vector2 res = proj_vector_onto_normal - proj_vector_normal;
		
		return new Vector3 (res.x, 0, res.y);
	}
	
	//Gets the nearest transforms.
	private int GetNearest(List<Transform> objects) {
		
		// Returns the index of the nearest active transform, or -1 when the list is empty or
		// nothing active lies within sqrt(99999) ≈ 316 units.
		if (objects.Count == 0)
		{
			return -1;
		}

		Transform nearest;
		float minDist = 99999;

		int nearestInd = -1;
		
		//Search in range
		for(int i = 0; i < objects.Count;i++)
		{
			float dist = (transform.position - objects[i].position).sqrMagnitude;
			if(dist < minDist && objects[i].gameObject.activeInHierarchy) {
				nearest = objects[i];
				minDist = dist;
				nearestInd = i;
			}
		}

		return nearestInd;
	}

	/// <summary>
	/// Editor-only markers over everything in the near lists; the heights are offset by playerIndex
	/// so bots' markers do not overlap.
	/// </summary>
	private void OnDrawGizmos() {

		if (GameManager.gameManager && GameManager.gameManager.AIdebugMode && playerMove)
		{
			Gizmos.color = playerMove.playerColor;
			for (int i = 0; i < nearEnemies.Count; i++)
			{
				Gizmos.DrawSphere(nearEnemies[i].transform.position + new Vector3(0,5f + (playerMove.playerIndex * 1.1f),0), 0.5f);
			}
	
			for (int i = 0; i < nearBalls.Count; i++)
			{
				Gizmos.DrawSphere(nearBalls[i].transform.position + new Vector3(0,1f + (playerMove.playerIndex * 0.5f),0), 0.2f);
			}
	
			for (int i = 0; i < nearCover.Count; i++)
			{
				if (nearCover[i])
				{
					Gizmos.DrawSphere(nearCover[i].transform.position + new Vector3(0,2f + (playerMove.playerIndex * 0.5f),0), 0.2f);
				}
			}
	
			for (int i = 0; i < nearPickups.Count; i++)
			{
				if (nearPickups[i])
				{
					Gizmos.DrawSphere(nearPickups[i].transform.position + new Vector3(0,2f + (playerMove.playerIndex * 0.5f),0), 0.2f);
				}
			}

			for (int i = 0; i < nearChallenges.Count; i++)
			{
				if (nearChallenges[i])
				{
					Gizmos.DrawSphere(nearChallenges[i].transform.position + new Vector3(0,5f + (playerMove.playerIndex * 1.1f),0), 0.5f);
				}
			}
		}


		Gizmos.color = Color.gray;
	}


	//------------------------------------------------SINGLE PLAYER STORY---------------------------


	private void SBeachtoy()
	{
		//If it has the ball, just move the ball away and shoot at the Watermelon guy
		if (playerMove.playerShoot.hasBall)
		{
			//If can see target
			if (target != null && target.exists)
			{
				//If the target has not drowned
				if (target.transform.position.sqrMagnitude < GameManager.gameManager.currentLevel.levelRadius)
				{
					// A live target inside the level is shot at without any further checks.
					ShootTarget(true);
					return;
				}
			}

			// Otherwise the bot lets go, drops the target and carries the ball to (10, 0, ±5),
			// with z opposite in sign to the player's z.
			rightTrigger = 0;
			target = null;

			//Move it far away
			MoveToPosition(new Vector3(10f, 0, (GameManager.gameManager.singlePlayerPlayer.transform.position.z < 0 ? 5 : -5)),
				2f);
		}
		else
		{
			// A remembered pickup is followed only while its z has the same sign as sBeachTurf.
			if (sBeachPickup && sBeachPickup.gameObject.activeInHierarchy)
			{
				//If the pos is valid
				if (sBeachPickup.transform.position.z * sBeachTurf > 0)
				{
					MoveToPosition(sBeachPickup.position, 0.1f);
					return;
				}
			}

			//If there is a pickup near find it
			if (nearPickups.Count > 0)
			{
				// Otherwise the nearest nearby pickup is remembered and followed; if none are
				// nearby or active, FindPickup takes over.
				var ind = GetNearest(nearPickups.Select(x => x.transform).ToList());
				if (ind >= 0)
				{
					sBeachPickup = nearPickups[ind].transform;
					MoveToPosition(sBeachPickup.position, 0.1f);
				}
				else
				{
					FindPickup();
				}
			}
			else
			{
				FindPickup();
			}
		}
	}

	/// <summary>
	/// Only the sign of this value is used, as the side of z this bot may take pickups from.
	/// </summary>
	public float sBeachTurf;
	private Transform sBeachPickup;
	
	private ChallengeG03Bus challengeG03;
	private bool doingSBusManeuver = false;
	private Vector3 sBusManeuverTarget = Vector3.zero;
	public bool hasPushedCrate;
	private bool pushingCrate;
	
	/// <summary>
	/// Works through the challengeG03 phases set by the hit count against breakeDown1, breakeDown2
	/// and maxHits; in each phase it moves to phase positions, gathers rocks or shoots, and can
	/// mirror its z to cross sides.
	/// </summary>
	private void SBus()
	{
		// The challenge component is looked up once from the current challenge; without one, the
		// bot does nothing this tick.
		if (!challengeG03)
		{
			if (GameManager.gameManager.challengeManager.currentChallenge)
			{
				challengeG03 = GameManager.gameManager.challengeManager.currentChallenge.GetComponent<ChallengeG03Bus>();
			}
			else
			{
				return;
			}
		}

		// Any missing, vanished or player target is replaced by the challenge's auto-aim object.
		if (target== null || !target.exists || target.playerMove)
		{
			target = challengeG03.singlePlayerAutoAimObj;
		}
		
		if (doingSBusManeuver)
		{
			// A crossing ends on reaching the mirrored point within 2 units, or when a reaction
			// takes over.
			if ((playerMove.transform.position - sBusManeuverTarget).sqrMagnitude < 4f || currentAIReaction != AIReaction.Null)
			{
				doingSBusManeuver = false;
			}
			else
			{
				MoveToPosition(sBusManeuverTarget, 1f);
			}
			
			return;
		}
		
		//If has ball
		if (playerMove.playerShoot.hasBall)
		{
			//If it is in the first phase
			int random = challengeG03.hits < challengeG03.maxHits - 3 ? 2000 : 0;
			// In the first phase, the bot first gets to between sqrt(50) ≈ 7.1 and sqrt(101) ≈ 10
			// units from the origin, 9 units out along its direction, aiming at the target.
			if (challengeG03.hits < challengeG03.breakeDown1)
			{
				if (playerMove.transform.position.sqrMagnitude > 101 || playerMove.transform.position.sqrMagnitude < 50)
				{
					MoveToPosition(playerMove.transform.position.normalized*9, 1f);
					rightStick = GetDirection2D(target.transform.position);
					return;
				}
			}
			
			//If it is in the second
			if (challengeG03.hits >= challengeG03.breakeDown1 && challengeG03.hits < challengeG03.breakeDown2)
			{				
				// In the second phase, a bot within 15.5 units of z = 0 moves to z = ±19.5 on its
				// own side, or to z = -19.5 if the target has left the level.
				if (Mathf.Abs(playerMove.transform.position.z) < 15.5f)
				{
					if (target.transform.position.sqrMagnitude < GameManager.gameManager.currentLevel.levelRadius)
					{
						Vector3 newPos = Vector3.zero;
						newPos.z = 19.5f*Mathf.Sign(playerMove.transform.position.z);
						
						MoveToPosition(newPos, 3f);
						rightStick = GetDirection2D(target.transform.position);
					}
					else
					{
						MoveToPosition(Vector3.back*19.5f, 1f);
					}
					return;
				}
			}
			
			// In the last phase, the bot follows 10 units behind the target's facing.
			if (challengeG03.hits >= challengeG03.breakeDown2 && challengeG03.hits < challengeG03.maxHits && target != null && target.exists)
			{
				if (target.transform.position.sqrMagnitude < GameManager.gameManager.currentLevel.levelRadius)
				{
					var dist = MoveToPosition(target.transform.position + target.transform.forward*-10,
						1f);
					
					// random is 2000 while hits are below maxHits - 3, so any returned distance
					// below that presses the trigger; at 0 no distance qualifies, because
					// distances are never negative.
					if (dist < random)
					{
						rightTrigger = 1;
					}

					if (rightTrigger == 1)
					{
						rightStick = GetDirection2D(target.transform.position);
					}
				}
				else
				{
					MoveToPosition(Vector3.back*19.5f, 1f);
				}
			}
			else if (challengeG03.hits >= challengeG03.maxHits)
			{
				// Once hits reach maxHits, the bot stands still facing the origin.
				leftStick = Vector2.zero;
				StandStill();
			}
			else
			{

				ShootTarget(false);
			}
		}
		else
		{
			rightTrigger = 0;
			// Without the ball, the same last-phase and finished checks come first.
			if (challengeG03.hits >= challengeG03.breakeDown2 &&
					 challengeG03.hits < challengeG03.maxHits && target != null && target.exists)
			{
				if (target.transform.position.sqrMagnitude < GameManager.gameManager.currentLevel.levelRadius)
				{
					MoveToPosition(target.transform.position + target.transform.forward*-10,
						1f);
				}
				else
				{
					MoveToPosition(Vector3.back*19.5f, 1f);
				}
			}
			else if (challengeG03.hits >= challengeG03.maxHits)
			{
				leftStick = Vector2.zero;
				StandStill();
			}
			//When there are rocks at random locations, try to find rocks.
			else if (challengeG03.hits >= challengeG03.breakeDown1 && challengeG03.hits < challengeG03.breakeDown2)
			{
				// In the second phase, the bot first takes any rock more than 6 units out on its
				// own z side.
				if (target.transform.position.sqrMagnitude < GameManager.gameManager.currentLevel.levelRadius)
				{
					bool foundRock = false;
					foreach (var rock in challengeG03.rockList)
					{
						float sign = Mathf.Sign((playerMove.transform.position.z));

						if (rock)
						{
							if (sign*rock.transform.position.z > 6)
							{
								MoveToPosition(rock.transform.position, 0.1f);
								foundRock = true;
								break;
							}
						}
					}

					if (!foundRock)
					{
						// The three checks compare the target's x with this bot's x, the sign of
						// autoAimDirection.x against the sign of position x, and the distance from
						// x = 0.
						bool nearPickUp = target != null && target.exists && target.transform.position.x*playerMove.transform.position.x > 0;
						bool playerTargetMoving = target != null && target.exists && !(Mathf.Sign(target.autoAimDirection.x) == Mathf.Sign(target.transform.position.x));
						bool closerToBus = target != null && target.exists && Mathf.Abs(target.transform.position.x) < Mathf.Abs(playerMove.transform.position.x);
						bool isEasy = GameManager.gameManager.storyDifficulty == BaseChallenge.ChallengeDifficulty.CASUAL;

						if (isEasy)
						{
							// On CASUAL story difficulty, all three checks are inverted.
							nearPickUp = !nearPickUp;
							playerTargetMoving = !playerTargetMoving;
							closerToBus = !closerToBus;
						}

						if (nearPickUp && playerTargetMoving && closerToBus)
						{
							// When all three hold, the bot crosses to its mirrored z position and
							// keeps that goal until it arrives.
							doingSBusManeuver = true;
							sBusManeuverTarget = playerMove.transform.position;
							sBusManeuverTarget.z = -sBusManeuverTarget.z;
							MoveToPosition(sBusManeuverTarget, 1f);
						}
						else
						{
							// Otherwise it waits at (±3, 0, ±22.5) on its own side, aiming at the
							// target.
							Vector3 newPos = Vector3.zero;
							newPos.z = 22.5f*Mathf.Sign(playerMove.transform.position.z);
							newPos.x = 3f*Mathf.Sign(playerMove.transform.position.x);
							MoveToPosition(newPos, 3f);
							rightStick = GetDirection2D(target.transform.position);
						}
					}
				}
				else
				{
					MoveToPosition(Vector3.back*19.5f, 1f);
				}
			}
			else
			{
				// Outside those phases, the bot goes for the first rock within 20 units of the
				// origin.
				bool foundRock = false;
				int _i = 0;
				foreach (var rock in challengeG03.rockList)
				{
					_i++;

					float sign = Mathf.Sign((transform.position.z));

					if (rock)
					{
						if (rock.transform.position.sqrMagnitude < 400)
						{
							MoveToPosition(rock.transform.position, 0.1f);
							foundRock = true;
							break;
						}
					}
				}

				if (!foundRock)
				{
					// With no close rock and more than four rocks listed, it goes for rockList[0];
					// otherwise it wanders within 20 units.
					if (_i > 4 && challengeG03.rockList[0])
					{
						MoveToPosition(challengeG03.rockList[0].transform.position, 0.1f);
					}
					else
					{
						leftStick = Vector2.zero;
						RandomRunning(true, 20f);
					}
				}
			}
		}
	}

	private ChallengeG01Tutorial challengeG01;
	
	/// <summary>
	/// Follows challengeG01's current phase: idle stands, T1 fetches a ball, T2 shoots from a set
	/// place, T4 passes to the player, T5 spreads out around teammates[0], and T6 hands control
	/// back to the normal mindsets.
	/// </summary>
	void STutorial()
	{
		if (!challengeG01)
		{
			if (GameManager.gameManager.challengeManager.currentChallenge)
			{
				challengeG01 = GameManager.gameManager.challengeManager.currentChallenge.GetComponent<ChallengeG01Tutorial>();
			}
			else
			{
				return;
			}
		}

		switch (challengeG01.currentPhase)
		{
			case ChallengeG01Tutorial.Phase.idle:
				StandStill();
				break;
			case ChallengeG01Tutorial.Phase.T1GetABall:
				// In T1, the bot wanders once it has the ball, or while no ball is nearby.
				if (playerMove.playerShoot.hasBall || nearBalls.Count == 0)
				{
					RandomRunning();
				}
				else
				{
					MoveToPosition(nearBalls[0].transform.position, 0.1f);
				}
				break;
			case ChallengeG01Tutorial.Phase.T2Shoot:
				if (playerMove.playerShoot.hasBall)
				{
					// In T2, a bot with x above 10 first moves to (0, 0, 12).
					if (playerMove.transform.position.x > 10)
					{
						MoveToPosition(new Vector3(0f, 0f, 12f), 0.1f);
					}
					else
					{
						// The first listed target player takes priority; otherwise targetPlayer is
						// used unless it is teammates[0].
						if (challengeG01.targetPlayers.Count > 0)
						{
							target = challengeG01.targetPlayers[0];
						}
						else if (challengeG01.targetPlayer && challengeG01.targetPlayer != teammates[0])
						{
							target = challengeG01.targetPlayer;
						}
						else
						{
							target = null;	
						}

						if (target == null)
						{
							StandStill();
						}
						else
						{
							// Semi-stunned targets and targets beyond 25 units are left alone
							// unless a shot is already charging.
							if (target != null && target.exists &&
							    (target.playerMove.semiStunned || target.transform.position.sqrMagnitude > (25f * 25f)) &&
							    rightTrigger != 1)
							{
								StandStill();
							}
							else
							{
								ShootTarget();
							}
						}
					}

				}
				else
				{
					// Without the ball, the bot releases the trigger and heads to (25, 0, 0).
					rightTrigger = 0;
					MoveToPosition(new Vector3(25f, 0f, 0f), 0.1f);
				}

				break;
			case ChallengeG01Tutorial.Phase.T3Revive:

				break;
			
			case ChallengeG01Tutorial.Phase.T4Pass:
				if (playerMove.playerShoot.hasBall)
				{
					// In T4, the pass is forced and the waiting time removed, so PassBall fires as
					// soon as the bot faces the player.
					storyPassNoMatterWhat = true;
					rightTrigger = 0f;
					target = GameManager.gameManager.singlePlayerPlayer;
					waitToShoot = -1f;
					PassBall();
				}
				else
				{
					if (teammates[0].playerShoot.hasBall)
					{
						RandomRunning();
					}
					else
					{
						FindPickup();
					}
				}

				break;
			
			// T5 undoes the forced pass and keeps the bot clear of teammates[0].
			case ChallengeG01Tutorial.Phase.T5Dodge:
				storyPassNoMatterWhat = false;
				rightBumber = false;
				PlayTeamOffensive(teammates[0]);
				break;
			case ChallengeG01Tutorial.Phase.T6Match:
				// Clearing the forced mindset returns the bot to EvaluateMindset's normal choice
				// from the next tick.
				forceAIMindset = AIMindset.Null;
				break;			
			default:
				throw new ArgumentOutOfRangeException();
		}
	}

	private ChallengeG07Whale challengeG07;
	/// <summary>
	/// Acts on challengeG07's whale state: it shoots or clears activists while the whale is in
	/// water or idle, pushes a crate once per suction phase, and moves to set spots while the whale
	/// shoots or jumps.
	/// </summary>
	private void SWhale()
	{
		if (!challengeG07)
		{
			if (GameManager.gameManager.challengeManager.currentChallenge)
			{
				challengeG07 = GameManager.gameManager.challengeManager.currentChallenge.GetComponent<ChallengeG07Whale>();
			}
			else
			{
				return;
			}
		}

		// hasPushedCrate resets outside the sucking state, so one crate push happens per suction
		// phase.
		if (challengeG07.currentWhaleState != ChallengeG07Whale.WhaleState.Sucking)
		{
			hasPushedCrate = false;
		}
		
		switch (challengeG07.currentWhaleState)
		{
			case ChallengeG07Whale.WhaleState.InWater:
				hasPushedCrate = false;
				// In water or idle, the bot shoots if it holds a ball; otherwise it pushes
				// activists out, and failing that it looks for a pickup.
				if (playerMove.playerShoot.hasBall)
				{
					ShootTarget();
				}
				else if (!PushActivistOut())
				{
					FindPickup();
				}
				break;
			case ChallengeG07Whale.WhaleState.Idle:
				if (playerMove.playerShoot.hasBall)
				{
					ShootTarget();
				}
				else if (!PushActivistOut())
				{
					FindPickup();
				}
				break;
			case ChallengeG07Whale.WhaleState.Sucking:
			{
				if (playerMove.playerShoot.hasBall)
				{
					// While sucking with a ball, the bumper flips every tick.
					rightBumber = !rightBumber;
				}
				else
				{
					rightBumber = false;
				}
				
				// Within sqrt(10) ≈ 3.2 units of the wind mover, the bot slides toward (-17, 0,
				// -11).
				if ((challengeG07.windMovement.transform.position - playerMove.transform.position).sqrMagnitude < 10 && !dodging)
				{
					Vector2 blindStart = GetDirection2D(new Vector3(-17,0,-11));
					DodgeDirection(new Vector2(blindStart.x,blindStart.y));
				}
				else if (!hasPushedCrate && GameManager.gameManager.PushableObjects.Count > 0)
				{
					// The crate approach point is 3 units from the first pushable object, on the
					// far side from the whale.
					Vector3 target = GameManager.gameManager.PushableObjects[0].transform.position;
					Vector3 whaleDir = GetDirection(challengeG07.whaleRoot.position);
					Vector3 goto_down = target - whaleDir*3f;

					float crateSqrDist = (playerMove.transform.position - goto_down).sqrMagnitude;

					// The crate push is spread over ticks: a stray press is released first, the
					// next tick in range presses, and the tick after that marks the crate pushed
					// and releases.
					if (rightTrigger == 1 && pushingCrate == false)
					{
						rightTrigger = 0;
					}
					else if (crateSqrDist < 3.1f && pushingCrate == false)
					{
						rightTrigger = 1;
						pushingCrate = true;
					}
					else if (pushingCrate == true)
					{
						hasPushedCrate = true;
						pushingCrate = false;
						rightTrigger = 0;
					}
					else
					{
						MoveToPosition(goto_down, 0.1f);
					}

					// The right stick faces the whale throughout, so the press pushes the crate
					// toward it.
					rightStick = new Vector2(whaleDir.x, whaleDir.z);
				}
				else
				{				
					if(challengeG07.activists.Count > 0 && PushActivistOut())
					{
						break;
					}
					
					// Otherwise the bot sways around (-17, 0, -11), turned by up to ±40 degrees
					// with a sine of time, and slows down over the last 5 units.
					var dist = MoveToPosition(Quaternion.Euler(0,Mathf.Sin(Time.time)*40,0) * new Vector3(-17,0,-11), 1f);
					if (dist < 5f)
					{
						leftStick *= (dist / 5f);
					}
				}
				
				break;
			}
			// While the whale shoots, the bot clears activists first, then heads to (-15, 0, -15).
			case ChallengeG07Whale.WhaleState.Shooting:
				if(challengeG07.activists.Count > 0 && PushActivistOut())
				{
					break;
				}
				
				MoveToPosition(new Vector3(-15, 0, -15), 0.1f);
				break;
			case ChallengeG07Whale.WhaleState.Jumping:

				// Jumps force a replan, to (-17, 0, -11) for the suction jump, or else to the
				// point opposite the whale across the origin.
				if (challengeG07.currentJumptype == ChallengeG07Whale.Jumptype.SuctionPlace)
				{
					MoveToPosition(new Vector3(-17,0,-11), 2f, true);
				}
				else
				{
					var targetPos = challengeG07.whaleRoot.position;
					targetPos.y = 0;
					MoveToPosition(-targetPos, 0.1f, true);
				}
				
				break;
			default:
				throw new ArgumentOutOfRangeException();
		}

		if (challengeG07.challengeEnded)
		{
			StandStill();
		}
	}

	/// <summary>
	/// Pushes the first standing activist that is about 20 units out (squared 400 + 30 * AIRandom)
	/// and above y = -2 outward, and returns whether it found one.
	/// </summary>
	public bool PushActivistOut()
	{
		if (!challengeG07)
		{
			return false;
		}

		// The shorter cooldown makes pushes repeat faster; it stays lowered afterwards.
		pushWait = 0.31f;
		for (int i = 0; i < challengeG07.activists.Count; i++)
		{
			// Activists inside the ring, or below y = -2, are skipped.
			if (!challengeG07.activists[i].ragdoll && 
			    challengeG07.activists[i].transform.position.sqrMagnitude > 400 + (AIRandom*30) &&
			    challengeG07.activists[i].transform.position.y > -2)
			{
				PushTarget(challengeG07.activists[i],challengeG07.activists[i].transform.position.normalized);
				return true;
			}
		}
		
		return false;
	}

	public ChallengeG09DemonCoach challengeG09;
	
	/// <summary>
	/// While the coach is stunned, the bot shoots enemies[0] or fetches the first pickup; while it
	/// charges, the bot runs around the ring at radius 23, throwing at the coach if it holds a
	/// ball.
	/// </summary>
	private void SDemonCoach()
	{
		// challengeG09 must already be set here, either from outside or by
		// SDemonCoachEvaluateDirection.
		if (challengeG09.stunned)
		{
			if (playerMove.playerShoot.hasBall)
			{
				target = enemies[0];
				ShootTarget();
			}
			else
			{
				rightTrigger = 0f;
				if (BallGraphics.pickups.Count > 0)
				{
					MoveToPosition(BallGraphics.pickups[0].transform.position, 0.1f);	
				}
				else
				{
					FindPickup();
				}
			}
			
			return;
		}
		
		if (challengeG09.charging && !challengeG09.stunned)
		{
			var coachdir = challengeG09.coach.playerDirection;
			var ang = Vector3.Angle(coachdir, playerMove.transform.position);

			// When the coach faces almost away from this bot's position vector, past 170 degrees,
			// the run direction is re-checked.
			if (ang > 170)
			{
				SDemonCoachEvaluateDirection();
			}

			// The run target is this bot's position turned 30 degrees the current way and set to
			// radius 23.
			var goPos = (Quaternion.AngleAxis(runDirectionDemonCoach*30, Vector3.up) * playerMove.transform.position);
			goPos = goPos.normalized * 23f;
			
			
			MoveToPosition(goPos, 1);

			if (playerMove.playerShoot.hasBall)
			{
				rightTrigger = 1f;
				rightStick = GetDirection2D(challengeG09.coach.transform.position);
			}
			else
			{
				rightTrigger = 0f;
			}
		}
	}

	/// <summary>
	/// Compares the coach's heading with this bot's position and with that position turned 1 degree
	/// the current way, and flips the direction when turning brings it closer to the heading.
	/// </summary>
	public void SDemonCoachEvaluateDirection()
	{
		if (!challengeG09)
		{
			if (GameManager.gameManager.challengeManager.currentChallenge)
			{
				challengeG09 = GameManager.gameManager.challengeManager.currentChallenge.GetComponent<ChallengeG09DemonCoach>();
			}
			else
			{
				return;
			}
		}

		// The challenge component is looked up here if it is missing, which also makes it
		// available to SDemonCoach.
		var coachdir = challengeG09.coach.playerDirection;
		var ang = Vector3.Angle(coachdir, playerMove.transform.position);

		var d_right = (Quaternion.AngleAxis(runDirectionDemonCoach, Vector3.up) * playerMove.transform.position);
		var ang_right = Vector3.Angle(coachdir, d_right);

		//Move to the smallest angle to avoid collision
		runDirectionDemonCoach = ang_right < ang ? -runDirectionDemonCoach : runDirectionDemonCoach;
	}
	
	private ChallengeG10SuperDemon challengeG10;

	/// <summary>
	/// Reacts to challengeG10's attacks: it runs to z = ±25 during a clap, hides behind cover
	/// during fireballs, moves opposite the eye laser, and collects balls while the eyes are
	/// vulnerable.
	/// </summary>
	private void SSuperDemon()
	{
		// Setting this turns off one of the story-mode checks in CloserThanOtherPlayers for the
		// rest of the bot's life.
		ignoreSinglePlayerPickupDistance = true;
		if (!challengeG10)
		{
			if (GameManager.gameManager.challengeManager.currentChallenge)
			{
				challengeG10 = GameManager.gameManager.challengeManager.currentChallenge.GetComponent<ChallengeG10SuperDemon>();
			}
			else
			{
				return;
			}
		}

		if (challengeG10.inClap)
		{
			// During a clap, the bot keeps its x and runs to z = -25 when its z is below 8,
			// otherwise to z = 25.
			var moveTo = new Vector3(transform.position.x, 0, transform.position.z < 8 ? -25 : 25);
			MoveToPosition(moveTo, 1f);
			rightTrigger = 0;
		}

		else if (challengeG10.doingSmallFireBallAttack)
		{
			rightTrigger = 0;
			if (nearCover.Count > 0)
			{
				// The hiding cover is chosen once per attack as the nearest entry in nearCover.
				if (!hideFromFireballAttack)
				{
					var ind = GetNearest(
						nearCover.Select(x => x.transform).ToList());

					hideFromFireballAttack = (nearCover[ind]);
				}

				// The hiding spot is 4 units behind the cover along -z.
				Vector3 newPlace = hideFromFireballAttack.transform.position + Vector3.back*4f;
				
				newPlace.y = 0;
				var distHid = (playerMove.transform.position -
								newPlace).sqrMagnitude;

				// Within 1 unit of the spot, the bot stays still and shoots from there.
				if (distHid > 1f)
				{
					MoveToPosition(newPlace, 0.5f);
				}
				else
				{
					leftStick = Vector2.zero;
					ShootTarget();
					leftStick = Vector2.zero;
				}
			}
			else if (PlayerEvent_Stalag.stalags.Count > 0)
			{
				// With no cover nearby, all stalag pathAvoid objects are added to nearCover so the
				// next tick can hide behind one.
				nearCover.AddRange(PlayerEvent_Stalag.stalags.Select(x => x.pathAvoid));
			}
			else
			{
				RandomRunning();
			}
		}
		else if (challengeG10.inLaserAttack)
		{
			rightTrigger = 0;
			Vector3 dir;
			float speed;

			// The bot moves opposite the right eye laser's position, using its full offset when
			// the laser is more than a quarter of levelRadius out, or 15 units otherwise.
			if (challengeG10.eyeLaserR.transform.position.sqrMagnitude > GameManager.gameManager.currentLevel.levelRadius/4)
			{
				dir = -(challengeG10.eyeLaserR.transform.position);
				speed = 1f;
			}
			else
			{
				dir = -challengeG10.eyeLaserR.transform.position;
				dir = dir.normalized * 15;
				speed = 1f;
			}
			
			var dist = MoveToPosition(dir, speed); 
			if (dist < 5f)
			{
				leftStick *= (dist / 5f);
			}
		}
		//If it has classes find them
		else if (challengeG10.hasVulnerableEyes)
		{
			rightTrigger = 0;
			
			if (playerMove.playerShoot.hasBall)
			{
				StandStill();
			}
			else
			{
				FindPickup();
			}
		}
	}

	/// <summary>
	/// The cover picked for the current fireball attack; it is kept until it is destroyed, because
	/// it is only chosen again while null.
	/// </summary>
	private PathAvoid hideFromFireballAttack;
}
