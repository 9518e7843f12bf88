/*
 * Runs a boss fight in which two challengers wear down a demon coach, using pillars, bouncing
 * mines, fan-shaped fireball fissures, thrown fireballs, lava and rocks. DuringStartTransaction
 * spawns and configures the coach and starts pillar spawning. StartUp sets started, and from then
 * on EvaluateChallenge calls CoachDemonAI each tick, moves every mine and fissure ball, and checks
 * whether the challengers have lost. The attack flags (charging, fireballAttack, fireballSpawning,
 * meleeAttack, stunned) and the last* timestamps are shared with the added AIDemonCoach component;
 * they gate which attack may start next. Hits come in through B_PlayerHit and DestroyMine and pass
 * through TakeDamage, which raises the mine count as health falls and starts WinChallenge at zero.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ChallengeG09DemonCoach : BaseChallenge
{
	/// <summary>
	/// True while a coach voice line or Heidi's dialog is running; it blocks the puke attack and
	/// the summoning laugh, and a charge cuts it short.
	/// </summary>
	public bool talking;

	/// <summary>
	/// Clip the coach is lip-syncing to, so CheckIfShouldCharge can stop it when a charge
	/// interrupts the line.
	/// </summary>
	public AudioSource currentLine;

	public GameObject stalagPrefab;

	public GameObject fireballPrefab;

	public GameObject invisibleFireballPrefab;

	public GameObject fissurePrefab;

	public GameObject minePrefab;

	public GameObject lavaPrefab;

	public GameObject rockPrefab;

	public GameObject demonCoachObj;

	public GameObject demonCoachPathAvoid;

	private Transform coachObjTransform;

	public Material coachShadowMaterial;

	public PlayerMove coach;

	private AIDemonCoach aiDemonCoach;

	public BaseAnimator coachAnimator;

	private BaseAnimator heidiAnimator;

	private Vector3 lastApexPosition;

	/// <summary>
	/// Hits taken while stunned since the last charge began; only the first maxHitsPrCharge of them
	/// deal full damage.
	/// </summary>
	private int hits;

	/// <summary>
	/// Time.time stamps of the coach's last actions, compared against the matching *Wait cooldowns
	/// in CoachDemonAI.
	/// </summary>
	public float lastCharge;

	public float lastFireBall;

	public float lastMineSpawn;

	public float lastAttack;

	public float lastMelee;

	public bool charging;

	public bool fireballAttack;

	public bool stunned;

	public bool fireballSpawning;

	public bool meleeAttack;

	/// <summary>
	/// Set in StartUp; until then EvaluateChallenge neither runs the coach AI nor moves
	/// projectiles.
	/// </summary>
	private bool started;

	/// <summary>
	/// Number of mines destroyed by balls thrown by a challenger; reaching 5 reports achievement 2.
	/// </summary>
	private int mineKills;

	public GameObject crossHair;

	private GameObject crossHairChild;

	/// <summary>
	/// Highest number of mines allowed at once, raised by TakeDamage as health drops, and the
	/// number currently counted against it. ReplaceMine decrements the second one 6 s after a mine
	/// is destroyed.
	/// </summary>
	private int mineCount;

	private int mineCurrentAmount;

	private bool _challengeEnded;

	public SoundScript s_Charge;

	public SoundScript s_ChargeRoar;

	public SoundScript s_ImpactAnnoy;

	public SoundScript s_Hurt;

	public SoundScript s_Impact;

	public SoundScript s_DemonPunch;

	public SoundScript s_Spreadshot;

	public SoundScript s_SmallExplosion;

	public SoundScript s_ShakeOffPain;

	public SoundScript s_Laugh;

	public SoundScript s_HeidiAdvice;

	public SoundScript s_EndMatchTaunt;

	public SoundScript s_Taunt;

	public SoundScript s_PukeAttack;

	public SoundScript s_Explosion;

	public SoundScript s_PukeSplash;

	public SoundScript s_SummonFireball;

	public SoundScript s_CoachTriggered;

	public SoundScript s_MeleeSwing;

	public SoundScript s_Rumble;

	public PlayerMove chargeAfterAttack;

	public GameObject trident;

	public GameObject explosionPrefab;

	public GameObject meleeAttackSphere;

	public int maxHitsPrCharge = 2;

	public float speed = 8f;

	public float meleeWait = 2f;

	public float chargeWait = 3f;

	public float fireballWait = 5f;

	public float mineSpawnWait = 7f;

	/// <summary>
	/// Starts at 100 and is sent to the health bar after every hit; the fight is won when it
	/// reaches 0.
	/// </summary>
	private float coachHealth = 100f;

	public float stunTime = 4f;

	public float fireballSpeed = 0.5f;

	/// <summary>
	/// Layer mask passed to Physics.SphereCast.
	/// </summary>
	private int mask = 33554432;

	/// <summary>
	/// Parallel lists: spawnBallsForwards[i] is the per-tick move vector of the mine spawnBalls[i].
	/// Entries are always added and removed together so the indices stay matched.
	/// </summary>
	private List<Transform> spawnBalls = new List<Transform>();

	private List<Vector3> spawnBallsForwards = new List<Vector3>();

	public List<GameObject> rockList = new List<GameObject>();

	/// <summary>
	/// Invisible fissure fireballs that travel outward from the arena centre until they pass the
	/// edge or hit a pillar.
	/// </summary>
	private List<Transform> shotgunFireballs = new List<Transform>();

	public int shotgunShots = 8;

	/// <summary>
	/// Number of rocks per SpawnRocks call; SetChallengeDifficulty sets it to 4 on casual and 3
	/// otherwise.
	/// </summary>
	private int rockAmount = 3;

	/// <summary>
	/// HeidiAdvice measures its 40 s quiet period from this time stamp and gives advice only while
	/// stalagHits stays below 2.
	/// </summary>
	public float lastHitStalag;

	public int stalagHits;

	public bool dialogTalking;

	/// <summary>
	/// Spawns the coach, restyles it as the boss and hands its movement to AIDemonCoach. Nothing
	/// here lets it act yet: playerMoveEnabled stays false until StartUp. Pillar spawning starts
	/// here, so the three fixed pillars already stand when the round begins.
	/// </summary>
	public override void DuringStartTransaction()
	{
		base.DuringStartTransaction();
		coach = GameManager.gameManager.SpawnPlayer(7, true, 2, 39, 13).GetComponent<PlayerMove>();
		coach.animatorObj.GetComponent<PlayerVisuals>().UpdateColor(PlayerPublic.playerPublic.characters[39], -1, true);
		coach.ragdollObj.GetComponent<PlayerVisuals>().UpdateColor(PlayerPublic.playerPublic.characters[39], -1, true);
		coach.AIscript.ignorePlayerEvent = true;
		coachAnimator = coach.animatorObj.GetComponent<BaseAnimator>();
		coachAnimator.minTalkWait = 2f;
		// Finds the hand bone by a fixed chain of child indices in the animator rig, so this only
		// works while the rig hierarchy keeps that shape. WinChallenge repeats the same chain on
		// the ragdoll.
		Transform transform = coach.animatorObj.transform.GetChild(1).GetChild(2).GetChild(0)
			.GetChild(0)
			.GetChild(0)
			.GetChild(0)
			.GetChild(0)
			.GetChild(0);
		trident.transform.parent = transform;
		trident.transform.localPosition = Vector3.zero;
		trident.transform.localEulerAngles = new Vector3(292.7776f, 175.9634f, 192.0838f);
		trident.transform.localScale = Vector3.one * 0.6605258f;
		// Requires the current level to be a Level_Hell; the second caged person is the one who
		// speaks the advice dialog.
		heidiAnimator = (GameManager.gameManager.currentLevel as Level_Hell).cagedPersons[1];
		coach.moveOutObject.transform.parent = base.transform;
		coach.transform.parent = base.transform;
		coach.transform.position = Vector3.zero;
		coach.transform.eulerAngles = new Vector3(0f, 128.7532f, 0f);
		coach.SetSpecialSpeed(3f);
		coach.SetSpecialRotationSpeed(0.07f);
		coach.AIscript.defensiveThreshold = -10f;
		demonCoachObj.transform.parent = coach.transform;
		demonCoachObj.transform.localPosition = Vector3.zero;
		demonCoachPathAvoid.transform.SetParent(coach.transform);
		coach.AIscript.difficulty.dodgeForBall = false;
		coach.AIscript.difficulty.dodgeFromBall = false;
		// The coach is invulnerable to normal kills, cannot be pushed, ignores ball dodging and
		// walks by story-driven stick input, so only this class's TakeDamage can end it.
		coach.EnablePlayerMove();
		coach.storyForceWalk = true;
		coach.storyTriggerOff = true;
		coach.canBePushed = false;
		coach.storySmoothLeftStick = true;
		aiDemonCoach = coach.gameObject.AddComponent<AIDemonCoach>();
		aiDemonCoach.challenge = this;
		coach.colorRing.SetActive(false);
		coach.colorRingStar.gameObject.SetActive(false);
		coach.playerShoot.ballGraphics.transform.localScale = coach.playerShoot.ballGraphics.transform.localScale * 1.5f;
		coach.storyInvulnerable = true;
		coach.stunnedStars.transform.localScale = Vector3.one;
		coach.stunnedStars.GetComponent<BallFollow>().offset = new Vector3(0f, 3.5f, 0f);
		coachObjTransform = coach.transform;
		// The crosshair takes the coach's colour and starts at zero scale, so it stays hidden
		// until WaitForCrossHair scales it up.
		crossHair.transform.GetChild(0).GetComponent<Renderer>().material.color = coach.playerColor;
		crossHairChild = crossHair.transform.GetChild(0).gameObject;
		crossHairChild.transform.localScale = Vector3.zero;
		coach.shadow.GetComponent<Renderer>().material = coachShadowMaterial;
		coach.shadow.localScale = new Vector3(15f, 15f, 15f);
		coach.playerMoveEnabled = false;
		coach.playerAnimator.GetComponent<PlayerVisuals>().ForceExpression(BaseAnimator.FacialExpressions.Angry);
		coach.AIscript.ignorePathAvoidInfluence = true;
		StartCoroutine(SpawnStalags());
		// In single player each character gets an extra AI component, which OnChallengeDestroy
		// removes again.
		if (GameManager.gameManager.singlePlayer)
		{
			GameManager.gameManager.Characters[0].gameObject.AddComponent<AISingleplayerDemonCoach>();
			GameManager.gameManager.Characters[1].gameObject.AddComponent<AISingleplayerDemonCoach>();
		}
	}

	/// <summary>
	/// Casual fights use fewer spread shots, slower mines and fissures (fireballSpeed also sets the
	/// fissure animation speed), and four rocks per throw instead of three.
	/// </summary>
	public override void SetChallengeDifficulty(BaseChallenge.ChallengeDifficulty d)
	{
		base.SetChallengeDifficulty(d);
		if (challengeDifficulty == BaseChallenge.ChallengeDifficulty.CASUAL)
		{
			shotgunShots = 6;
			fireballSpeed = 0.4f;
			rockAmount = 4;
		}
		else
		{
			shotgunShots = 9;
			fireballSpeed = 0.5f;
			rockAmount = 3;
		}
	}

	/// <summary>
	/// Positions are set before the base call, so whatever the base does after placement sees the
	/// coach and both challengers at their start spots.
	/// </summary>
	public override void PlaceCharacters()
	{
		GameManager.gameManager.Characters[0].transform.position = new Vector3(-7.03f, 0f, -0.56f);
		GameManager.gameManager.Characters[1].transform.position = new Vector3(-2.72f, 0f, -3.95f);
		coach.transform.position = new Vector3(15.42f, 0f, 14.54f);
		base.PlaceCharacters();
	}

	/// <summary>
	/// Setting lastCharge to now delays the first melee or puke attack by chargeWait seconds. The
	/// laugh is queued to start when the taunt clip ends, and StartTalking lip-syncs the two clips
	/// in the same order.
	/// </summary>
	public override void StartUp()
	{
		base.StartUp();
		started = true;
		lastCharge = Time.time;
		coach.playerMoveEnabled = true;
		GameManager.gameManager.roundEnded = false;
		s_Taunt.PlaySound();
		coachAnimator.SetTalk(true, s_Taunt.GetAudioSource());
		s_Laugh.PlaySound(s_Taunt.GetAudioSource().clip.length);
		StartCoroutine(StartTalking(s_Taunt.GetAudioSource(), s_Laugh.GetAudioSource()));
		StartCoroutine(LessThanTimeArchivement());
		StartCoroutine(HeidiAdvice());
	}

	/// <summary>
	/// Waits until 40 s pass with no change to lastHitStalag. If fewer than two pillars have been
	/// hit by then, Heidi gives advice, and after 20 s more the check starts again. Once stalagHits
	/// reaches 2 the chain ends.
	/// </summary>
	private IEnumerator HeidiAdvice()
	{
		lastHitStalag = Time.time;
		while (Time.time - lastHitStalag < 40f)
		{
			yield return 0;
		}
		if (stalagHits < 2)
		{
			StartCoroutine(StartChallengeDialog(0));
			yield return new WaitForSeconds(20f);
			StartCoroutine(HeidiAdvice());
		}
	}

	/// <summary>
	/// Reports achievement 1 through the challenge manager if the fight is still running after 120
	/// s.
	/// </summary>
	private IEnumerator LessThanTimeArchivement()
	{
		yield return new WaitForSeconds(120f);
		if (!_challengeEnded)
		{
			GameManager.gameManager.challengeManager.SetChallengeAchievement(1, false, true);
		}
	}

	/// <summary>
	/// Each rock appears 2 to 3 units up and 3 units along dir, jittered by up to 0.5. It then
	/// flies toward a point 8 to 16 units out from position, with its direction turned up to 60
	/// degrees either side of dir.
	/// </summary>
	public void SpawnRocks(Vector3 position, Vector3 dir)
	{
		for (int i = 0; i < rockAmount; i++)
		{
			Vector3 position2 = position + new Vector3(0f, Random.Range(2f, 3f), 0f) + dir * 3f + Random.insideUnitSphere * 0.5f;
			GameObject gameObject = Object.Instantiate(rockPrefab, position2, Quaternion.Euler(new Vector3(0f, Random.Range(0, 360), 0f))) as GameObject;
			gameObject.transform.parent = base.transform;
			iTween.ScaleFrom(gameObject, new Vector3(0.1f, 0.1f, 0.1f), 0.5f);
			rockList.Add(gameObject);
			StartCoroutine(DespawnRock(gameObject, position + Quaternion.Euler(0f, Random.Range(-60f, 60f), 0f) * dir * Random.Range(8f, 16f)));
		}
	}

	/// <summary>
	/// Landing points farther than about 28.3 units (squared 800) from the arena centre are pulled
	/// back to radius 28. The flight goes through an apex 80% of the way there, at 4 to 7 units
	/// high. The integer Random.Range(6, 8) gives 6 or 7, so the smoke stops at 5 or 6 s, the rock
	/// leaves rockList and shrinks 1 s later, and it is destroyed 1 s after that. Every step checks
	/// that the rock still exists.
	/// </summary>
	private IEnumerator DespawnRock(GameObject rock, Vector3 endPos)
	{
		endPos.y = 0f;
		if (endPos.sqrMagnitude > 800f)
		{
			endPos = endPos.normalized * 28f;
		}
		endPos.y = 1f;
		List<Vector3> ballPos = new List<Vector3>();
		Vector3 airPos = Vector3.Lerp(rock.transform.position, endPos, 0.8f);
		airPos.y = Random.Range(4f, 7f);
		ballPos.Add(airPos);
		ballPos.Add(endPos);
		iTween.MoveTo(rock, iTween.Hash("path", ballPos.ToArray(), "speed", 40f + Random.Range(-8f, 8f), "easetype", iTween.EaseType.linear));
		float randomWait = Random.Range(6, 8);
		yield return new WaitForSeconds(randomWait - 1f);
		if ((bool)rock)
		{
			rock.GetComponent<BrimstoneBall>().DisableSmoke();
		}
		yield return new WaitForSeconds(1f);
		if ((bool)rock)
		{
			rockList.Remove(rock);
			LeanTween.scale(rock, Vector3.zero, 1f).setEase(LeanTweenType.easeOutExpo);
		}
		yield return new WaitForSeconds(1f);
		if ((bool)rock)
		{
			Object.Destroy(rock);
		}
	}

	/// <summary>
	/// Summons mines one at a time, 0.3 s apart, until mineCurrentAmount reaches mineCount. Each
	/// mine is dropped 5 units in front of the coach from height 10. The coach's stick input is
	/// held at zero for the first 0.2 s of the cast. Once the cast ends, the coach charges
	/// chargeAfterAttack if that player is set and not ragdolled.
	/// </summary>
	private IEnumerator SpawnFireball(Vector3 pos)
	{
		s_SummonFireball.PlaySound();
		if (!talking)
		{
			s_Laugh.PlaySound(0.5f);
			StartCoroutine(StartTalking(s_Laugh.GetAudioSource()));
		}
		fireballSpawning = true;
		coach.playerAnimator.MutantSpawnMine();
		coach.AIscript.currentStoryOverride = AIScript.StoryOverride.OVERRIDE;
		float i2 = 0f;
		while (i2 < 0.2f)
		{
			yield return 0;
			coach.AIscript.leftStick = Vector2.zero;
			i2 += Time.deltaTime;
		}
		while (mineCurrentAmount < mineCount)
		{
			GameObject spawn = Object.Instantiate(minePrefab, pos + coach.animatorObj.transform.forward * 5f + new Vector3(0f, 10f, 0f), Quaternion.identity) as GameObject;
			spawnBalls.Add(spawn.transform);
			// Mostly forward with a random sideways part of length 0.5. HandleMineStart flattens
			// and normalizes this vector before it becomes the mine's travel direction.
			Vector3 velocity = coach.animatorObj.transform.forward * 0.7f + new Vector3(Random.Range(-1f, 1f), 0f, Random.Range(-1f, 1f)).normalized * 0.5f;
			StartCoroutine(HandleMineStart(spawn, velocity));
			// Placeholder zero vector, so EvaluateChallenge does not move the mine while
			// HandleMineStart is still dropping it.
			spawnBallsForwards.Add(Vector3.zero);
			GameManager.gameManager.AutoAimObjects.Add(spawn.transform.GetChild(2).GetComponent<AutoAimObj>());
			spawn.transform.GetChild(2).GetComponent<AutoAimObj>().autoAimDirection = velocity;
			spawn.transform.GetChild(2).GetComponent<AutoAimObj>().autoAimSpeed = fireballSpeed;
			spawn.transform.parent = base.transform;
			spawn.SetActive(true);
			mineCurrentAmount++;
			yield return new WaitForSeconds(0.3f);
		}
		coach.AIscript.currentStoryOverride = AIScript.StoryOverride.NONE;
		yield return new WaitForSeconds(0.2f);
		fireballSpawning = false;
		lastMineSpawn = Time.time;
		lastAttack = Time.time;
		if ((bool)chargeAfterAttack && !chargeAfterAttack.ragdoll)
		{
			aiDemonCoach.Charge(chargeAfterAttack);
		}
	}

	/// <summary>
	/// Lowers the mine from y 10 to 0 over one second while it drifts along its direction, and
	/// keeps its shadow under it. After that it stores the direction in spawnBallsForwards, so
	/// EvaluateChallenge moves it from then on. The store is skipped if the mine was destroyed or
	/// removed from the list during the drop.
	/// </summary>
	private IEnumerator HandleMineStart(GameObject spawn, Vector3 velocity)
	{
		velocity.y = 0f;
		velocity.Normalize();
		Transform spawnTransform = spawn.transform;
		Transform shadow = spawn.transform.GetChild(1);
		iTween.ScaleFrom(spawn, iTween.Hash("scale", new Vector3(0.1f, 0.1f, 0.1f), "time", 1f, "easetype", iTween.EaseType.spring));
		float i2 = 0f;
		while (i2 < 1f)
		{
			if (!spawn)
			{
				break;
			}
			spawnTransform.position = new Vector3(spawnTransform.position.x, 10f * (1f - i2 / 1f), spawnTransform.position.z) + velocity * i2 / 1f * fireballSpeed * Time.timeScale;
			shadow.position = new Vector3(spawnTransform.position.x, 0.2f, spawnTransform.position.z);
			yield return new WaitForFixedUpdate();
			i2 += Time.deltaTime;
		}
		if ((bool)spawn && spawnBalls.Contains(spawnTransform))
		{
			spawnBallsForwards[spawnBalls.IndexOf(spawnTransform)] = velocity;
			shadow.position = new Vector3(spawnTransform.position.x, 0f, spawnTransform.position.z);
			spawn.GetComponentInChildren<PathAvoid>().UpdateSphereRadius();
		}
		yield return 0;
	}

	/// <summary>
	/// Handles a destroyed mine: it is counted toward the mine-kill achievement, removed from
	/// auto-aim and the mine lists, and blown up, and its slot is freed again after 6 s. If a ball
	/// caused it and the coach is within about 12.2 units (squared 150), the blast damages a
	/// stunned coach and otherwise makes it charge the thrower.
	/// </summary>
	public void DestroyMine(GameObject mine, BallScript ball)
	{
		if ((bool)ball && challengee.Contains(ball.sender))
		{
			mineKills++;
		}
		if (mineKills >= 5)
		{
			GameManager.gameManager.challengeManager.SetChallengeAchievement(2, true, true);
		}
		GameManager.gameManager.AutoAimObjects.Remove(mine.transform.GetChild(2).GetComponent<AutoAimObj>());
		mine.transform.GetChild(5).GetComponent<SphereCollider>().enabled = false;
		StartCoroutine(Explode(mine.transform.position));
		// disableCollider is false here because the mine's own trigger sits on child 5, which was
		// disabled above.
		StartCoroutine(DestroyShotgunBall(mine, false, false));
		StartCoroutine(ReplaceMine());
		if ((bool)ball && (coach.transform.position - mine.transform.position).sqrMagnitude < 150f)
		{
			if (stunned)
			{
				TakeDamage(mine.transform);
			}
			else
			{
				CheckIfShouldCharge(ball);
			}
		}
	}

	/// <summary>
	/// The blast sphere grows to scale 8 in 0.2 s, holds until 0.5 s, shrinks to 1 and is destroyed
	/// at 0.7 s.
	/// </summary>
	private IEnumerator Explode(Vector3 position)
	{
		s_Explosion.PlaySound();
		GameObject explodeSphere = Object.Instantiate(explosionPrefab, position, Quaternion.identity) as GameObject;
		explodeSphere.transform.parent = base.transform;
		CameraScript.cameraScript.StartShake(0.1f, 2f);
		explodeSphere.SetActive(true);
		iTween.ScaleTo(explodeSphere, iTween.Hash("scale", Vector3.one * 8f, "time", 0.2f, "islocal", true, "easetype", iTween.EaseType.spring));
		yield return new WaitForSeconds(0.5f);
		iTween.ScaleTo(explodeSphere, iTween.Hash("scale", Vector3.one * 1f, "time", 0.2f, "islocal", true, "easetype", iTween.EaseType.linear));
		yield return new WaitForSeconds(0.2f);
		Object.Destroy(explodeSphere);
	}

	private IEnumerator ReplaceMine()
	{
		yield return new WaitForSeconds(6f);
		mineCurrentAmount--;
	}

	/// <summary>
	/// Per-tick update: runs the coach AI until the fight ends, then moves every mine and shotgun
	/// fireball even after the end, and finally checks for the losing condition.
	/// </summary>
	public override void EvaluateChallenge()
	{
		base.EvaluateChallenge();
		if (started)
		{
			if (!_challengeEnded)
			{
				CoachDemonAI();
			}
			coach.shadow.localScale = new Vector3(15f + Mathf.Sin(Time.time * 2f) * 4f, 15f, 15f);
			for (int j = 0; j < spawnBalls.Count; j++)
			{
				// Mines bounce off a circular wall of radius sqrt(750), about 27.4. The travel
				// direction is reflected about the flattened outward normal, turned by up to 10
				// degrees at random, and the mine is pulled back onto the circle so it cannot stay
				// outside.
				spawnBalls[j].position += spawnBallsForwards[j] * fireballSpeed * Time.timeScale;
				if (spawnBalls[j].position.sqrMagnitude > 750f)
				{
					Vector3 normal = spawnBalls[j].position.normalized;
					normal.y = 0f;
					normal.Normalize();
					spawnBallsForwards[j] = Quaternion.Euler(0f, Random.Range(-10f, 10f), 0f) * Vector3.Reflect(spawnBallsForwards[j], normal);
					spawnBalls[j].position = spawnBalls[j].position.normalized * Mathf.Sqrt(750f);
					BallManager.ballManager.SpawnHitParticle(spawnBalls[j].position * 0.9f, spawnBalls[j].position);
					spawnBalls[j].transform.GetChild(2).GetComponent<AutoAimObj>().autoAimDirection = spawnBallsForwards[j];
				}
			}
			if (shotgunFireballs.Count > 0)
			{
				for (int i = 0; i < shotgunFireballs.Count; i++)
				{
					if ((bool)shotgunFireballs[i])
					{
						// Shotgun balls move along their own position vector, straight away from
						// the arena centre, at a random 0.7 to 1.3 times fireballSpeed.
						shotgunFireballs[i].position += shotgunFireballs[i].position.normalized * fireballSpeed * Random.Range(0.7f, 1.3f) * Time.timeScale;
						if (shotgunFireballs[i].position.sqrMagnitude > 800f)
						{
							// DestroyShotgunBall removes the ball from shotgunFireballs before its
							// first yield, so the list shrinks at once and i-- keeps the next ball
							// from being skipped.
							StartCoroutine(DestroyShotgunBall(shotgunFireballs[i].gameObject, false));
							i--;
						}
					}
				}
			}
		}
		if (_challengeEnded)
		{
			return;
		}
		// The challengers lose when every one of them is ragdolled at the same moment while the
		// coach still has health.
		bool allDown = true;
		for (int i = 0; i < challengee.Count; i++)
		{
			if (!challengee[i].ragdoll)
			{
				allDown = false;
			}
		}
		if (allDown && coachHealth > 0f)
		{
			_challengeEnded = true;
			StartCoroutine("FailChallenge");
		}
	}

	/// <summary>
	/// Removes a mine or shotgun fireball from whichever tracking list holds it, so the list
	/// changes before the first yield. It then shrinks the object over 0.2 s and destroys it. A
	/// fissure attached to it is destroyed 1 s later.
	/// </summary>
	private IEnumerator DestroyShotgunBall(GameObject obj, bool spawnHit, bool disableCollider = true)
	{
		s_SmallExplosion.PlaySound();
		if (spawnHit)
		{
			BallManager.ballManager.SpawnHitParticle(obj.transform.position * 0.9f, obj.transform.position);
		}
		if (disableCollider)
		{
			obj.GetComponent<SphereCollider>().enabled = false;
		}
		if (shotgunFireballs.Contains(obj.transform))
		{
			shotgunFireballs.Remove(obj.transform);
		}
		else if (spawnBalls.Contains(obj.transform))
		{
			int index = spawnBalls.IndexOf(obj.transform);
			spawnBalls.RemoveAt(index);
			spawnBallsForwards.RemoveAt(index);
		}
		iTween.ScaleTo(obj, Vector3.zero, 0.2f);
		yield return new WaitForSeconds(0.2f);
		if ((bool)obj.GetComponent<FireBall>().fissure)
		{
			Object.Destroy(obj.GetComponent<FireBall>().fissure, 1f);
		}
		Object.Destroy(obj);
		yield return new WaitForSeconds(0.4f);
	}

	/// <summary>
	/// Moves the trident onto the same bone of the ragdoll so it stays in the hand when the coach
	/// dies, then kills the coach with the final ball. The music fades at 1.5 s and the challenge
	/// ends as won at 3.15 s.
	/// </summary>
	private IEnumerator WinChallenge(GameObject ball)
	{
		GameManager.gameManager.slowMotionManager.HighlightSlowdown();
		Transform transform = coach.ragdollObj.transform.GetChild(1).GetChild(2).GetChild(0)
			.GetChild(0)
			.GetChild(0)
			.GetChild(0)
			.GetChild(0)
			.GetChild(0);
		trident.transform.parent = transform;
		trident.transform.localPosition = Vector3.zero;
		trident.transform.localEulerAngles = new Vector3(292.7776f, 175.9634f, 192.0838f);
		trident.transform.localScale = Vector3.one * 0.6605258f;
		coach.playerShoot.Die(coach, ball, true, PlayerMove.KillSound.NONE);
		yield return new WaitForSeconds(1.5f);
		if ((bool)GameManager.gameManager.musicManager)
		{
			GameManager.gameManager.musicManager.LevelMusicFadeOut();
		}
		yield return new WaitForSeconds(1.65f);
		EndChallenge(true);
	}

	/// <summary>
	/// Same timing as WinChallenge: music fades at 1.5 s and the coach taunts, then the challenge
	/// ends as failed at 3.15 s.
	/// </summary>
	private IEnumerator FailChallenge()
	{
		GameManager.gameManager.slowMotionManager.HighlightSlowdown();
		yield return new WaitForSeconds(1.5f);
		if ((bool)GameManager.gameManager.musicManager)
		{
			GameManager.gameManager.musicManager.LevelMusicFadeOut();
		}
		s_EndMatchTaunt.PlaySound();
		coachAnimator.SetTalk(true, s_EndMatchTaunt.GetAudioSource());
		yield return new WaitForSeconds(1.65f);
		EndChallenge(false);
	}

	/// <summary>
	/// Chooses the coach's next attack. Nothing starts while another attack is running or within 1
	/// s of the last one. Melee and puke share the charge cooldown. Mines are the fallback when no
	/// player is in range.
	/// </summary>
	private void CoachDemonAI()
	{
		if (coach.playerShoot.hasBall)
		{
			// Holding the ball moves the cooldowns so an attack can start within 0.5 s. With
			// chargeWait 3, lastCharge becomes now minus 2.5, so now passes lastCharge plus 3
			// after 0.5 s.
			lastCharge = Time.time - (chargeWait - 0.5f);
			lastAttack = Time.time - 0.5f;
		}
		if (charging || fireballAttack || fireballSpawning || meleeAttack || !(Time.time > lastAttack + 1f))
		{
			return;
		}
		// Only the first two challengers are checked, and ragdolled ones are skipped. Melee needs
		// a target within 30 degrees of the coach's facing and within 10 units (squared 100). Puke
		// needs the same cone within about 17.3 units (squared 300), and also needs the coach not
		// to be talking.
		for (int i = 0; i < 2; i++)
		{
			if (challengee[i].ragdoll)
			{
				continue;
			}
			Vector3 normalized = (challengee[i].transform.position - coachObjTransform.position).normalized;
			normalized.y = 0f;
			normalized.Normalize();
			if (Time.time > lastCharge + chargeWait)
			{
				float sqrMagnitude = (challengee[i].transform.position - coachObjTransform.position).sqrMagnitude;
				float angleToTarget = Vector3.Angle(coachObjTransform.forward, normalized);
				if (angleToTarget < 30f && sqrMagnitude < 100f && Time.time > lastMelee + meleeWait)
				{
					aiDemonCoach.AttackMelee(challengee[i]);
					return;
				}
				else if (angleToTarget < 30f && sqrMagnitude < 300f && Time.time > lastFireBall + fireballWait && !talking)
				{
					aiDemonCoach.AttackPuke(challengee[i]);
					return;
				}
			}
		}
		if (mineCurrentAmount < mineCount && Time.time > lastMineSpawn + mineSpawnWait)
		{
			StartCoroutine(SpawnFireball(coach.transform.position));
		}
	}

	/// <summary>
	/// Handles a fireball touching a pillar. A shotgun fireball breaks, stops its fissure and gives
	/// the pillar a push vector of length 50 pointing from the pillar toward the fireball. A mine
	/// is not destroyed but reflected off the pillar with up to 10 degrees of random turn.
	/// </summary>
	public void FireBallStalagCollision(GameObject fireball, PlayerEvent_Stalag stalag)
	{
		if (!fireball)
		{
			return;
		}
		if (shotgunFireballs.Contains(fireball.transform))
		{
			int ballIndex = shotgunFireballs.IndexOf(fireball.transform);
			Vector3 normalized = fireball.transform.position - stalag.transform.position;
			normalized.y = 0f;
			normalized.Normalize();
			stalag.TakeDamage(normalized * 50f);
			StartCoroutine(DestroyShotgunBall(fireball, false));
			fireball.GetComponent<FireBall>().StopFissure();
			// Removing the hit ball shifted the list, so ballIndex now holds its next neighbour and
			// ballIndex-1 its previous one. Neighbours within about 7 units of the pillar (squared
			// distance 50) are destroyed too.
			if (ballIndex <= shotgunFireballs.Count - 1 && (stalag.transform.position - shotgunFireballs[ballIndex].transform.position).sqrMagnitude < 50f)
			{
				StartCoroutine(DestroyShotgunBall(shotgunFireballs[ballIndex].gameObject, false));
				fireball.GetComponent<FireBall>().StopFissure();
			}
			if (ballIndex - 1 >= 0 && (stalag.transform.position - shotgunFireballs[ballIndex - 1].transform.position).sqrMagnitude < 50f)
			{
				StartCoroutine(DestroyShotgunBall(shotgunFireballs[ballIndex - 1].gameObject, false));
				fireball.GetComponent<FireBall>().StopFissure();
			}
		}
		else if (spawnBalls.Contains(fireball.transform))
		{
			Vector3 normalized2 = fireball.transform.position - stalag.transform.position;
			normalized2.y = 0f;
			normalized2.Normalize();
			BallManager.ballManager.SpawnHitParticle(fireball.transform.position, fireball.transform.position - normalized2);
			int index = spawnBalls.IndexOf(fireball.transform);
			Vector3 normalized3 = fireball.transform.position - stalag.transform.position;
			normalized3.y = 0f;
			normalized3.Normalize();
			spawnBallsForwards[index] = Quaternion.Euler(0f, Random.Range(-10f, 10f), 0f) * Vector3.Reflect(spawnBallsForwards[index], normalized3);
			spawnBalls[index].transform.GetChild(2).GetComponent<AutoAimObj>().autoAimDirection = spawnBallsForwards[index];
		}
	}

	private bool CanSeeThePlayer(Vector3 position)
	{
		Vector3 normalized = (position - coachObjTransform.position).normalized;
		normalized.y = 0f;
		normalized.Normalize();
		RaycastHit hitInfo;
		float maxDistance = (coachObjTransform.position - position).magnitude - 4f;
		Debug.DrawRay(coachObjTransform.position, normalized * maxDistance, Color.red, 1f);
		if (Physics.SphereCast(coachObjTransform.position, 4f, normalized, out hitInfo, maxDistance, mask))
		{
			return true;
		}
		PlayerEvent_Stalag.stalags.RemoveAll((PlayerEvent_Stalag item) => item == null);
		for (int i = 0; i < PlayerEvent_Stalag.stalags.Count; i++)
		{
			if ((PlayerEvent_Stalag.stalags[i].transform.position - coachObjTransform.position).sqrMagnitude < 30f)
			{
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// The first three pillars use a fixed seed, so they stand in the same places every time. The
	/// seed is then taken from the clock. Every second, if fewer than three pillars exist and no
	/// fireball attack is running, a new pillar is announced by the crosshair after a random 2 to 6
	/// s.
	/// </summary>
	private IEnumerator SpawnStalags()
	{
		PlayerEvent_Stalag.stalags.RemoveAll((PlayerEvent_Stalag item) => item == null);
		Random.seed = 3;
		SpawnStalag(false);
		SpawnStalag(false);
		SpawnStalag(false);
		Random.seed = (int)(Time.time * 10f);
		while (true)
		{
			if (!fireballAttack && PlayerEvent_Stalag.stalags.Count < 3)
			{
				yield return new WaitForSeconds(Random.Range(2f, 6f));
				if (!fireballAttack)
				{
					SpawnStalag(true);
				}
			}
			yield return new WaitForSeconds(1f);
		}
	}

	/// <summary>
	/// The pillar is created at y -10, out of sight. Up to 15 random spots are tried to keep it at
	/// least 10 units (squared 100) from every other pillar. If all 15 fail, the last candidate is
	/// used anyway.
	/// </summary>
	private void SpawnStalag(bool withCrosshair)
	{
		GameObject stalag = Object.Instantiate(stalagPrefab, new Vector3(0f, -10f, 0f), Quaternion.identity) as GameObject;
		stalag.transform.localScale = new Vector3(4.5f, stalag.transform.localScale.y, 4.5f);
		Vector3 stalagPosition = Vector3.zero;
		bool tooClose = true;
		for (int i = 0; tooClose && i < 15; i++)
		{
			tooClose = false;
			stalagPosition = GetStalagPosition();
			for (int j = 0; j < PlayerEvent_Stalag.stalags.Count; j++)
			{
				Vector3 toStalag = stalagPosition - PlayerEvent_Stalag.stalags[j].transform.position;
				if (toStalag.sqrMagnitude < 100f)
				{
					tooClose = true;
					break;
				}
			}
		}
		// Pillars placed with the crosshair are positioned later by WaitForCrossHair. The initial
		// pillars appear at once with their push trigger turned off.
		if (withCrosshair)
		{
			StartCoroutine(WaitForCrossHair(stalag, stalagPosition));
			return;
		}
		stalag.transform.position = stalagPosition;
		stalag.GetComponent<PlayerEvent_Stalag>().Instantiate();
		stalag.GetComponent<PlayerEvent_Stalag>().pushTrigger.gameObject.SetActive(false);
		stalag.GetComponent<PlayerEvent_Stalag>().EnableStalagRigidbody();
		stalag.GetComponent<PlayerEvent_Stalag>().stalagRigidbodyCollider.challengeG09 = this;
		stalag.transform.parent = base.transform;
	}

	/// <summary>
	/// All calls share one crosshair object. It springs to scale 5 over 1 s, starts shrinking at
	/// 1.2 s, the pillar drops in at 1.5 s and the crosshair is hidden at 1.8 s.
	/// </summary>
	private IEnumerator WaitForCrossHair(GameObject instace, Vector3 pos)
	{
		crossHairChild.SetActive(true);
		crossHairChild.transform.position = new Vector3(pos.x, crossHairChild.transform.position.y, pos.z);
		iTween.ScaleTo(crossHairChild, iTween.Hash("scale", new Vector3(5f, 5f, 5f), "time", 1f, "easetype", iTween.EaseType.spring));
		yield return new WaitForSeconds(1.2f);
		iTween.ScaleTo(crossHairChild, iTween.Hash("scale", new Vector3(0.2f, 0.2f, 0.2f), "time", 0.5f, "easetype", iTween.EaseType.easeOutQuad));
		yield return new WaitForSeconds(0.3f);
		instace.transform.position = pos;
		instace.GetComponent<PlayerEvent_Stalag>().Instantiate();
		instace.GetComponent<PlayerEvent_Stalag>().EnableStalagRigidbody();
		instace.GetComponent<PlayerEvent_Stalag>().stalagRigidbodyCollider.challengeG09 = this;
		instace.transform.parent = base.transform;
		yield return new WaitForSeconds(0.3f);
		crossHairChild.SetActive(false);
	}

	/// <summary>
	/// Random point on a ring 16 to 23 units from the arena centre, at the fixed pillar height
	/// 3.41.
	/// </summary>
	private Vector3 GetStalagPosition()
	{
		Vector3 position = Quaternion.Euler(0f, Random.Range(0f, 360f), 0f) * new Vector3(0f, 0f, 1f);
		position = position.normalized * Random.Range(16f, 23f);
		position.y = 3.41f;
		return position;
	}

	/// <summary>
	/// Makes the coach charge whoever threw the ball, unless the ball has no sender, was thrown by
	/// the coach, or the coach is already stunned or busy with another attack. A running voice line
	/// is cut off. The roar is queued 0.1 s after the trigger clip ends, and the per-stun hit
	/// counter is reset.
	/// </summary>
	private void CheckIfShouldCharge(BallScript ball)
	{
		if (charging || stunned || !ball.sender || !(ball.sender != coach) || fireballAttack || fireballSpawning || meleeAttack)
		{
			return;
		}
		if (talking)
		{
			if ((bool)currentLine)
			{
				currentLine.Stop();
			}
			talking = false;
		}
		s_CoachTriggered.PlaySound();
		s_ChargeRoar.PlaySound(s_CoachTriggered.GetComponent<AudioSource>().clip.length + 0.1f);
		s_Charge.GetComponent<AudioSource>().loop = true;
		StartCoroutine(CoachLookAtTarget(ball.sender.transform));
		aiDemonCoach.Charge(ball.sender);
		hits = 0;
	}

	/// <summary>
	/// Turns the coach's head fully toward the target for 0.5 s, then fades the look weight to zero
	/// over about a second and releases the target.
	/// </summary>
	private IEnumerator CoachLookAtTarget(Transform lookAt)
	{
		coach.playerAnimator.AnimatorLookAtTransform(lookAt);
		coach.playerAnimator.AnimatorLookAtWeight(1f);
		yield return new WaitForSeconds(0.5f);
		float i = 0f;
		while (i < 1f)
		{
			coach.playerAnimator.AnimatorLookAtWeight(1f - i);
			yield return 0;
			i += Time.deltaTime;
		}
		coach.playerAnimator.AnimatorLookAtWeight(0f);
		coach.playerAnimator.AnimatorLookAtTransform(null);
	}

	/// <summary>
	/// Reacts only to balls thrown at the coach by someone else before the fight ends. The ball
	/// bounces off, the coach may charge the thrower if it is not stunned and not holding a ball,
	/// and damage is applied in every case.
	/// </summary>
	public override void B_PlayerHit(PlayerMove player, BallScript ball)
	{
		if (_challengeEnded || player != coach || !(ball.sender != coach))
		{
			return;
		}
		s_ImpactAnnoy.PlaySound();
		ball.HitFloor(false);
		ball.RandomJumpBack();
		if (!stunned && !coach.playerShoot.hasBall)
		{
			CheckIfShouldCharge(ball);
		}
		TakeDamage(ball.transform);
	}

	/// <summary>
	/// A stunned coach takes 10 for each of the first maxHitsPrCharge hits and 1 after that, and a
	/// fourth hit in one stun reports achievement 0. An unstunned coach takes 1, but nothing at
	/// exactly 1 health, so that last point needs a stun. Casual multiplies the damage by 1.44, so
	/// a stunned hit deals 14.4.
	/// </summary>
	private void TakeDamage(Transform hitObj)
	{
		float damage = 1f;
		if (stunned)
		{
			if (hits < maxHitsPrCharge)
			{
				damage = 10f;
			}
			hits++;
			if (hits >= 4)
			{
				GameManager.gameManager.challengeManager.SetChallengeAchievement(0, true, true);
			}
		}
		else if (coachHealth == 1f)
		{
			damage = 0f;
		}
		if (challengeDifficulty == BaseChallenge.ChallengeDifficulty.CASUAL)
		{
			damage *= 1.44f;
		}
		if (!(coachHealth > 0f))
		{
			return;
		}
		coachHealth -= damage;
		// The else-if raises mineCount one step per hit: below 80 it becomes 1, and a later hit
		// below 60 makes it 2, except on casual.
		if (coachHealth < 80f && mineCount == 0)
		{
			mineCount = 1;
		}
		else if (coachHealth < 60f && mineCount == 1 && challengeDifficulty != BaseChallenge.ChallengeDifficulty.CASUAL)
		{
			mineCount = 2;
		}
		GameManager.gameManager.challengeManager.SetHealthBar(coachHealth);
		Vector3 direction = hitObj.position - coachObjTransform.position;
		direction.y = 0f;
		if (stunned)
		{
			aiDemonCoach.TakeDamage(direction.normalized);
		}
		if (coachHealth <= 0f)
		{
			_challengeEnded = true;
			StartCoroutine(WinChallenge(hitObj.gameObject));
		}
	}

	private bool HitStalag()
	{
		for (int i = 0; i < PlayerEvent_Stalag.stalags.Count; i++)
		{
			if (PlayerEvent_Stalag.stalags[i].IsUp() && (PlayerEvent_Stalag.stalags[i].transform.position - coachObjTransform.position).sqrMagnitude < 30f)
			{
				PlayerEvent_Stalag.stalags[i].TakeDamage(-coachObjTransform.forward * 100f);
				CameraScript.cameraScript.StartShake(-0.1f, 2f);
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Starts the thrown-fireball coroutine so callers outside this class can launch one without
	/// managing coroutines.
	/// </summary>
	public void SpawnFireBall(Vector3 start, Vector3 end, bool lava)
	{
		StartCoroutine(SpawnFireBallEnumerator(start, end, lava));
	}

	/// <summary>
	/// Throws a fireball along an arc through an apex 80% of the way to end, at 14 to 20 high, and
	/// lands it 2 units below end. iTween's oncomplete calls DestroyShadow on this object, and the
	/// loop below treats the shadow's disappearance as the landing. The fire particles are detached
	/// so they linger for 1 s after the ball is gone.
	/// </summary>
	private IEnumerator SpawnFireBallEnumerator(Vector3 start, Vector3 end, bool lava)
	{
		List<Vector3> ballPos = new List<Vector3>();
		Vector3 item = end;
		Vector3 airPos = Vector3.Lerp(start, end, 0.8f);
		airPos.y = Random.Range(14f, 20f);
		ballPos.Add(airPos);
		ballPos.Add(item - new Vector3(0f, 2f, 0f));
		GameObject fireballInstance = Object.Instantiate(fireballPrefab, start, Quaternion.identity) as GameObject;
		fireballInstance.transform.parent = base.transform;
		Transform shadow = fireballInstance.transform.GetChild(1);
		shadow.parent = base.transform;
		fireballInstance.transform.GetChild(0).GetChild(0).localScale = new Vector3(0.1f, 0.1f, 0.1f);
		fireballInstance.SetActive(true);
		iTween.ScaleTo(fireballInstance.transform.GetChild(0).GetChild(0).gameObject, Vector3.one * Random.Range(18f, 22f), Random.Range(0.3f, 0.4f));
		iTween.MoveTo(fireballInstance, iTween.Hash("path", ballPos.ToArray(), "speed", 50f + Random.Range(-8f, 8f), "easetype", iTween.EaseType.linear, "oncomplete", "DestroyShadow", "oncompleteparams", shadow.gameObject, "oncompletetarget", base.gameObject));
		Transform firballTransform = fireballInstance.transform;
		while ((bool)shadow)
		{
			Vector3 position = firballTransform.position;
			shadow.position = new Vector3(position.x, -0.12f, position.z);
			// The shadow grows with the ball's height: 3 units wide at ground level, 4 at y 10.
			shadow.localScale = (3f + position.y * 0.1f) * Vector3.one;
			yield return 0;
		}
		ParticleSystem fire = fireballInstance.GetComponent<FireBall>().fire;
		fire.enableEmission = false;
		fire.transform.parent = null;
		Object.Destroy(fireballInstance);
		CameraScript.cameraScript.StartShake(0.1f, 0.8f);
		if (lava)
		{
			AddLavaAt(item);
		}
		yield return new WaitForSeconds(1f);
		Object.Destroy(fire.gameObject);
	}

	private void DestroyShadow(GameObject shadow)
	{
		s_PukeSplash.PlaySound();
		Object.Destroy(shadow);
	}

	/// <summary>
	/// Lava is only placed inside the arena, within about 28.3 units (squared 800) of the centre,
	/// and removed after 2 to 3 s plus a 0.3 s despawn animation.
	/// </summary>
	public void AddLavaAt(Vector3 position)
	{
		if (position.sqrMagnitude < 800f)
		{
			GameObject gameObject = Object.Instantiate(lavaPrefab, position, Quaternion.Euler(0f, Random.Range(0f, 360f), 0f)) as GameObject;
			gameObject.transform.parent = base.transform;
			gameObject.SetActive(true);
			StartCoroutine(DespawnLava(gameObject));
		}
	}

	private IEnumerator DespawnLava(GameObject lava)
	{
		yield return new WaitForSeconds(Random.Range(2f, 3f));
		lava.transform.GetChild(2).GetComponent<Animator>().SetTrigger("Despawn");
		yield return new WaitForSeconds(0.3f);
		Object.Destroy(lava);
	}

	/// <summary>
	/// Fires four fissures in a fan. Directions are i times 12 degrees from a start turned minus 24
	/// degrees, giving minus 24, minus 12, 0 and plus 12 around the coach's facing. Each fissure
	/// and its invisible fireball are placed 0.5 to 2 units from the arena centre along that
	/// direction, because EvaluateChallenge pushes shotgun balls outward along their position
	/// vector.
	/// </summary>
	public void ShotgunShootFireballs()
	{
		s_Spreadshot.PlaySound();
		int fissureCount = 4;
		float fanStep = fissureCount * 3f;
		Vector3 firstDirection = Quaternion.Euler(0f, -fissureCount / 2f * fanStep, 0f) * coachObjTransform.forward;
		CameraScript.cameraScript.StartShake(-0.8f, 0.22f);
		for (int i = 0; i < fissureCount; i++)
		{
			Vector3 direction = Quaternion.Euler(0f, i * fanStep, 0f) * firstDirection;
			GameObject fissure = Object.Instantiate(fissurePrefab, direction * Random.Range(0.5f, 2f), Quaternion.identity) as GameObject;
			Transform fissureTransform = fissure.transform;
			fissureTransform.forward = Quaternion.Euler(0f, 90f, 0f) * direction;
			for (int j = 0; j < 12; j++)
			{
				fissureTransform.GetChild(j).GetChild(0).localEulerAngles = new Vector3(270f, Random.Range(0f, 360f), 0f);
			}
			fissure.transform.parent = base.transform;
			fissure.GetComponent<Animation>()["Take 001"].speed = fireballSpeed * 1.6f;
			fissure.SetActive(true);
			GameObject fireball = Object.Instantiate(invisibleFireballPrefab, direction * Random.Range(0.5f, 2f), Quaternion.identity) as GameObject;
			fireball.transform.parent = base.transform;
			fireball.GetComponent<FireBall>().fissure = fissure;
			shotgunFireballs.Add(fireball.transform);
			fireball.SetActive(true);
		}
	}

	/// <summary>
	/// Marks the coach as talking and lip-syncs one clip, then optionally a second, for their clip
	/// lengths. The sounds themselves must already have been started by the caller.
	/// </summary>
	private IEnumerator StartTalking(AudioSource audioSource, AudioSource nextSource = null)
	{
		talking = true;
		currentLine = audioSource;
		coachAnimator.SetTalk(true, currentLine);
		yield return new WaitForSeconds(currentLine.clip.length);
		if (nextSource != null)
		{
			currentLine = nextSource;
			coachAnimator.SetTalk(true, currentLine);
			yield return new WaitForSeconds(currentLine.clip.length);
		}
		currentLine = null;
		talking = false;
	}

	/// <summary>
	/// Waits for any coach line to finish, then holds talking for the whole dialog so no puke
	/// attack or coach line starts during it. The dialog runs at least 1 s and then until the
	/// dialog manager reports it closed, checked every 0.1 s.
	/// </summary>
	private IEnumerator StartChallengeDialog(int dialog)
	{
		while (talking)
		{
			yield return 0;
		}
		talking = true;
		dialogTalking = true;
		s_HeidiAdvice.PlaySound();
		heidiAnimator.SetTalk(true, s_HeidiAdvice.GetAudioSource());
		heidiAnimator.SetFacialExpression(BaseAnimator.FacialExpressions.Worried);
		GameManager.gameManager.dialogManager.StartIngameDialog("InGame", 4, -1, dialog, BaseAnimator.FacialExpressions.Worried);
		yield return new WaitForSeconds(1f);
		while (GameManager.gameManager.dialogManager.dialogActive)
		{
			yield return new WaitForSeconds(0.1f);
		}
		heidiAnimator.SetTalk(false, null);
		talking = false;
		dialogTalking = false;
	}

	/// <summary>
	/// Removes the single-player AI components added in DuringStartTransaction before the base
	/// cleanup runs.
	/// </summary>
	public override void OnChallengeDestroy()
	{
		if (GameManager.gameManager.singlePlayer)
		{
			Object.Destroy(GameManager.gameManager.Characters[0].gameObject.GetComponent<AISingleplayerDemonCoach>());
			Object.Destroy(GameManager.gameManager.Characters[1].gameObject.GetComponent<AISingleplayerDemonCoach>());
		}
		base.OnChallengeDestroy();
	}
}
