/*
 * Runs a two-phase boss fight against a demon. In the first phase its two hands chase the nearest
 * standing challenger and slam, punch the ground or clap, and ball hits on them cost health. When
 * health falls under 30 the hands withdraw and the head phase starts, with eye lasers, fireball
 * sprays and skeleton waves; in this phase only hits on the exposed eyes do damage. Almost all
 * behaviour runs as parallel coroutines started from StartUp and DuringStartTransaction, which
 * coordinate through shared fields such as currentHandAttack, currentHandstate, givingHint,
 * talking and handsDone. The fight fails once every challenger is ragdolled and is won when an eye
 * hit drives health below zero.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class ChallengeG10SuperDemon : BaseChallenge {

	/// <summary>
	/// Skeleton spawn points. HandleSkeletons and the post-eye-hit wave pick them at random, and
	/// SpawnSkeletonsAttack uses the first and the last, so the list needs at least one entry.
	/// </summary>
	public List<Transform> spawnPositions = new List<Transform>();
	/// <summary>
	/// True while a voice line or hint dialog is playing. The fist and clap taunts are skipped
	/// while it is set, and StartChallengeDialog waits for it to clear.
	/// </summary>
	private bool talking;
	/// <summary>
	/// Audio source that StartTalking is timing. B_Hit stops it when an eye is hit so the hurt line
	/// can play instead.
	/// </summary>
	private AudioSource currentLine;
	public GameObject skeletonAnimator;
	public GameObject skeletonRagdoll;
	public BaseAnimator heidiAnimator;
	/// <summary>
	/// Shared attack lock. Only none or slam lets a hand start a slam in FollowPlayer, and
	/// DemonHandsAI starts a fist or clap only from none.
	/// </summary>
	public enum HandsAttacking
	{
		none,
		slam,
		fist,
		clap
	}
	
	/// <summary>
	/// Starting at slam still allows slams, but it holds back the scheduled fist and clap until the
	/// first slam finishes and resets this to none.
	/// </summary>
	public HandsAttacking currentHandAttack = HandsAttacking.slam;
	/// <summary>
	/// Set while a hint dialog runs. Every AI loop and the slam check test it, so the demon starts
	/// nothing new during a hint.
	/// </summary>
	private bool givingHint;

	/// <summary>
	/// Living skeletons in spawn order. The count is compared with maxSkeletons, and the position
	/// in the list decides each skeleton's mindset in SetSkeletonOverride.
	/// </summary>
	public List<PlayerMove> skeletons = new List<PlayerMove>();
	public bool spawnSkeletons = true;

	public float laserCooldown = 20f;
	private float lastLaserAttack;
	/// <summary>
	/// Last-attack times are absolute Time.time values. With the defaults the first fist is allowed
	/// after Time.time 11 (-4 + 15) and the first clap after 15 (5 + 10).
	/// </summary>
	private float lastFistAttack = -4f;
	public float fistCooldown = 15f;
	private float lastClapAttack = 5f;
	public float clapCooldown = 10f;
	public float fireBallCooldown = 8f;

	/// <summary>
	/// Pools removed in OnChallengeDestroy.
	/// </summary>
	public List<BallGraphics> stalagRockPools = new List<BallGraphics>();
	/// <summary>
	/// Rock children of roof-rock pools, three added per pool. Destroyed entries are pruned in
	/// EvaluateChallenge, and fewer than six must remain before a fist attack or another timed
	/// roof-rock drop.
	/// </summary>
	public List<GameObject> stalagRocks = new List<GameObject>();
	public List<int> stalagRockAmount = new List<int>();
	public GameObject stalagPrefab;
	private float lastFireBallAttack;
	public float smallfireBallCooldown = 15f;
	public bool doingSmallFireBallAttack;
	private float lastSmallFireBallAttack;
	public float skeletonCooldown = 20f;
	private float lastSkeletonAttack;

	/// <summary>
	/// Switches the fight from the hand phase to the head phase. It ends DemonHandsAI's loop and
	/// changes how B_Hit scores damage.
	/// </summary>
	public bool handsDone;
	/// <summary>
	/// Starts at 100 and is reset to 50 when the head phase begins. Example at normal difficulty:
	/// 4.5 per hand hit crosses below 30 on the 16th hit (28), then 9 per eye hit goes below 0 on
	/// the 6th (-4). Casual takes 12 hand hits (28) and 4 eye hits (-10).
	/// </summary>
	public float demonHealth = 100f;

	public Level_Hell levelHell;
	public Renderer coachBody;
	public Transform coachTransform;
	public PlayerVisuals coachPV;
	/// <summary>
	/// Lerp rate per second for hand movement.
	/// </summary>
	private float handSpeed = 0.5f;
	/// <summary>
	/// Smallest allowed |x| for a hand parent. It keeps the left hand at x ≤ -11 and the right at x
	/// ≥ 11 except while the clap controls them.
	/// </summary>
	private float handThreshold = 11f;

	public Transform blurScreen;

	/// <summary>
	/// Movement modes read by FollowPlayer. forceFollow chases across the middle, outside parks the
	/// hands at x = ±45, and toZero hands full control of position to the clap coroutine.
	/// </summary>
	public enum HandsMovement
	{
		follow,
		forceFollow,
		outside,
		standStill,
		toZero
	}
	public HandsMovement currentHandstate;

	/// <summary>
	/// When false, LookAtPlayer stops steering the eyes so the laser and LookAround can aim them.
	/// </summary>
	private bool lookAfterPlayer = true;
	private float headAfterPlayerSpeed = 1f;

	public GameObject eyes;
	public GameObject handL, handR;
	private FinalBossHandAnimator handLAnimator, handRAnimator;
	public Transform handLShadow, handRShadow;
	public Transform palmCenterL, palmCenterR;
	public Transform handLShadowCircle, handRShadowCircle;
	public Transform handLShadowClap, handRShadowClap;
	public Transform handLTriggers, handRTriggers;
	public Transform fistLTrigger, fistRTrigger;
	public Renderer headDownShadow;

	public Color eyePopColor;
	public Color eyeHitColor;
	public Color laserEye1, laserEye2;

	/// <summary>
	/// While true, UpdateShadow pins the fist triggers to the palm centres every frame.
	/// </summary>
	private bool fistTriggersOn;
	private float handsDamage = 4.5f;

	/// <summary>
	/// Set by B_Hit on an eye hit; SpawnSkeletonsAttack polls it to end the vulnerable window
	/// early.
	/// </summary>
	private bool eyesTookDamage;
	private float eyesDamage = 9f;
	public GameObject eyeLaserL;
	public GameObject eyeLaserR;
	public FinalBossFaceAnimator faceAnimator;

	public GameObject crossHair;

	public GameObject roofRocksPrefab;
	public GameObject stalagRocksPoolPrefab;

	public GameObject fireballPrefab;
	public GameObject fireballSmallPrefab;
	private List<GameObject> bigFireballs = new List<GameObject>();
	private List<Transform> smallFireBalls = new List<Transform>();
	private List<Vector3> smallFireBallsForward = new List<Vector3>();

	private bool failed;
	private bool challengeDone;

	public GameObject spawnEffectPrefab;

	/// <summary>
	/// Gaze target shared by LookAtPlayer, LookAround and HeadAttackEnumerator; whichever writes
	/// last wins.
	/// </summary>
	private Transform lookAtPlayer;
	/// <summary>
	/// Kills of non-challengers during the current laser, counted toward achievement 0.
	/// </summary>
	private int laserKills;

	public SoundScript s_BurpFire;
	public SoundScript s_FireballExplode;
	public SoundScript s_SlapPlayersR,s_SlapPlayersL,s_PunchGround,s_Clap,s_HurtHandsBall,s_HurtHandsRock,s_ChangeState,s_Laser,s_RapidFireball,s_Taunt,s_ClapPlayers,s_ShakeGround,s_Hurt,s_HeidiAdvise,s_FallDown1,s_FallDown2,s_OpenPortal,s_Impact;
	/// <summary>
	/// Gameplay values from here on are overwritten by SetChallengeDifficulty.
	/// </summary>
	private int maxSkeletons = 5;
	private float laserSpeed = 0.17f;
	private bool circleShadowOn = false;



	private float laserDuration = 10f;
	/// <summary>
	/// Set by ClapShadow in the middle of a clap. UpdateShadow then stops moving the normal hand
	/// shadows while the clap shadows fade in.
	/// </summary>
	public bool inClap;
	public bool inLaserAttack, hasVulnerableEyes;
	/// <summary>
	/// Number of extra skeletons spawned after a successful eye hit.
	/// </summary>
	private int skeletonsAfterEye = 4;

	/// <summary>
	/// Hint clips indexed by the dialog number passed to StartChallengeDialog. Index 0 is used in
	/// the hand phase and 1 after a missed eye window.
	/// </summary>
	public List<AudioClip> advices = new List<AudioClip>();

	/// <summary>
	/// Places the first two characters at fixed arena points before the base placement runs;
	/// Characters needs at least two entries.
	/// </summary>
	public override void PlaceCharacters()
	{
		GameManager.gameManager.Characters[0].transform.position = new Vector3(-11.45f,0f,-0.56f);
		GameManager.gameManager.Characters[1].transform.position = new Vector3(-5.64f,0f,7.17f);
		base.PlaceCharacters();
	}

	/// <summary>
	/// Starts the parallel coroutines: one follower per hand (true marks the left hand), the gaze,
	/// skeleton spawning and the hand attack scheduler. The opening taunt goes through
	/// StartTalking, so fist and clap taunts stay silent while it plays. CanRestartAfter restores
	/// canRestart three seconds later, undoing the false set in DuringStartTransaction.
	/// </summary>
	public override void StartUp()
	{
		CameraScript.cameraScript.SetCameraStoryOffset(true);
		base.StartUp();
		StartCoroutine(FollowPlayer(this.handL, true));
		StartCoroutine(FollowPlayer(this.handR, false));
		StartCoroutine(LookAtPlayer());
		StartCoroutine(HandleSkeletons());
		StartCoroutine(DemonHandsAI());

		GameManager.gameManager.roundEnded = false;

		s_Taunt.PlaySound();
		faceAnimator.SetTalk(s_Taunt.GetAudioSource());
		StartCoroutine(StartTalking(s_Taunt.GetAudioSource()));

		StartCoroutine(DialogHitHands());
		StartCoroutine(CanRestartAfter());
	}

	/// <summary>
	/// Casual gives larger damage per hit, fewer skeletons, slower hands and lasers, and shorter
	/// lasers. The other branch repeats the field defaults so that switching back restores them.
	/// </summary>
	public override void SetChallengeDifficulty(BaseChallenge.ChallengeDifficulty d)
	{
		base.SetChallengeDifficulty(d);
		if(challengeDifficulty == BaseChallenge.ChallengeDifficulty.CASUAL)
		{
			handsDamage = 6f;
			eyesDamage = 15f;
			maxSkeletons = 3;
			handSpeed = 0.4f;
			laserSpeed = 0.14f;
			laserDuration = 6f;
			skeletonsAfterEye = 3;
		}
		else
		{
			handsDamage = 4.5f;
			eyesDamage = 9f;
			maxSkeletons = 5;
			handSpeed = 0.5f;
			laserSpeed = 0.17f;
			laserDuration = 10f;
			skeletonsAfterEye = 4;
		}
	}

	/// <summary>
	/// Every 20 seconds, while health is still above 90, plays hint 0 and then schedules itself
	/// again once the dialog ends. At normal difficulty two hand hits (91) still trigger it and
	/// three (86.5) stop it for good; on casual one hit (94) does not stop it but two (88) do.
	/// </summary>
	IEnumerator DialogHitHands()
	{
		yield return new WaitForSeconds(20f);
		if(demonHealth > 90f)
		{
			yield return StartCoroutine(StartChallengeDialog(0));
			StartCoroutine(DialogHitHands());
		}
	}

	public override void DuringStartTransaction()
	{
		base.DuringStartTransaction();
		if(GameManager.gameManager.musicManager)
		{
			GameManager.gameManager.musicManager.ToggleFinalBossMusic(true);
		}

		// Hides the coach body and shows the boss hands and their shadows in its place.
		this.coachBody.enabled = false;
		this.handL.SetActive(true);
		this.handLShadow.gameObject.SetActive(true);
		this.handR.SetActive(true);
		this.handRShadow.gameObject.SetActive(true);
		// Caches the hand animators. FistAttackEnumerator, ClapAttackEnumerator and
		// StartDemonHeadAI use these cached references, so this has to run before any of them.
		handLAnimator = this.handL.GetComponent<FinalBossHandAnimator>();
		handRAnimator = this.handR.GetComponent<FinalBossHandAnimator>();
		StartCoroutine(UpdateShadow());

		// Attaches the blur screen to the camera, 12.2 units in front of it with no local
		// rotation.
		this.blurScreen.gameObject.SetActive(true);
		blurScreen.parent = CameraScript.cameraScript.transform;
		blurScreen.localEulerAngles = Vector3.zero;
		blurScreen.localPosition = new Vector3(0f,0f,12.2f);

		// Colours the crosshair template and hides it; WaitForCrossHair clones it for every
		// stalagmite drop.
		crossHair.transform.GetChild(0).GetComponent<Renderer>().material.color = PlayerPublic.playerPublic.clothesColorTeam[2];
		crossHair.SetActive(false);
		StartCoroutine(SpawnStalags());
		this.levelHell = (GameManager.gameManager.currentLevel as Level_Hell);
		this.levelHell.SetFinalLevel(true);
		// Makes the hands auto-aim targets; StartDemonHeadAI removes them again.
		GameManager.gameManager.AutoAimObjects.Add(handL.GetComponent<AutoAimObj>());
		GameManager.gameManager.AutoAimObjects.Add(handR.GetComponent<AutoAimObj>());

		// In single player both characters get the boss-specific AI component, which
		// OnChallengeDestroy removes.
		if(GameManager.gameManager.singlePlayer)
		{
			GameManager.gameManager.Characters[0].gameObject.AddComponent<AISingleplayerSuperDemon>();
			GameManager.gameManager.Characters[1].gameObject.AddComponent<AISingleplayerSuperDemon>();
		}
		canRestart = false;
	}

	IEnumerator CanRestartAfter()
	{
		yield return new WaitForSeconds(3f);
		canRestart = true;
	}

	/// <summary>
	/// Places three stalagmites immediately, then keeps topping up to three. Each top-up waits 2 to
	/// 6 seconds and drops a stalagmite with a crosshair warning. The list is checked once a
	/// second.
	/// </summary>
	IEnumerator SpawnStalags()
	{
		PlayerEvent_Stalag.stalags.RemoveAll(item => item == null);
		// A fixed seed makes the opening three positions the same every run. The seed is then
		// reset from the clock so later drops vary.
		Random.seed = 14;
		SpawnStalag(false);
		SpawnStalag(false);
		SpawnStalag(false);
		Random.seed = (int)(Time.time * 10f);
		while(true)
		{
			if(PlayerEvent_Stalag.stalags.Count < 3)
			{
				yield return new WaitForSeconds(Random.Range(2f,6f));
				SpawnStalag(true);
			}
			yield return new WaitForSeconds(1f);
		}
	}

	/// <summary>
	/// Every 2 to 6 seconds spawns one skeleton at a random spawn point, unless spawning is paused
	/// or the cap is reached.
	/// </summary>
	IEnumerator HandleSkeletons()
	{
		while(true)
		{
			yield return new WaitForSeconds(Random.Range(2f,6f));
			if(spawnSkeletons && skeletons.Count < maxSkeletons)
			{
				StartCoroutine(SpawnSkeleton(this.spawnPositions[Random.Range(0,this.spawnPositions.Count)].position));
			}
		}
	}

	/// <summary>
	/// Shows a portal effect, then half a second later creates the skeleton there.
	/// SpawnSkeletonsAttack uses this path too, and so does the post-eye-hit wave, which does not
	/// check maxSkeletons.
	/// </summary>
	IEnumerator SpawnSkeleton(Vector3 position)
	{
		s_OpenPortal.PlaySound();
		GameObject spawnEffect =  Instantiate(spawnEffectPrefab,position,this.spawnEffectPrefab.transform.rotation) as GameObject;
		spawnEffect.transform.parent = this.transform;
		spawnEffect.SetActive(true);
		yield return new WaitForSeconds(0.5f);
		int difficulty = challengeDifficulty == ChallengeDifficulty.CASUAL ? 24 : 11;
		GameObject skeletonInstance = GameManager.gameManager.SpawnPlayer(7, true, 2, 55, difficulty, -1);
		skeletonInstance.transform.position = position;
		PlayerMove skeletonPM = skeletonInstance.GetComponent<PlayerMove>();
		skeletonPM.SetSpecialPlayer(true, 1, 1f);
		skeletonInstance.name = "Skeleton";
		skeletonPM.SetCustomAnimator(this.skeletonAnimator, this.skeletonRagdoll);
		skeletonPM.EnablePlayerMove();
		// Tunes the skeleton AI so it never dodges balls, ignores path avoidance and cannot catch.
		skeletonPM.AIscript.defensiveThreshold = -10f;
		skeletonPM.AIscript.difficulty.dodgeForBall = false;
		skeletonPM.AIscript.difficulty.dodgeFromBall = false;
		skeletonPM.AIscript.ignorePathAvoidInfluence = true;
		skeletonPM.playerShoot.catchBall = false;
		skeletonPM.storyCanNotPickupStun = true;
		// Parenting the skeleton and its move-out object to the challenge keeps them inside the
		// challenge hierarchy.
		skeletonInstance.transform.parent = this.transform;
		skeletonPM.moveOutObject.transform.parent = this.transform;
		// The list entry must exist before SetSkeletonOverride runs so the newcomer gets its
		// mindset.
		skeletons.Add(skeletonPM);
		skeletonPM.playerAnimator.GetUp();
		SetSkeletonOverride();
		// Grows the skeleton from half scale to its own scale over one second.
		iTween.ScaleFrom(skeletonInstance,iTween.Hash(
			"scale",new Vector3(0.5f,0.5f,0.5f),
			"time",1f,
			"islocal",true
			));
		yield return new WaitForSeconds(1.5f);
		Destroy(spawnEffect);
	}




	/// <summary>
	/// The first three listed skeletons get the Null mindset and any further ones run randomly. For
	/// example, with five skeletons, indices 3 and 4 run. When one of the first three dies it is
	/// removed from the list, index 3 moves to 2 on the next call and switches to Null. Destroyed
	/// entries keep their slot but are skipped.
	/// </summary>
	void SetSkeletonOverride()
	{
		for(int i=0;i<skeletons.Count;i++)
		{
			if(skeletons[i])
			{
				if(i < 3)
				{
					skeletons[i].AIscript.forceAIMindset = AIScript.AIMindset.Null;
				}
				else
				{
					skeletons[i].AIscript.forceAIMindset = AIScript.AIMindset.RandomRunning;
				}
			}
		}
	}


	/// <summary>
	/// Turns the body and, when allowed, the eyes toward lookAtPlayer every frame. At first after 2
	/// to 5 seconds, then every 0.5 to 3, a ragdolled target is replaced by a standing one among
	/// the first two challengers; if both stand, the second wins. Needs at least two challengers.
	/// </summary>
	IEnumerator LookAtPlayer()
	{
		this.lookAtPlayer = this.challengee[0].transform;
		float reEvaluatePlayer = Time.time + Random.Range(2f,5f);
		while(true)
		{
			if(Time.time > reEvaluatePlayer)
			{
				reEvaluatePlayer = Time.time + Random.Range(0.5f,3f);
				if(this.lookAtPlayer.GetComponent<PlayerMove>().ragdoll)
				{
					for(int i=0;i<2;i++)
					{
						if(!this.challengee[i].ragdoll)
						{
							this.lookAtPlayer = this.challengee[i].transform;
						}
					}
				}
			}


			Vector3 lookDir = lookAtPlayer.position - coachTransform.position;
			lookDir.y = 0f;

			// The direction is flattened, so only yaw changes. The factor deltaTime / 40 is tiny
			// (about 0.0004 per frame at 60 fps), so the body turns very slowly;
			// headAfterPlayerSpeed scales it further.
			this.coachTransform.forward = Vector3.Lerp(this.coachTransform.forward,lookDir, Time.deltaTime / 40f * headAfterPlayerSpeed);
			if(lookAfterPlayer)
			{
				lookDir = lookAtPlayer.position - this.faceAnimator.leftEye.transform.position;
				// Scaling y by 0.3 flattens the eyes' vertical aim toward the target.
				lookDir.y = lookDir.y * 0.3f;
				this.faceAnimator.leftEye.transform.forward = Vector3.Lerp(this.faceAnimator.leftEye.transform.forward,lookDir, Time.deltaTime / 40f);
				lookDir = lookAtPlayer.position - this.faceAnimator.rightEye.transform.position;
				lookDir.y = lookDir.y * 0.3f;
				this.faceAnimator.rightEye.transform.forward = Vector3.Lerp(this.faceAnimator.rightEye.transform.forward,lookDir, Time.deltaTime / 40f);
			}
			yield return 0;
		}
	}

	/// <summary>
	/// Waits for the end of each frame so it reads the hands' final animated pose before moving
	/// triggers and shadows. It detaches the left hand triggers from their parent, copies that
	/// parent's pose each frame, then applies a correction derived from the left hand's local
	/// angles. Shadows are dropped to y = 0.1 under each hand.
	/// </summary>
	IEnumerator UpdateShadow()
	{
		Transform handLTransform = this.handL.transform;
		Transform handRTransform = this.handR.transform;
		Transform handLTransformChild = this.handL.transform.GetChild(0);
		Transform handRTransformChild = this.handR.transform.GetChild(0);
		Transform handLTriggerParent = this.handLTriggers.parent;
		// After reparenting, unit scale is taken relative to the challenge object rather than the
		// hand hierarchy.
		this.handLTriggers.parent = this.transform;
		this.handLTriggers.localScale = Vector3.one;

		Quaternion rotationOffset = Quaternion.Euler(new Vector3(0f,90f,0f));
		while(true)
		{
			yield return new WaitForEndOfFrame();
			if(fistTriggersOn)
			{
				fistLTrigger.position = palmCenterL.position;
				fistRTrigger.position = palmCenterR.position;
			}

			handLTriggers.position = handLTriggerParent.position;
			handLTriggers.rotation = handLTriggerParent.rotation;
			Vector3 localRotation = handLTriggers.localEulerAngles + new Vector3(90f - handL.transform.localEulerAngles.x,(90f - handL.transform.localEulerAngles.y) * 2f,0f);
			localRotation.z = -localRotation.z;
			localRotation.y -= localRotation.z;
			localRotation.x = -localRotation.x - localRotation.z;
			handLTriggers.localEulerAngles = localRotation;

			// Shadow yaw comes from the corrected trigger yaw plus 180. In normal mode, values
			// above 360 are reduced by 180 (for example a local 200 gives 380, which becomes 200).
			// The shadow then eases 10% of the way there each frame.
			float shadowRotation = 180f + handLTriggers.localEulerAngles.y;
			// During a fist the round shadows replace the hand-shaped ones and follow the hands
			// directly.
			if(circleShadowOn)
			{
				handRShadowCircle.eulerAngles =  new Vector3(270f,handRTransform.eulerAngles.y,0f);
				handRShadowCircle.position = new Vector3(handRTransform.position.x,0.1f,handRTransform.position.z);
				handLShadowCircle.eulerAngles = new Vector3(270f,shadowRotation - 90f,0f);
				handLShadowCircle.position = new Vector3(handLTransform.position.x,0.1f,handLTransform.position.z) + handRShadow.up;
			}
			else
			{
				if(shadowRotation > 360f)
				{
					shadowRotation -= 180f;
				}
				handLShadow.eulerAngles = new Vector3(270f,Mathf.Lerp(handLShadow.eulerAngles.y,shadowRotation,0.1f),0f);
			}
			// During the clap the normal shadows stay where they were; the clap shadows, placed
			// under each hand's first child, track the motion instead.
			if(!inClap)
			{
				handLShadow.position = new Vector3(handLTransform.position.x,0.1f,handLTransform.position.z) + handLShadow.up;
				handRShadow.position = new Vector3(handRTransform.position.x,0.1f,handRTransform.position.z) + handRShadow.up;
			}
			handRShadow.eulerAngles =  new Vector3(270f,handRTransform.eulerAngles.y,0f);

			handRShadowClap.position = new Vector3(handRTransformChild.position.x,0.1f,handRTransformChild.position.z);
			handLShadowClap.position = new Vector3(handLTransformChild.position.x,0.1f,handLTransformChild.position.z);
		}
	}

	/// <summary>
	/// Shadow timeline for one clap. After 0.4 s it sets inClap; after another 0.4 s it crossfades
	/// over 0.4 s from the normal shadows (alpha 0.68 to 0) to the clap shadows (0 to 0.5). It
	/// holds 1.1 s, clears inClap, fades back and hides the clap shadows. This takes about 2.7 s,
	/// against roughly 2.85 s of clap motion in ClapAttackEnumerator.
	/// </summary>
	IEnumerator ClapShadow()
	{
		Material lMaterial = handLShadow.GetChild(0).GetComponent<MeshRenderer>().material;
		Material rMaterial = handRShadow.GetChild(0).GetComponent<MeshRenderer>().material;

		Material lClapMaterial = handLShadowClap.GetChild(0).GetComponent<MeshRenderer>().material;
		Material rClapMaterial = handRShadowClap.GetChild(0).GetComponent<MeshRenderer>().material;

		handLShadowClap.GetChild(0).GetComponent<Renderer>().enabled = true;
		handRShadowClap.GetChild(0).GetComponent<Renderer>().enabled = true;

		Color normalShadowC = Color.white;
		normalShadowC.a = 0.68f;
		Color clapShadowC = Color.white;
		clapShadowC.a = 0f;

		yield return new WaitForSeconds(0.4f);
		this.inClap = true;
		yield return new WaitForSeconds(0.4f);
		for(float f = 0f; f < 0.4f; f += Time.deltaTime)
		{
			clapShadowC.a = (f / 0.4f) * 0.5f;
			normalShadowC.a = (1f - f / 0.4f) * 0.68f;

			lMaterial.color = normalShadowC;
			rMaterial.color = normalShadowC;

			lClapMaterial.color = clapShadowC;
			rClapMaterial.color = clapShadowC;
			yield return 0;
		}
		yield return new WaitForSeconds(1.1f);
		
		this.inClap = false;

		for(float f = 0f; f < 0.4f; f += Time.deltaTime)
		{
			normalShadowC.a = (f / 0.4f) * 0.68f;
			clapShadowC.a = (1f - f / 0.4f) * 0.5f;

			lMaterial.color = normalShadowC;
			rMaterial.color = normalShadowC;

			lClapMaterial.color = clapShadowC;
			rClapMaterial.color = clapShadowC;
			yield return 0;
		}

		handLShadowClap.GetChild(0).GetComponent<Renderer>().enabled = false;
		handRShadowClap.GetChild(0).GetComponent<Renderer>().enabled = false;
	}

	/// <summary>
	/// Pulses a hand shadow as a slam warning. Over 0.3 s it grows to 1.5 times size while alpha
	/// drops from 0.68 to 0.4 (at 0.15 s: scale 1.25, alpha 0.54). It holds 0.1 s, then reverses.
	/// It is started by name so FistAttackEnumerator can cancel it by name.
	/// </summary>
	IEnumerator ChangeShadow(Transform shadow)
	{
		Material shadowMaterial = shadow.GetChild(0).GetComponent<MeshRenderer>().material;

		Color c = Color.white;
		for(float f = 0f; f < 0.3f; f+= Time.deltaTime)
		{
			shadow.localScale = Vector3.one * (1f + f/0.3f * 0.5f);
			c.a = (1f - f/0.3f) * 0.28f + 0.4f;
			shadowMaterial.color = c;
			yield return 0;
		}
		yield return new WaitForSeconds(0.1f);
		for(float f = 0f; f < 0.3f; f+= Time.deltaTime)
		{
			shadow.localScale = Vector3.one * (1f + (1f - f/0.3f) * 0.5f);
			c.a = f/0.3f * 0.28f + 0.4f;
			shadowMaterial.color = c;
			yield return 0;
		}
		yield return 0;
	}

	/// <summary>
	/// Crossfades a hand shadow into its round fist shadow over 0.5 s. It then beats six times,
	/// each beat shrinking the circle from 25 to 20 over 0.3 s, pausing 0.266 s and growing back.
	/// Finally it fades back over 0.25 s. The whole sequence runs about 6.5 s.
	/// </summary>
	IEnumerator FistShadow(Transform circle, Transform normal)
	{
		Color circleShadowC = Color.white;
		circleShadowC.a = (0f);
		Color normalShadowC = Color.white;
		normalShadowC.a = 0.68f;
		Material tempn = normal.GetChild(0).GetComponent<Renderer>().material;
		Material tempc = circle.GetComponent<Renderer>().material;
		circle.GetComponent<Renderer>().enabled = true;
		for(float f = 0f; f < 0.5f; f+= Time.deltaTime)
		{
			circleShadowC.a = (f / 0.5f) * 0.68f;
			normalShadowC.a = (1f - f / 0.5f) * 0.68f;
			tempn.color = normalShadowC;
			tempc.color = circleShadowC;
			yield return 0;
		}

		normalShadowC.a = 0f;
		tempn.color = normalShadowC;
		for(int i=0;i<6;i++)
		{
			yield return new WaitForSeconds(0.1f);

			// In single player, the AI partner of the human player dodges horizontally away from
			// the circle when within 15 units (squared 225) at each beat.
			if(GameManager.gameManager.singlePlayer)
			{
				AIScript ai = GameManager.gameManager.singlePlayerPlayer.AIscript.teammates[0].AIscript;
				Vector3 toPlayer = ai.playerMove.transform.position - circle.position;
				toPlayer.y = 0f;

				if(toPlayer.sqrMagnitude < 15f * 15f)
				{
					ai.DodgeDirection(new Vector2(toPlayer.x,toPlayer.z));
				}
			}

			for(float f = 0f; f < 0.3f; f+= Time.deltaTime)
			{
				circle.localScale = Vector3.one * (20f + (1f - f/0.3f) * 5f);
				yield return 0;
			}
			yield return new WaitForSeconds(0.266f);
			for(float f = 0f; f < 0.3f; f+= Time.deltaTime)
			{
				circle.localScale = Vector3.one * (20f + f/0.3f * 5f);
				yield return 0;
			}
		}

		for(float f = 0f; f < 0.25f; f+= Time.deltaTime)
		{
			normalShadowC.a = f / 0.25f * 0.68f;
			circleShadowC.a = (1f - f / 0.25f) * 0.68f;
			tempn.color = normalShadowC;
			tempc.color = circleShadowC;
			yield return 0;
		}
		circle.GetComponent<Renderer>().enabled = false;
	}

	/// <summary>
	/// Turns the chosen fist's damage trigger on for 0.3 s and smashes nearby stalagmites.
	/// SmashStalags compares squared distance, so 60 means a radius of about 7.7 units.
	/// </summary>
	public void EnableFistTrigger(bool left)
	{
		EnableHandTrigger(left ? fistLTrigger : fistRTrigger,0.3f);
		float range = 60f;
		SmashStalags((left ? fistLTrigger : fistRTrigger).position,range);
	}

	/// <summary>
	/// Relies on child order. Child 0 is the active hit volume and child 1 is the idle one; they
	/// are swapped for wait seconds. A second call inside the window does not extend it, because
	/// the first timer still swaps them back.
	/// </summary>
	public void EnableHandTrigger(Transform triggerParent, float wait)
	{
		triggerParent.GetChild(0).gameObject.SetActive(true);
		triggerParent.GetChild(1).gameObject.SetActive(false);
		StartCoroutine(DisableTriggerAfter(triggerParent,wait));
	}

	IEnumerator DisableTriggerAfter(Transform triggerParent,float wait)
	{
		yield return new WaitForSeconds(wait);
		triggerParent.GetChild(0).gameObject.SetActive(false);
		triggerParent.GetChild(1).gameObject.SetActive(true);
	}

	/// <summary>
	/// Drives one hand per instance; negative marks the left hand, which stays on the x &lt; 0
	/// side. The first pass in the chain of movement branches wins. A hand whose target is on the
	/// other side retreats to x = ±45 unless forceFollow is set. After moving, x is clamped to its
	/// side and the hand is oriented, except in toZero, where the clap owns the hands. A slam
	/// starts when the target is close and no fist, clap or hint is running.
	/// </summary>
	IEnumerator FollowPlayer(GameObject hand, bool negative)
	{
		Transform handParent = hand.transform.parent;
		Transform handTransform = hand.transform;
		Transform followPlayer = challengee[0].transform;

		// Always ends up as the opposite hand's animator, used to decide who resets the attack
		// lock after a slam.
		FinalBossHandAnimator otherHand = handL.GetComponent<FinalBossHandAnimator>();
		if(hand == handL)
		{
			otherHand = handR.GetComponent<FinalBossHandAnimator>();
		}

		float reEvaluatePlayerTime = Time.time + 3f;
		while(true)
		{
			yield return 0;
			if(Time.time > reEvaluatePlayerTime)
			{
				reEvaluatePlayerTime = Time.time + Random.Range(2f,4f);
				float dist = float.MaxValue;
				for(int i=0;i<challengee.Count;i++)
				{
					float tempDist = (handParent.position - challengee[i].transform.position).sqrMagnitude;
					// Ragdolled challengers are skipped; if all are down, the previous target is
					// kept.
					if(!challengee[i].ragdoll && tempDist < dist)
					{
						dist = tempDist;
						followPlayer = challengee[i].transform;
					}
				}
			}

			if(currentHandstate == HandsMovement.forceFollow)
			{
				handParent.position = Vector3.Lerp(handParent.position, followPlayer.position, Time.deltaTime * handSpeed);
			}
			else if(currentHandstate == HandsMovement.outside && negative)
			{
				handParent.position = Vector3.Lerp(handParent.position, new Vector3(-45f,0f,0f), Time.deltaTime * handSpeed * 0.5f);
			}
			else if(negative && followPlayer.position.x > 0f)
			{
				handParent.position = Vector3.Lerp(handParent.position, new Vector3(-45f,0f,0f), Time.deltaTime * handSpeed * 0.5f);
			}
			else if(currentHandstate == HandsMovement.outside && !negative)
			{
				handParent.position = Vector3.Lerp(handParent.position, new Vector3(45f,0f,0f), Time.deltaTime * handSpeed * 0.5f);
			}
			else if(!negative && followPlayer.position.x < 0f)
			{
				handParent.position = Vector3.Lerp(handParent.position, new Vector3(45f,0f,0f), Time.deltaTime * handSpeed * 0.5f);
			}
			else if(currentHandstate == HandsMovement.follow)
			{
				handParent.position = Vector3.Lerp(handParent.position,followPlayer.position, Time.deltaTime * handSpeed);
			}

			if(currentHandstate != HandsMovement.toZero)
			{
				if(negative)
				{
					// Example: a left hand pulled to x = -5 is pushed back to -11.
					handParent.position = new Vector3(Mathf.Clamp(handParent.position.x,-100f,-handThreshold),handParent.position.y,handParent.position.z);
					SetHandTransform(handParent, handTransform, negative);
				}
				else
				{
					handParent.position = new Vector3(Mathf.Clamp(handParent.position.x,handThreshold,100f),handParent.position.y,handParent.position.z);
					SetHandTransform(handParent, handTransform, negative);
				}



				if(!givingHint && currentHandstate != HandsMovement.outside)
				{
					if(currentHandAttack == HandsAttacking.none || currentHandAttack == HandsAttacking.slam)
					{
						// Squared distance 140 means the slam triggers within about 11.8 units of
						// the target.
						if((handParent.position - followPlayer.position).sqrMagnitude < 140f)
						{
							Vector3 startPos = handParent.position;
							// Started by name so that StopCoroutine("ChangeShadow") in the fist
							// attack can cancel the pulse.
							StartCoroutine("ChangeShadow",negative ? handLShadow : handRShadow);
							this.currentHandAttack = HandsAttacking.slam;

							if(negative)
							{
								s_SlapPlayersL.PlaySound();
							}
							else
							{
								s_SlapPlayersR.PlaySound();
							}
							hand.GetComponent<FinalBossHandAnimator>().SlamFlat(true);
							// For 0.5 s the hand closes in at three times normal speed without
							// side clamping, so it can cross the middle to reach the target.
							for(float f = 0f; f < 0.5f; f+= Time.deltaTime)
							{
								handParent.position = Vector3.Lerp(handParent.position,followPlayer.position, Time.deltaTime * handSpeed * 3f);
								SetHandTransform(handParent, handTransform, negative);
								yield return 0;
							}
							// The hit volume is live for 0.4 s, which covers the impact moment
							// below.
							EnableHandTrigger(negative ? handLTriggers : handRTriggers,0.4f);

							if(GameManager.gameManager.singlePlayer)
							{
								AIScript singleplayerAI = GameManager.gameManager.singlePlayerPlayer.AIscript.teammates[0].AIscript;
								Vector3 dodgeDirection = singleplayerAI.transform.position - handParent.position;
								dodgeDirection.y = 0f;
								if(dodgeDirection.sqrMagnitude < 15f * 15f)
								{
									singleplayerAI.DodgeDirection(new Vector2(dodgeDirection.x,dodgeDirection.z));
								}
							}
							
							yield return new WaitForSeconds(0.4f);
							SmashStalags(handParent.position,60f);
							CameraScript.cameraScript.StartShake(-0.2f,0.5f);
							yield return new WaitForSeconds(1f);
							hand.GetComponent<FinalBossHandAnimator>().SlamFlat(false);
							yield return new WaitForSeconds(0.4f);


							// Only x is clamped back to the hand's side; the hand then glides from
							// where the slam left it to this point over 0.6 s.
							Vector3 endPos;
							if(negative)
							{
								endPos = new Vector3(Mathf.Clamp(handParent.position.x,-100f,-handThreshold),handParent.position.y,handParent.position.z);
							}
							else
							{
								endPos = new Vector3(Mathf.Clamp(handParent.position.x,handThreshold,100f),handParent.position.y,handParent.position.z);
							}

							startPos = handParent.position;
							for(float f = 0f; f < 0.6f; f+= Time.deltaTime)
							{
								handParent.position = Vector3.Lerp(startPos, endPos, f/0.6f);
								SetHandTransform(handParent, handTransform, negative);
								yield return 0;
							}

							// The lock stays as it is if the other hand is mid-slam, since that
							// hand will reset it, or if a fist attack has already claimed it.
							if(otherHand.IsSlamming() || this.currentHandAttack == HandsAttacking.fist)
							{

							}
							else
							{
								this.currentHandAttack = HandsAttacking.none;
							}
						}
					}
				}
			}
		}
	}

	/// <summary>
	/// Damages every stalagmite whose squared distance to the hand point is under minDist. Only the
	/// hand's y is zeroed. Destroyed stalagmites are pruned from the shared list first.
	/// </summary>
	void SmashStalags(Vector3 handPosition,float minDist)
	{
		handPosition.y = 0f;
		PlayerEvent_Stalag.stalags.RemoveAll(item => item == null);
		for(int a=0;a<PlayerEvent_Stalag.stalags.Count;a++)
		{
			if(PlayerEvent_Stalag.stalags[a] != this)
			{
				Vector3 player = handPosition - PlayerEvent_Stalag.stalags[a].transform.position;
				if(player.sqrMagnitude < minDist)
				{
					PlayerEvent_Stalag.stalags[a].TakeDamage(player);
				}
			}
		}
	}

	/// <summary>
	/// Points the hand parent at a right angle to its position from the arena origin. Example: a
	/// left hand at (-20,0,0) rotated by +90° faces +z, so the angle to +z is 0, z is not above 0,
	/// and the hand yaw becomes 90. In front (z &gt; 0) the child yaw uses half the angle, behind
	/// it uses double. In front, the left parent's local yaw above 30 is set to 30 and the right's
	/// below 330 is set to 330.
	/// </summary>
	private void SetHandTransform(Transform handParent, Transform handTransform, bool negative)
	{
		handParent.forward = Quaternion.Euler(new Vector3(0f,negative ? 90 : -90,0f)) * handParent.position;
		float angle = Vector3.Angle(new Vector3(0f,0f,1f),handParent.forward);
		if(handParent.position.z > 0f)
		{
			handTransform.localEulerAngles = new Vector3(0f,90f - angle/2f,0f);
		}
		else
		{
			handTransform.localEulerAngles = new Vector3(0f,90f - angle * 2f,0f);
		}
		if(negative)
		{
			if(handParent.position.z > 0f)
			{
				if(handParent.localEulerAngles.y > 30f)
				{
					handParent.localEulerAngles = new Vector3(0f,30f,0f);
				}
			}

		}
		else
		{
			if(handParent.position.z > 0f)
			{
				if(handParent.localEulerAngles.y < 330f)
				{
					handParent.localEulerAngles = new Vector3(0f,330f,0f);
				}
			}
		}
	}

	/// <summary>
	/// Each call moves every small fireball along its stored direction by 0.4 × a random 0.7–1.3 ×
	/// timeScale, a step per call rather than per second. Fireballs beyond about 28.3 units
	/// (squared 800) from the origin are removed. In the head phase, those at z ≥ 20 are exempt
	/// from this check.
	/// </summary>
	public override void EvaluateChallenge()
	{
		base.EvaluateChallenge();
		if(this.smallFireBalls.Count > 0)
		{
			for(int i=0;i<this.smallFireBalls.Count;i++)
			{
				if(this.smallFireBalls[i])
				{
					this.smallFireBalls[i].position += smallFireBallsForward[i] * 0.4f * Random.Range(0.7f,1.3f) * Time.timeScale;
					if(this.smallFireBalls[i].position.z < 20f || !this.handsDone)
					{
						if(this.smallFireBalls[i].position.sqrMagnitude > 800f)
						{
							StartCoroutine(DestroySmallFireball(this.smallFireBalls[i].gameObject, true));
						}
					}
				}
			}
		}

		if(stalagRocks.Count > 0)
		{
			// Pruning destroyed rocks keeps the count of fewer than six, used for fist attacks and
			// roof-rock drops, accurate.
			stalagRocks.RemoveAll(item => item == null);
		}

		// The fight is lost when every challenger is ragdolled at the same time. The failed flag
		// makes FailChallenge start only once.
		if(canDie && challengee.Count > 0)
		{
			if(!failed && !this.challengeDone)
			{
				bool allDead = true;
				for(int i=0;i<challengee.Count;i++)
				{
					if(!challengee[i].ragdoll)
					{
						allDead = false;						
					}
				}
				if(allDead == true)
				{
					failed = true;
					StartCoroutine("FailChallenge");
				}
			}
		}
	}

	/// <summary>
	/// Focuses the camera on the last death with a slowdown, then fades the music 1.5 s later and
	/// ends the challenge as failed after another 1.65 s.
	/// </summary>
	IEnumerator FailChallenge()
	{
		CameraScript.cameraScript.FocusOnTarget(GameManager.gameManager.lastDead);
		GameManager.gameManager.slowMotionManager.HighlightSlowdown();
		yield return new WaitForSeconds(1.5f);
		if(GameManager.gameManager.musicManager)
		{
			GameManager.gameManager.musicManager.LevelMusicFadeOut();
		}
		yield return new WaitForSeconds(1.65f);
		EndChallenge(false);
	}

	/// <summary>
	/// Moves the fight to the head phase. Setting handsDone ends the hand scheduler and changes how
	/// B_Hit scores damage. A running fist is cancelled by name, and its triggers and animations
	/// are restored; a running clap is cancelled too. ClapBreak then throws both hands outward, and
	/// timed roof rocks begin.
	/// </summary>
	public void StartDemonHeadAI()
	{
		GameManager.gameManager.AutoAimObjects.Remove(handL.GetComponent<AutoAimObj>());
		GameManager.gameManager.AutoAimObjects.Remove(handR.GetComponent<AutoAimObj>());
		this.handsDone = true;
		StartCoroutine(DemonHeadAI());

		if(this.currentHandAttack == HandsAttacking.fist)
		{
			StopCoroutine("FistAttackEnumerator");
			this.fistTriggersOn = false;

			handLTriggers.gameObject.SetActive(true);
			handRTriggers.gameObject.SetActive(true);
			fistLTrigger.gameObject.SetActive(false);
			fistRTrigger.gameObject.SetActive(false);

			this.handLAnimator.Fist(false);
			this.handRAnimator.Fist(false);
			this.faceAnimator.Laugh(false);
		}
		else if(this.currentHandAttack == HandsAttacking.clap)
		{
			StopCoroutine("ClapAttackEnumerator");
		}
		this.handLAnimator.SlamFlat(false);
		this.handRAnimator.SlamFlat(false);
		StartCoroutine("ClapBreak");
		StartCoroutine(ConstantRoofRocksSpawn());
	}

	/// <summary>
	/// Each frame while in the hand phase, starts a fist or clap when idle and off cooldown. Each
	/// fist or clap runs to completion before the loop goes on. A fist also needs fewer than six
	/// rocks. They are started by name so StartDemonHeadAI can stop them.
	/// </summary>
	IEnumerator DemonHandsAI()
	{
		while(!this.handsDone)
		{
			if(!givingHint && this.currentHandAttack == HandsAttacking.none && Time.time > lastFistAttack + fistCooldown && stalagRocks.Count < 6)
			{
				lastFistAttack = Time.time;
				yield return StartCoroutine("FistAttackEnumerator");
			}
			if(!givingHint && this.currentHandAttack == HandsAttacking.none && Time.time > lastClapAttack + clapCooldown)
			{
				lastClapAttack = Time.time;
				yield return StartCoroutine("ClapAttackEnumerator");
			}
			// Below 80 health, lava balls are launched without waiting. LavaBallAttack sets
			// lastFireBallAttack at once, which prevents a second launch on the next frame.
			if(!givingHint && this.demonHealth < 80f && Time.time > lastFireBallAttack + fireBallCooldown)
			{
				StartCoroutine(LavaBallAttack());
			}
			yield return 0;
		}
		this.currentHandstate = HandsMovement.outside;
	}

	/// <summary>
	/// After a 2 s taunt, resets health to 50 and swaps the health bar icon. It then cycles through
	/// laser, fireball spray and skeleton wave one at a time, each behind its cooldown. The laser
	/// stamps its time before running; the other two stamp it after finishing, so their cooldowns
	/// count from the end. With lastLaserAttack still 0, the first laser begins at once. The loop
	/// stops once challengeDone is set.
	/// </summary>
	IEnumerator DemonHeadAI()
	{
		s_ChangeState.PlaySound();
		faceAnimator.SetTalk(s_ChangeState.GetAudioSource());
		yield return new WaitForSeconds(2f);
		this.spawnSkeletons = true;
		this.demonHealth = 50f;
		GameManager.gameManager.challengeManager.SetHealthBar(this.demonHealth);
		GameManager.gameManager.challengeManager.UpdateHealthBarIcon("HealthCoach2");
		while(true)
		{
			if(!givingHint && Time.time > lastLaserAttack + laserCooldown)
			{
				lastLaserAttack = Time.time;
				yield return StartCoroutine(HeadAttackEnumerator());
			}
			// The spray also needs at least two stalagmites standing.
			if(!givingHint && Time.time > lastSmallFireBallAttack + smallfireBallCooldown &&  PlayerEvent_Stalag.stalags.Count > 1)
			{
				yield return StartCoroutine(SmallFireBallAttack());
				lastSmallFireBallAttack = Time.time;
			}
			if(!givingHint && Time.time > lastSkeletonAttack + skeletonCooldown)
			{
				yield return StartCoroutine(SpawnSkeletonsAttack());
				lastSkeletonAttack = Time.time;
			}
			yield return 0;

			if(challengeDone)
			{
				break;
			}
		}
	}

	/// <summary>
	/// Opens the eyes for damage for up to 7 s while two skeletons portal in. Any eye hit closes
	/// the window at once. A hit that leaves the demon alive is followed by skeletonsAfterEye extra
	/// skeletons 0.75 s apart. A missed window clears achievement 1 and, while health is still
	/// above 48, plays hint 1, which is the case only if no eye hit has landed yet.
	/// </summary>
	IEnumerator SpawnSkeletonsAttack()
	{
		this.spawnSkeletons = false;

		hasVulnerableEyes = true;
		faceAnimator.VulnerableEyes(true);

		this.lookAfterPlayer = false;
		this.headAfterPlayerSpeed = 0.4f;
		yield return new WaitForSeconds(0.7f);
		this.headDownShadow.enabled = true;
		yield return new WaitForSeconds(0.3f);
		this.eyes.SetActive(true);
		GameManager.gameManager.AutoAimObjects.Add(eyes.GetComponentInChildren<AutoAimObj>());
		this.eyesTookDamage = false;

		StartCoroutine("EyePulse",this.faceAnimator.rightEye.GetComponent<Renderer>().material);
		StartCoroutine("LookAround");

		for(int i=0;i<2;i++)
		{
			// Index i × (Count - 1) gives the first point for i = 0 and the last for i = 1; with
			// six points that is 0 and 5.
			StartCoroutine(SpawnSkeleton(this.spawnPositions[i * (this.spawnPositions.Count - 1)].position));
			for(float f = 0f; f < 0.5f; f+= Time.deltaTime)
			{
				if(this.eyesTookDamage)
				{
					break;
				}
				yield return 0;
			}
		}

		for(float f = 0f; f < 7f; f+= Time.deltaTime)
		{
			if(this.eyesTookDamage)
			{
				break;
			}
			yield return 0;
		}

		this.hasVulnerableEyes = false;
		StopVulnerableFace(this.eyesTookDamage);
		this.headDownShadow.enabled = false;
		if(this.eyesTookDamage)
		{
			if(this.demonHealth > 0f)
			{
				for(int i=0;i<skeletonsAfterEye;i++)
				{
					StartCoroutine(SpawnSkeleton(this.spawnPositions[Random.Range(0,this.spawnPositions.Count)].position));
					yield return new WaitForSeconds(0.75f);
				}
			}
		}
		else
		{
			GameManager.gameManager.challengeManager.SetChallengeAchievement(1,false);
			if(this.demonHealth > 48f)
			{
				yield return new WaitForSeconds(1f);
				StartCoroutine(StartChallengeDialog(1));
			}
		}
	}

	/// <summary>
	/// Runs only during the vulnerable window and is stopped by name. Every 0.8 to 2.2 s it picks a
	/// living player, swings both eyes toward the target point over 0.3 s, then jitters them around
	/// it with a 0.3-unit random offset each frame.
	/// </summary>
	IEnumerator LookAround()
	{
		while(true)
		{
			float waitTime = Random.Range(0.8f,2.2f);
			PlayerMove p = GetRandomAlivePlayer();
			Vector3 randomPos;
			if(p)
			{
				randomPos = p.transform.position;
				lookAtPlayer = p.transform;
			}
			else
			{
				randomPos = Vector3.zero;
			}
			randomPos.z = randomPos.y;
			randomPos.y = 0f;
			Vector3 llookDir = randomPos - this.faceAnimator.leftEye.transform.position;
			Vector3 rlookDir = randomPos - this.faceAnimator.rightEye.transform.position;
			Vector3 lDir = this.faceAnimator.leftEye.transform.forward;
			Vector3 rDir = this.faceAnimator.rightEye.transform.forward;

			for(float f = 0f; f < 0.3f; f+= Time.deltaTime)
			{
				this.faceAnimator.leftEye.transform.forward = Vector3.Lerp(lDir,llookDir, f / 0.3f);
				this.faceAnimator.rightEye.transform.forward = Vector3.Lerp(rDir,rlookDir, f / 0.3f);
				yield return 0;
			}

			for(float f = 0f; f < waitTime; f+= Time.deltaTime)
			{
				this.faceAnimator.leftEye.transform.LookAt(randomPos + Random.onUnitSphere * 0.3f);
				this.faceAnimator.rightEye.transform.LookAt(randomPos + Random.onUnitSphere * 0.3f);
				yield return 0;
			}
		}
	}

	/// <summary>
	/// Undoes the vulnerable state: removes the eyes as an aim target, resumes skeleton spawns,
	/// stops the pulse and gaze coroutines and restores head tracking. A hit plays the eye-hit
	/// animation, with the true variant once health is below 0, and a red flash. A miss just closes
	/// the eyes.
	/// </summary>
	public void StopVulnerableFace(bool tookDamage)
	{
		GameManager.gameManager.AutoAimObjects.Remove(eyes.GetComponentInChildren<AutoAimObj>());
		this.eyes.SetActive(false);
		this.spawnSkeletons = true;
		StopCoroutine("EyePulse");
		StopCoroutine("LookAround");
		this.headAfterPlayerSpeed = 1f;
		this.lookAfterPlayer = true;
		this.faceAnimator.rightEye.GetComponent<Renderer>().material.color = Color.white;
		if(tookDamage)
		{
			if(this.demonHealth < 0f)
			{
				this.faceAnimator.ValnerableEyesHit(true);
			}
			else
			{
				this.faceAnimator.ValnerableEyesHit(false);
			}
			StartCoroutine(EyeHit(this.faceAnimator.rightEye.GetComponent<Renderer>().material));
		}
		else
		{
			this.faceAnimator.VulnerableEyes(false);
		}
	}

	/// <summary>
	/// Loops white → eyePopColor → white every 1.2 s until stopped by name.
	/// </summary>
	IEnumerator EyePulse(Material mat)
	{
		while(true)
		{
			for(float f = 0f; f < 0.6f; f+= Time.deltaTime)
			{
				mat.color = Color.Lerp(Color.white,eyePopColor,f / 0.6f);
				yield return 0;
			}
			for(float f = 0f; f < 0.6f; f+= Time.deltaTime)
			{
				mat.color = Color.Lerp(eyePopColor,Color.white,f/0.6f);
				yield return 0;
			}
		}
	}

	/// <summary>
	/// Flashes to eyeHitColor over 0.3 s, holds 3 s, then fades back to white over 1 s.
	/// </summary>
	IEnumerator EyeHit(Material mat)
	{
		for(float f = 0f; f < 0.3f; f+= Time.deltaTime)
		{
			mat.color = Color.Lerp(Color.white,eyeHitColor,f / 0.3f);
			yield return 0;
		}
		yield return new WaitForSeconds(3f);
		for(float f = 0f; f < 1f; f+= Time.deltaTime)
		{
			mat.color = Color.Lerp(eyeHitColor,Color.white,f);
			yield return 0;
		}
	}


	/// <summary>
	/// Sprays 40 small fireballs 0.1 s apart in a sweeping arc, pausing skeleton spawns meanwhile.
	/// Each shot's direction is -z rotated by 45 × sin(time). time starts at a random -1 to 1 and
	/// rises by 0.125 per shot, so over 5 radians the arc swings back and forth (time 0 gives
	/// straight -z, time 1 about 37.9°). Fireballs appear on the floor 9 units out along the shot,
	/// and EvaluateChallenge moves them.
	/// </summary>
	IEnumerator SmallFireBallAttack()
	{
		this.doingSmallFireBallAttack = true;
		this.spawnSkeletons = false;
		yield return new WaitForSeconds(1f);
		s_RapidFireball.PlaySound();

		float time = Random.Range(-1f,1f);
		faceAnimator.Fireballs(true);
		Transform faceAnimatorTransform = faceAnimator.transform;
		Vector3 startForward = faceAnimatorTransform.forward;
		Vector3 endForward = Quaternion.Euler(0f,45f * Mathf.Sin(time),0f) * new Vector3(0f,0f,-1f);

		for(float f = 0f; f < 1f; f+= Time.deltaTime)
		{
			faceAnimatorTransform.forward = Vector3.Lerp(startForward,endForward,f);
			yield return 0;
		}

		Vector3 spawnPos = coachTransform.transform.position;
		spawnPos.y = 0f;

		for(int i=0;i<40;i++)
		{
			Vector3 forward = Quaternion.Euler(0f,45f * Mathf.Sin(time),0f) * new Vector3(0f,0f,-1f);
			endForward = faceAnimatorTransform.forward;
			GameObject littleFireball = Instantiate(fireballSmallPrefab,spawnPos + forward * 9f, Quaternion.identity) as GameObject;
			littleFireball.transform.parent = this.transform;
			littleFireball.SetActive(true);
			littleFireball.transform.GetChild(0).localScale = new Vector3(0.1f,0.1f,0.1f);
			littleFireball.transform.GetChild(0).localPosition = new Vector3(0f,2f,0f);
			littleFireball.transform.GetChild(0).localEulerAngles = new Vector3(Random.Range(0,360),Random.Range(0,360),Random.Range(0,360));
			// The visual child starts tiny and high, springs to full size and settles to height 1
			// after half a second.
			LeanTween.moveLocal(littleFireball.transform.GetChild(0).gameObject,new Vector3(0f,1f,0f),1f).setEase(LeanTweenType.easeOutExpo).setDelay(0.5f);
			LeanTween.scale(littleFireball.transform.GetChild(0).gameObject,Vector3.one,1f).setEase(LeanTweenType.easeSpring);

			this.smallFireBalls.Add(littleFireball.transform);
			smallFireBallsForward.Add(forward);
			time += 0.125f;
			for(float f = 0f; f < 0.1f; f+= Time.deltaTime)
			{
				faceAnimatorTransform.forward = Vector3.Lerp(endForward,forward,f * 10f);
				yield return 0;
			}
		}
		// Also stamps the lava-ball cooldown.
		this.lastFireBallAttack = Time.time;
		faceAnimator.Fireballs(false);
		endForward = faceAnimatorTransform.forward;
		for(float f = 0f; f < 0.5f; f+= Time.deltaTime)
		{
			faceAnimatorTransform.forward = Vector3.Lerp(endForward,coachTransform.forward,f/0.5f);
			yield return 0;
		}

		faceAnimatorTransform.forward = coachTransform.forward;
		this.doingSmallFireBallAttack = false;
		this.spawnSkeletons = true;
	}

	/// <summary>
	/// Head-phase rock drops every 3 to 6 s while fewer than six rocks exist.
	/// </summary>
	IEnumerator ConstantRoofRocksSpawn()
	{
		while(true)
		{
			yield return new WaitForSeconds(Random.Range(3f,6f));
			if(stalagRocks.Count < 6)
			{
				SpawnRoofRocks();
			}

		}
	}

	/// <summary>
	/// Fires both eye lasers after a 3 s wind-up, in fixed-step phases. First the beam extends over
	/// 0.5 s; then it chases for laserDuration; then it retracts over 0.3 s. Each step moves the
	/// laser point laserSpeed units horizontally toward the target plus up to 0.1 of jitter, so a
	/// target running faster than that escapes. In single player the human player is always
	/// targeted. Otherwise a random living player is chosen, falling back to the first challenger.
	/// </summary>
	IEnumerator HeadAttackEnumerator()
	{
		yield return new WaitForSeconds(3f);
		s_Laser.PlaySound();
		faceAnimator.EyeLaser(true);
		lookAfterPlayer = false;
		eyeLaserL.transform.GetChild(2).gameObject.SetActive(false);
		eyeLaserL.SetActive(true);
		eyeLaserR.SetActive(true);
		// A zero trail time keeps the trail from being drawn until the chase phase sets it to 2.
		eyeLaserL.GetComponent<TrailRenderer>().time = 0f;
		LineRenderer eyeL = eyeLaserL.GetComponent<LineRenderer>();
		LineRenderer eyeR = eyeLaserR.GetComponent<LineRenderer>();

		eyeL.enabled = true;
		eyeR.enabled = true;

		PlayerMove randomPlayer = GetRandomAlivePlayer();
		Transform followPlayer;
		if(GameManager.gameManager.singlePlayer)
		{
			followPlayer = GameManager.gameManager.singlePlayerPlayer.transform;
		}
		else if(randomPlayer == null)
		{
			followPlayer = challengee[0].transform;
		}
		else
		{
			followPlayer = randomPlayer.transform;
		}
		lookAtPlayer = followPlayer;

		float reEvaluate = Time.time + Random.Range(0.5f,2f);
		this.laserKills = 0;
		// Marks the window in which B_PlayerPushAndKill counts laser kills.
		this.inLaserAttack = true;
		for(float f = 0f; f < 0.5f; f+= Time.fixedDeltaTime)
		{
			Vector3 randomPos = new Vector3(Random.Range(-1f,1f),0f,Random.Range(-1f,1f)) * 0.1f;
			Vector3 moveDir = followPlayer.position - eyeLaserL.transform.position;
			moveDir.y = 0f;
			eyeLaserL.transform.position += moveDir.normalized * laserSpeed + randomPos;
			eyeL.SetPosition(0, Vector3.Lerp(faceAnimator.leftEye.transform.position,eyeLaserL.transform.position, f/0.5f));
			eyeL.SetPosition(1, faceAnimator.leftEye.transform.position);
			faceAnimator.leftEye.transform.LookAt(eyeLaserL.transform.position);

			moveDir = followPlayer.position - eyeLaserR.transform.position;
			moveDir.y = 0f;
			eyeLaserR.transform.position += moveDir.normalized * laserSpeed + randomPos;
			eyeR.SetPosition(0, Vector3.Lerp(faceAnimator.rightEye.transform.position,eyeLaserR.transform.position, f/0.5f));
			eyeR.SetPosition(1, faceAnimator.rightEye.transform.position);
			faceAnimator.rightEye.transform.LookAt(eyeLaserR.transform.position);

			eyeR.SetWidth(Random.Range(0.5f,1.5f),Random.Range(0.5f,1.5f));
			eyeL.SetWidth(Random.Range(0.5f,1.5f),Random.Range(0.5f,1.5f));

			yield return new WaitForFixedUpdate();
		}

		eyeLaserL.transform.GetChild(0).GetComponent<ParticleSystem>().enableEmission = true;
		eyeLaserL.GetComponent<TrailRenderer>().time = 2f;
		eyeLaserL.GetComponent<TrailRenderer>().enabled = true;
		eyeLaserL.transform.GetChild(2).gameObject.SetActive(true);
		for(float f = 0f; f < this.laserDuration; f+= Time.fixedDeltaTime)
		{
			// Every 0.5 to 2 s, a ragdolled target is swapped for another living player if one
			// exists.
			if(Time.time > reEvaluate)
			{
				reEvaluate = Time.time + Random.Range(0.5f,2f);
				if(followPlayer.GetComponent<PlayerMove>().ragdoll)
				{
					randomPlayer = GetRandomAlivePlayer();
					if(randomPlayer)
					{
						followPlayer = randomPlayer.transform;
					}
				}
				lookAtPlayer = followPlayer;
			}

			Vector3 randomPos = new Vector3(Random.Range(-1f,1f),0f,Random.Range(-1f,1f)) * 0.1f;
			Vector3 moveDir = followPlayer.position - eyeLaserL.transform.position;
			moveDir.y = 0f;
			eyeLaserL.transform.position += moveDir.normalized * laserSpeed + randomPos;
			eyeL.SetPosition(0, eyeLaserL.transform.position);
			eyeL.SetPosition(1, faceAnimator.leftEye.transform.position);
			faceAnimator.leftEye.transform.LookAt(eyeLaserL.transform.position);


			moveDir = followPlayer.position - eyeLaserR.transform.position;
			moveDir.y = 0f;
			eyeLaserR.transform.position += moveDir.normalized * laserSpeed + randomPos;
			eyeR.SetPosition(0, eyeLaserR.transform.position);
			eyeR.SetPosition(1, faceAnimator.rightEye.transform.position);
			faceAnimator.rightEye.transform.LookAt(eyeLaserR.transform.position);

			eyeR.SetWidth(Random.Range(0.5f,1.5f),Random.Range(0.5f,1.5f));
			eyeL.SetWidth(Random.Range(0.5f,1.5f),Random.Range(0.5f,1.5f));
			yield return new WaitForFixedUpdate();
		}
		eyeLaserL.transform.GetChild(2).gameObject.SetActive(false);
		eyeLaserL.transform.GetChild(0).GetComponent<ParticleSystem>().enableEmission = false;

		for(float f = 0f; f < 0.3f; f+= Time.fixedDeltaTime)
		{
			Vector3 randomPos = new Vector3(Random.Range(-1f,1f),0f,Random.Range(-1f,1f)) * 0.1f;
			Vector3 moveDir = followPlayer.position - eyeLaserL.transform.position;
			moveDir.y = 0f;
			eyeL.SetPosition(0, Vector3.Lerp(faceAnimator.leftEye.transform.position,eyeLaserL.transform.position, 1f - f/0.3f));
			eyeL.SetPosition(1, faceAnimator.leftEye.transform.position);
			faceAnimator.leftEye.transform.LookAt(eyeLaserL.transform.position);

			moveDir = followPlayer.position - eyeLaserR.transform.position;
			moveDir.y = 0f;
			eyeR.SetPosition(0, Vector3.Lerp(faceAnimator.rightEye.transform.position,eyeLaserR.transform.position, 1f - f/0.3f));
			eyeR.SetPosition(1, faceAnimator.rightEye.transform.position);
			faceAnimator.rightEye.transform.LookAt(eyeLaserR.transform.position);

			eyeR.SetWidth(Random.Range(0.5f,1.5f),Random.Range(0.5f,1.5f));
			eyeL.SetWidth(Random.Range(0.5f,1.5f),Random.Range(0.5f,1.5f));
			yield return new WaitForFixedUpdate();
		}
		s_Laser.StopSound();
		this.inLaserAttack = false;
		eyeL.enabled = false;
		eyeR.enabled = false;

		yield return new WaitForSeconds(0.5f);
		faceAnimator.EyeLaser(false);
		lookAfterPlayer = true;
		// Switching the laser objects off 2 s later gives the trail time to fade.
		StartCoroutine(DeactivateEyesAfter());
	}
	IEnumerator DeactivateEyesAfter()
	{
		yield return new WaitForSeconds(2f);
		eyeLaserL.GetComponent<TrailRenderer>().enabled = false;
		this.eyeLaserL.SetActive(false);
		this.eyeLaserR.SetActive(false);
	}

	/// <summary>
	/// Ground-punch attack. Claiming fist blocks new slams, and forceFollow lets the hands chase
	/// across the middle. The attack waits for running slams to end, then swaps the flat hand
	/// triggers for fist triggers and punches left then right 0.6 s apart. Four more shakes follow
	/// 0.8 s apart, each dropping roof rocks. Finally it restores the flat triggers and releases
	/// the lock.
	/// </summary>
	IEnumerator FistAttackEnumerator()
	{
		if(!talking)
		{
			s_ShakeGround.PlaySound();
			faceAnimator.SetTalk(s_ShakeGround.GetAudioSource());
			StartCoroutine(StartTalking(s_ShakeGround.GetAudioSource()));
		}

		this.currentHandstate = HandsMovement.forceFollow;
		this.currentHandAttack = HandsAttacking.fist;
		while(handLAnimator.IsSlamming() || handRAnimator.IsSlamming())
		{
			yield return new WaitForSeconds(0.1f);
		}

		yield return new WaitForSeconds(1.4f);

		StopCoroutine("ChangeShadow");
		this.fistTriggersOn = true;
		this.handLTriggers.gameObject.SetActive(false);
		this.handRTriggers.gameObject.SetActive(false);
		// One physics step passes between turning the flat triggers off and the fist triggers on,
		// and the same order is kept in reverse below.
		yield return new WaitForFixedUpdate();
		this.fistLTrigger.gameObject.SetActive(true);
		this.fistRTrigger.gameObject.SetActive(true);

		this.circleShadowOn = true;
		StartCoroutine(FistShadow(this.handLShadowCircle,this.handLShadow));
		this.handLAnimator.Fist(true);
		yield return new WaitForSeconds(0.6f);
		StartCoroutine(FistShadow(this.handRShadowCircle,this.handRShadow));
		this.handRAnimator.Fist(true);
		this.faceAnimator.Laugh(true);
		this.s_PunchGround.PlaySound();
		CameraScript.cameraScript.StartShake(0f,1f);
		for(int i=0;i<4;i++)
		{
			yield return new WaitForSeconds(0.8f);
			CameraScript.cameraScript.StartShake(0f,1f);
			SpawnRoofRocks();
		}
		yield return new WaitForSeconds(2f);
		this.faceAnimator.Laugh(false);
		this.handLAnimator.Fist(false);
		yield return new WaitForSeconds(0.6f);
		this.handRAnimator.Fist(false);
		this.currentHandstate = HandsMovement.follow;
		this.circleShadowOn = false;
		yield return new WaitForSeconds(0.5f);
		this.fistTriggersOn = false;
		this.handLTriggers.gameObject.SetActive(true);
		this.handRTriggers.gameObject.SetActive(true);
		yield return new WaitForFixedUpdate();

		this.fistLTrigger.gameObject.SetActive(false);
		this.fistRTrigger.gameObject.SetActive(false);
		yield return new WaitForSeconds(0.5f);
		this.currentHandAttack = HandsAttacking.none;
	}

	/// <summary>
	/// Clap attack. toZero stops FollowPlayer from moving or clamping the hands, so this coroutine
	/// positions them itself. Over 0.75 s the hands turn to face +z while held in place. They then
	/// close on (0, 0, 8) over 0.75 s, stay there with live hit volumes for 0.6 s (triggers last
	/// 0.9 s), and return to their start poses over 0.75 s. The lock is released one second later.
	/// </summary>
	IEnumerator ClapAttackEnumerator()
	{
		if(!talking)
		{
			s_ClapPlayers.PlaySound();
			faceAnimator.SetTalk(s_ClapPlayers.GetAudioSource());
			StartCoroutine(StartTalking(s_ClapPlayers.GetAudioSource()));
			yield return new WaitForSeconds(1f);
		}
		this.currentHandAttack = HandsAttacking.clap;
		this.currentHandstate = HandsMovement.toZero;
		while(handLAnimator.IsSlamming() || handRAnimator.IsSlamming())
		{
			yield return new WaitForSeconds(0.1f);
		}

		StartCoroutine(ClapShadow());
		Transform handLParent = this.handL.transform.parent;
		Transform handRParent = this.handR.transform.parent;


		Vector3 lStart = handLParent.position;
		Vector3 rStart = handRParent.position;

		Vector3 lStartForward = handLParent.forward;
		Vector3 rStartForward = handRParent.forward;

		float lchildY = this.handL.transform.localEulerAngles.y;
		float rchildY = this.handR.transform.localEulerAngles.y;
		for(float f = 0f; f < 0.75f; f+= Time.deltaTime)
		{
			this.handL.transform.localEulerAngles = new Vector3(0f,Mathf.LerpAngle(lchildY,90f, f/0.75f),0f);
			this.handR.transform.localEulerAngles = new Vector3(0f,Mathf.LerpAngle(rchildY,90f, f/0.75f),0f);

			handLParent.forward = Vector3.Lerp(lStartForward, Vector3.forward, f/0.75f);
			handRParent.forward = Vector3.Lerp(rStartForward, Vector3.forward, f/0.75f);

			handLParent.position = lStart;
			handRParent.position = rStart;
			yield return 0;
		}

	
		this.s_Clap.PlaySound(0.8f);
		this.handL.GetComponent<FinalBossHandAnimator>().ClapH(1f);
		this.handR.GetComponent<FinalBossHandAnimator>().ClapH(1f);
		for(float f = 0f; f < 0.75f; f+= Time.deltaTime)
		{
			handLParent.position = Vector3.Lerp(lStart, new Vector3(0f,0f,8f), f /0.75f);
			handRParent.position = Vector3.Lerp(rStart, new Vector3(0f,0f,8f), f /0.75f);
			yield return 0;
		}
		EnableHandTrigger(handLTriggers,0.9f);
		EnableHandTrigger(handRTriggers,0.9f);
		for(float f = 0f; f < 0.6f; f+= Time.deltaTime)
		{
			handLParent.position = new Vector3(0f,0f,8f);
			handRParent.position = new Vector3(0f,0f,8f);
			yield return 0;
		}
		for(float f = 0f; f < 0.75f; f+= Time.deltaTime)
		{
			Vector3 lEnd = lStart;
			Vector3 rEnd = rStart;
			handLParent.position = Vector3.Lerp(new Vector3(0f,0f,8f), lEnd, f /0.75f);
			handRParent.position = Vector3.Lerp(new Vector3(0f,0f,8f), rEnd, f /0.75f);

			handLParent.forward = Vector3.Lerp(Vector3.forward, lStartForward, f/0.75f);
			handRParent.forward = Vector3.Lerp(Vector3.forward, rStartForward, f/0.75f);

			this.handL.transform.localEulerAngles = new Vector3(0f,Mathf.LerpAngle(90f,lchildY, f/0.75f),0f);
			this.handR.transform.localEulerAngles = new Vector3(0f,Mathf.LerpAngle(90f,rchildY, f/0.75f),0f);
			yield return 0;
		}
		this.currentHandstate = HandsMovement.follow;

		yield return new WaitForSeconds(1f);
		this.currentHandAttack = HandsAttacking.none;
	}

	/// <summary>
	/// Pulls both hands out to x = ±45 over 0.75 s, then leaves them parked in outside mode.
	/// </summary>
	IEnumerator ClapBreak()
	{
		Transform handLParent = this.handL.transform.parent;
		Transform handRParent = this.handR.transform.parent;
		Vector3 lStart = handLParent.position;
		Vector3 rStart = handRParent.position;
		for(float f = 0f; f < 0.75f; f+= Time.deltaTime)
		{
			handLParent.position = Vector3.Lerp(lStart, new Vector3(-45f,0f,0f), f/0.75f);
			handRParent.position = Vector3.Lerp(rStart, new Vector3(45f,0f,0f), f/0.75f);
			yield return 0;
		}
		this.currentHandstate = HandsMovement.outside;
	}

	/// <summary>
	/// Launches a lava ball from the demon along its facing at 0.25 units per fixed step, scaled by
	/// timeScale. Its aim target carries that direction and speed. It travels for 2 s, then until
	/// it is about 28.3 units from the origin, and then bursts into small fireballs. If
	/// DestroyPersistentFireBall destroys it earlier, the null checks end both loops.
	/// </summary>
	IEnumerator LavaBallAttack()
	{
		this.lastFireBallAttack = Time.time;
		this.faceAnimator.BlowAFireball();
		yield return new WaitForSeconds(0.75f);
		s_BurpFire.PlaySound();
		PlayerEvent_Stalag.stalags.RemoveAll(item => item == null);

		Vector3 spawnPos = coachTransform.transform.position;
		spawnPos.y = 0f;
		float fireballSpeed = 0.25f;
		Vector3 moveDir = coachTransform.transform.forward;

		GameObject lavaBallInstance = Instantiate(fireballPrefab,spawnPos, Quaternion.identity) as GameObject;
		lavaBallInstance.transform.parent = this.transform;
		lavaBallInstance.SetActive(true);
		GameManager.gameManager.AutoAimObjects.Add(lavaBallInstance.transform.GetChild(2).GetComponent<AutoAimObj>());
		lavaBallInstance.transform.GetChild(2).GetComponent<AutoAimObj>().autoAimDirection = moveDir;
		lavaBallInstance.transform.GetChild(2).GetComponent<AutoAimObj>().autoAimSpeed = fireballSpeed;

		bigFireballs.Add(lavaBallInstance);
		float spawnTime = 0f;
		for(float f = 0f; f < 2f; f += Time.fixedDeltaTime)
		{
			if(lavaBallInstance)
			{
				lavaBallInstance.transform.position += moveDir * fireballSpeed * Time.timeScale;
				// The visible core pulses between 2 and 2.5 times unit scale.
				lavaBallInstance.transform.GetChild(0).localScale = Vector3.one * 2f + Vector3.one * Mathf.Abs(Mathf.Sin(spawnTime) * 0.5f);
				spawnTime += Time.fixedDeltaTime;
			}
			yield return new WaitForFixedUpdate();
		}

		while(lavaBallInstance && lavaBallInstance.transform.position.sqrMagnitude < 800f)
		{
			lavaBallInstance.transform.position += moveDir * fireballSpeed * Time.timeScale;
			lavaBallInstance.transform.GetChild(0).localScale = Vector3.one * 2f + Vector3.one * Mathf.Abs(Mathf.Sin(spawnTime) * 0.5f);
			spawnTime += Time.fixedDeltaTime;
			yield return new WaitForFixedUpdate();
		}

		if(lavaBallInstance)
		{
			DestroyFireBall(lavaBallInstance,0f,false);
		}
	}

	/// <summary>
	/// Tears down what the fight added: stalagmite pools, the final-level state and cages,
	/// skeletons, the camera offset, the blur screen (after 2 s), the single-player AI components
	/// and the boss music.
	/// </summary>
	public override void OnChallengeDestroy()
	{
		for(int i=0;i<stalagRockPools.Count;i++)
		{
			Destroy(stalagRockPools[i].gameObject);
		}
		this.levelHell.SetFinalLevel(false);
		levelHell.GetComponent<Level_HellPublic>().cages.SetActive(false);
		BallGraphics.pickups.RemoveAll(item => item == null);
		for(int i=0;i<skeletons.Count;i++)
		{
			if(skeletons[i])
			{
				skeletons[i].DestroyPlayer();
			}
		}
		CameraScript.cameraScript.SetCameraStoryOffset(false, true);
		Destroy(this.blurScreen.gameObject,2f);

		if(GameManager.gameManager.singlePlayer)
		{
			Destroy(GameManager.gameManager.Characters[0].gameObject.GetComponent<AISingleplayerSuperDemon>());
			Destroy(GameManager.gameManager.Characters[1].gameObject.GetComponent<AISingleplayerSuperDemon>());
		}
		if(GameManager.gameManager.musicManager)
		{
			GameManager.gameManager.musicManager.ToggleFinalBossMusic(false);
		}

		base.OnChallengeDestroy();
	}


	/// <summary>
	/// Entry point for fireball collisions. A tracked lava ball bursts into a ring of small
	/// fireballs, leaving out the sector around excludeAngle when exclude is set. A tracked small
	/// fireball just fades out. Untracked objects are ignored.
	/// </summary>
	public void DestroyPersistentFireBall(GameObject fireball, float excludeAngle, bool exclude, bool byBall = false)
	{
		if(bigFireballs.Contains(fireball))
		{
			DestroyFireBall(fireball,excludeAngle,exclude,byBall);
		}
		else if(smallFireBalls.Contains(fireball.transform))
		{
			StartCoroutine(DestroySmallFireball(fireball, false));
		}
	}

	/// <summary>
	/// Removing the skeleton at once frees a slot under maxSkeletons and lets SetSkeletonOverride
	/// promote the next one; the body stays for 4 s before it is destroyed.
	/// </summary>
	public override void B_SpecialPlayerKilled(PlayerMove specialPlayer, GameObject ball)
	{
		skeletons.Remove(specialPlayer);
		StartCoroutine(DestroySkeleton(specialPlayer));
		this.SetSkeletonOverride();
	}

	IEnumerator DestroySkeleton(PlayerMove skeleton)
	{
		yield return new WaitForSeconds(4f);
		if(skeleton)
		{
			skeleton.DestroyPlayer();
		}
	}

	/// <summary>
	/// Ignored once the demon is beaten. In the hand phase any hit costs handsDamage and knocks the
	/// struck hand 2 units away from the ball horizontally; a hit counts as the left hand only
	/// through its flat or fist trigger. In the head phase damage counts only while the eyes are
	/// out and the ball came from a challenger. Dropping below 30 in the hand phase starts the head
	/// phase once, because handsDone then blocks it.
	/// </summary>
	public override void B_Hit(BallScript ball, GameObject obj)
	{
		if(challengeDone)
		{
			return;
		}

		if(!this.handsDone)
		{
			if(!ball.stunBall)
			{
				s_HurtHandsBall.PlaySound();
			}
			else
			{
				s_HurtHandsRock.PlaySound();
			}
			demonHealth -= handsDamage;

			if(obj.transform.parent == this.handLTriggers || obj.transform.parent == this.fistLTrigger)
			{
				Vector3 dir = ball.transform.position - handL.transform.position;
				dir.y = 0f;

				handL.transform.parent.position += -dir.normalized * 2f;
			}
			else
			{
				Vector3 dir = ball.transform.position - handR.transform.position;
				dir.y = 0f;

				handR.transform.parent.position += -dir.normalized * 2f;
			}
		}
		else
		{
			if(this.eyes.activeInHierarchy)
			{
				if(challengee.Contains(ball.sender))
				{
					s_HurtHandsBall.PlaySound();
					s_HurtHandsRock.PlaySound(0.1f);
					demonHealth -= eyesDamage;
					this.eyesTookDamage = true;
					CameraScript.cameraScript.StartShake(-0.2f,0.5f);
					// Cuts the current voice line so the hurt sound can play. talking stays set
					// until StartTalking's timer ends.
					if(talking)
					{
						currentLine.Stop();
					}

					s_Hurt.PlaySound();
					faceAnimator.SetMinTalk(30f);
					faceAnimator.SetTalk(s_Hurt.GetAudioSource());

					if(demonHealth < 0f)
					{
						this.challengeDone = true;
						StartCoroutine(ChallengeDone());
					}
				}
			}
		}
		if(demonHealth < 30f)
		{
			if(!this.handsDone)
			{
				StartDemonHeadAI();
			}
		}
		GameManager.gameManager.challengeManager.SetHealthBar(demonHealth);
	}

	/// <summary>
	/// Counts kills of non-challengers, such as skeletons, during a laser; 2 in single player or 4
	/// otherwise earn achievement 0.
	/// </summary>
	public override void B_PlayerPushAndKill(PlayerMove player)
	{
		if(this.inLaserAttack)
		{
			if(!challengee.Contains(player))
			{
				this.laserKills++;
				if(GameManager.gameManager.singlePlayer)
				{
					if(this.laserKills >= 2)
					{
						GameManager.gameManager.challengeManager.SetChallengeAchievement(0,true);
					}
				}
				else if(this.laserKills >= 4)
				{
					GameManager.gameManager.challengeManager.SetChallengeAchievement(0,true);
				}
			}
		}
		base.B_PlayerPushAndKill(player);
	}

	/// <summary>
	/// Stops spawns, kills the remaining skeletons, plays the fall sounds and ends the challenge as
	/// won 3 s later.
	/// </summary>
	IEnumerator ChallengeDone()
	{
		this.spawnSkeletons = false;
		StartCoroutine(DestroySkeletons());

		
		s_FallDown1.PlaySound(1f);
		s_FallDown2.PlaySound(1f);
		yield return new WaitForSeconds(3f);
		EndChallenge(true);
	}

	/// <summary>
	/// Kills the first listed skeleton every 0.2 s. This loop removes nothing itself; it waits for
	/// the list to empty, and B_SpecialPlayerKilled is the method here that removes entries.
	/// </summary>
	IEnumerator DestroySkeletons()
	{
		while(skeletons.Count > 0)
		{
			yield return new WaitForSeconds(0.2f);
			if(skeletons[0])
			{
				skeletons[0].playerShoot.Die(skeletons[0],null,true, PlayerMove.KillSound.NONE);
			}
		}
	}

	/// <summary>
	/// Removes the ball's aim target (child 2), spawns the burst at its position and grants
	/// achievement 2 when a thrown ball caused it.
	/// </summary>
	void DestroyFireBall(GameObject lavaBallInstance, float excludeAngle, bool exclude, bool byBall = false)
	{
		this.s_FireballExplode.PlaySound();
		GameManager.gameManager.AutoAimObjects.Remove(lavaBallInstance.transform.GetChild(2).GetComponent<AutoAimObj>());
		SpawnSmallFireBalls(lavaBallInstance.transform.position,excludeAngle,exclude);
		if(byBall)
		{
			GameManager.gameManager.challengeManager.SetChallengeAchievement(2,true);
		}
		Destroy(lavaBallInstance);
	}

	/// <summary>
	/// The collider is turned off right away so a fading fireball cannot hit anything. The fire
	/// particles are detached and stop emitting so they can trail off after the ball is gone. The
	/// two parallel lists are trimmed at the same index to stay aligned. The ball shrinks for 0.2 s
	/// before it is destroyed, and the fire 0.4 s after that.
	/// </summary>
	IEnumerator DestroySmallFireball(GameObject obj, bool spawnHit)
	{
		s_Impact.PlaySound();
		if(spawnHit)
		{
			BallManager.ballManager.SpawnHitParticle(obj.transform.position * 0.9f,obj.transform.position);
		}
		obj.GetComponent<SphereCollider>().enabled = false;
		GameObject fire = obj.GetComponent<FireBall>().fire.gameObject;
		fire.transform.parent = this.transform;
		fire.GetComponent<ParticleSystem>().enableEmission = false;

		if(smallFireBalls.Contains(obj.transform))
		{
			int index = this.smallFireBalls.IndexOf(obj.transform);
			this.smallFireBalls.RemoveAt(index);
			this.smallFireBallsForward.RemoveAt(index);
		}
		iTween.ScaleTo(obj,Vector3.zero,0.2f);
		yield return new WaitForSeconds(0.2f);
		Destroy(obj);
		yield return new WaitForSeconds(0.4f);
		Destroy(fire);
	}

	/// <summary>
	/// Spawns up to 16 fireballs 22.5° apart, 2 units out from the burst point, each with a 0.9–1.1
	/// speed factor. With exclude set, directions within 40° of excludeAngle are skipped: aligned
	/// with one direction, that one and its two 22.5° neighbours go (13 remain); midway between
	/// two, four go.
	/// </summary>
	public void SpawnSmallFireBalls(Vector3 position, float excludeAngle, bool exclude)
	{
		for(int i=0;i<16;i++)
		{
			Vector3 forward = Quaternion.Euler(new Vector3(0f,22.5f * i,0f)) * new Vector3(0f,0f,1f);
			float angle = PriritixMath.FullAngleV3(new Vector3(0f,0f,1f),forward);
			if(!exclude || Mathf.Abs(Mathf.DeltaAngle(angle,excludeAngle)) > 40f)
			{
				GameObject littleFireball = Instantiate(fireballSmallPrefab,position + forward * 2f, Quaternion.identity) as GameObject;
				littleFireball.transform.parent = this.transform;
				littleFireball.SetActive(true);
				this.smallFireBalls.Add(littleFireball.transform);
				smallFireBallsForward.Add(forward * Random.Range(0.9f,1.1f));
			}
		}
	}

	/// <summary>
	/// Random point within 25 units of the origin at height forceY. With restrictZ, points with z
	/// &gt; 10 are turned 180° about y, which negates x and z, so the result never lies beyond z =
	/// 10; for example (3, y, 15) becomes (-3, y, -15).
	/// </summary>
	Vector3 GetRandomPosition(float forceY, bool restrictZ)
	{
		Vector3 pos = Random.insideUnitSphere * 25f;
		pos.y = forceY;
		if(restrictZ)
		{
			if(pos.z > 10f)
			{
				pos = Quaternion.Euler(0f,180f,0f) * pos;
			}
		}
		return pos;
	}

	private void SpawnRoofRocks()
	{
		StartCoroutine(SpawnRoofRocksEnumerator());
	}

	/// <summary>
	/// Drops roof rocks at a random spot. After 1.9 s it shakes the camera and places a rock pool
	/// on the floor below, recording the pool's first three children as rocks. The falling-rock
	/// object is removed 0.3 s later. The pool's broadcastObj is set to this challenge.
	/// </summary>
	IEnumerator SpawnRoofRocksEnumerator()
	{
		GameObject roofRockInstance = Instantiate(roofRocksPrefab,new Vector3(0f,0f,0f), Quaternion.identity) as GameObject;
		roofRockInstance.transform.parent = this.transform;
		roofRockInstance.transform.position = GetRandomPosition(0f,false);
		roofRockInstance.SetActive(true);
		yield return new WaitForSeconds(1.9f);
		CameraScript.cameraScript.StartShake(-0.2f,0.5f);

		Vector3 spawnPos = roofRockInstance.transform.position;
		spawnPos.y = 0f;
		GameObject poolInstance = Instantiate(stalagRocksPoolPrefab,spawnPos, Quaternion.identity) as GameObject;
		poolInstance.GetComponent<BallGraphics>().broadcastObj = this.gameObject;
		poolInstance.transform.parent = this.transform;
		poolInstance.SetActive(true);
		for(int i=0;i<3;i++)
		{
			stalagRocks.Add(poolInstance.transform.GetChild(i).gameObject);
		}
		yield return new WaitForSeconds(0.3f);
		Destroy(roofRockInstance);
	}

	/// <summary>
	/// Tries up to 15 random spots for one at least 10 units (squared 100) from every existing
	/// stalagmite; if every try is too close, the last one is used. The instance waits at y = -10
	/// until placed. Without a crosshair it is placed at once with its push trigger off.
	/// </summary>
	private void SpawnStalag(bool withCrosshair)
	{
		GameObject stalagInstance = Instantiate(stalagPrefab,new Vector3(0f,-10f,0f), Quaternion.identity) as GameObject;
		stalagInstance.transform.localScale = new Vector3(4.5f,stalagInstance.transform.localScale.y,4.5f);
		Vector3 pos = Vector3.zero;
		bool inRange = true;
		for(int i=0;inRange && i<15;i++)
		{
			inRange = false;
			pos = GetRandomPosition(3.41f,true);
			for(int a=0;a<PlayerEvent_Stalag.stalags.Count;a++)
			{
				Vector3 player = pos - PlayerEvent_Stalag.stalags[a].transform.position;
				if(player.sqrMagnitude < 10 * 10)
				{
					inRange = true;
					break;
				}
			}
		}

		if(withCrosshair)
		{
			StartCoroutine(WaitForCrossHair(stalagInstance,pos));
		}
		else
		{
			stalagInstance.transform.position = pos;
			stalagInstance.GetComponent<PlayerEvent_Stalag>().Instantiate();
			stalagInstance.GetComponent<PlayerEvent_Stalag>().pushTrigger.gameObject.SetActive(false);

			stalagInstance.GetComponent<PlayerEvent_Stalag>().EnableStalagRigidbody();
			stalagInstance.GetComponent<PlayerEvent_Stalag>().stalagRigidbodyCollider.challengeG10 = this;
			stalagInstance.transform.parent = this.gameObject.transform;
		}
	}

	/// <summary>
	/// Shows a crosshair marker at the landing spot that grows over 1 s. After 1.2 s it shrinks,
	/// and 0.3 s later the stalagmite is placed, with its push trigger left as it is. The marker is
	/// removed 0.3 s after that.
	/// </summary>
	IEnumerator WaitForCrossHair(GameObject instace, Vector3 pos)
	{
		GameObject crossHairInstane = Instantiate(crossHair,crossHair.transform.position,crossHair.transform.rotation) as GameObject;
		crossHairInstane.transform.parent = this.transform;
		GameObject crossHairChild = crossHairInstane.transform.GetChild(0).gameObject;
		crossHairInstane.SetActive(true);
		crossHairChild.transform.position = new Vector3(pos.x,crossHairChild.transform.position.y,pos.z);
		iTween.ScaleTo(crossHairChild,iTween.Hash(
			"scale",new Vector3(5f,5f,5f),
			"time",1f,
			"easetype",iTween.EaseType.spring
			));
		yield return new WaitForSeconds(1.2f);
		iTween.ScaleTo(crossHairChild,iTween.Hash(
			"scale",new Vector3(0.2f,0.2f,0.2f),
			"time",0.5f,
			"easetype",iTween.EaseType.easeOutQuad
			));
		yield return new WaitForSeconds(0.3f);
		instace.transform.position = pos;
		instace.GetComponent<PlayerEvent_Stalag>().Instantiate();
		instace.GetComponent<PlayerEvent_Stalag>().EnableStalagRigidbody();
		instace.GetComponent<PlayerEvent_Stalag>().stalagRigidbodyCollider.challengeG10 = this;
		instace.transform.parent = this.gameObject.transform;
		yield return new WaitForSeconds(0.3f);
		Destroy(crossHairInstane);
	}

	#region DIALOG
	/// <summary>
	/// Keeps talking set for the clip's full length, whether or not the source is stopped earlier.
	/// </summary>
	IEnumerator StartTalking(AudioSource audioSource)
	{
		this.talking = true;
		currentLine = audioSource;
		yield return new WaitForSeconds(currentLine.clip.length);
		currentLine = null;
		this.talking = false;
	}

	/// <summary>
	/// Waits for any current line to end, then, unless the challenge has ended, plays the chosen
	/// hint. givingHint pauses every attack until the dialog closes, at least one second later. The
	/// advice clip is written into the sound's first slot before playing.
	/// </summary>
	IEnumerator StartChallengeDialog(int dialog)
	{
		while(talking)
		{
			yield return 0;
		}

		if(!this.challengeEnded)
		{
			givingHint = true;
			this.talking = true;
			s_HeidiAdvise.audioClips[0] = advices[dialog];
			s_HeidiAdvise.PlaySound();
			heidiAnimator.SetTalk(true, s_HeidiAdvise.GetAudioSource());
			heidiAnimator.SetFacialExpression(BaseAnimator.FacialExpressions.Worried);
			GameManager.gameManager.dialogManager.StartIngameDialog("InGame",4,-1,dialog,BaseAnimator.FacialExpressions.Worried);
			yield return new WaitForSeconds(1f);
			while(GameManager.gameManager.dialogManager.dialogActive)
			{
				yield return new WaitForSeconds(0.1f);
			}
			heidiAnimator.SetTalk(false, null);
			this.talking = false;
			givingHint = false;
		}
	}

	#endregion

}
