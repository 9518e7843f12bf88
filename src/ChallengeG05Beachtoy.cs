/*
 * Runs a two-wave challenge around a toy whose pushes are counted: queued groups of lifeguard
 * characters run in from a ring 50 units out, and once a wave's queue and its lifeguards are all
 * gone, EndWave hands control to FightMiguel, where the miguel player is fought until his health
 * drops below a per-wave threshold. StartUp starts EndWave(true), which skips the fight and builds
 * wave 1. Each later EndWave advances wave, runs the fight, then either builds the next wave
 * through ChangeWave or finishes after wave 2. The sixth toy push fails the challenge, and so does
 * every challengee being ragdolled. Side coroutines refill four jellyfish pools, watch the three
 * surfboards for an achievement and throw frisbees during the second fight; fields such as wave,
 * endWave, fightMiguel, miguelHealth, spawnList and lifeguards are the state they share.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class ChallengeG05Beachtoy : BaseChallenge {
	#region class_members
	/// <summary>
	/// Instantiated once in StartUp. SpawnFrisbees uses the instance's InstanceSpawnScript to
	/// create each frisbee.
	/// </summary>
	public GameObject frisbeeSpawnerPrefab;
	private GameObject frisbeeSpawner;
	/// <summary>
	/// Assigned in DuringStartTransaction. He stays out of the AI enemy lists except while
	/// FightMiguel has added him back.
	/// </summary>
	public PlayerMove miguel;
		
	/// <summary>
	/// Counts PushToy calls: the third shows beachToyFiss and the sixth ends the challenge as
	/// failed.
	/// </summary>
	private int toyHits;
	public GameObject beachToy;
	public GameObject beachToyChild;
	public GameObject beachToyFiss;
	public Vector3 beachToyPosition;
	private bool throwingBack;
	public PlayerMove beachToyPickedup;

	/// <summary>
	/// Set when every challengee is ragdolled, so EvaluateChallenge starts FailChallenge only once.
	/// </summary>
	private bool failed;

	private float characterMin;
	private float characterMax;
	
	/// <summary>
	/// ChangeWave sets this true; SpawnCharacters spawns a group's characters only while it is set,
	/// but still waits out the group's time either way.
	/// </summary>
	private bool spawnCharacter;
	
	/// <summary>
	/// Starts at 0 and is incremented in EndWave before the wave is built, so the first wave is 1.
	/// A value of 3 (above totalWaves) ends the challenge, and the value also sets the health
	/// threshold in FightMiguel.
	/// </summary>
	private int wave;
	/// <summary>
	/// Counts characters spawned in the current wave; EndWave resets it to 0.
	/// </summary>
	private int spawned;
	/// <summary>
	/// True only while FightMiguel runs. It gates damage in B_PlayerHit and makes NewJellyFish wait
	/// four times longer.
	/// </summary>
	private bool fightMiguel;
	/// <summary>
	/// Keeps MiguelKeepRunning looping until OrientMiguel clears it at the end of his run home.
	/// </summary>
	private bool miguelRunningOut;
	/// <summary>
	/// Runs from 1 down past 0. The health bar shows it times 100, and each hit during a fight
	/// removes 0.075.
	/// </summary>
	private float miguelHealth = 1.0f;
	private int totalWaves = 2;
	public GameObject stalagPrefab;
	/// <summary>
	/// Holds one position per surfboard slot. SpawnSurfboards reads indexes 0 to 2, so it must hold
	/// three entries when called; DuringStartTransaction and ChangeWave fill it.
	/// </summary>
	private List<Vector3> surfPosition = new List<Vector3>();

	/// <summary>
	/// SpawnCharacter picks entries 0 to 7 (0–3 for slower groups, 4–7 for sprinters);
	/// SpawnFrisbees picks from 0 to 3.
	/// </summary>
	public List<int> characterIndexes = new List<int>();
	/// <summary>
	/// Each entry is a min..max range of degrees; SpawnCharacter picks one of the first eight and a
	/// random angle inside it.
	/// </summary>
	public List<Vector2> lifeguardSpawnAngles = new List<Vector2>();
	/// <summary>
	/// Lifeguards still in play: added in SpawnCharacter and removed in B_SpecialPlayerKilled. When
	/// it is empty, SpawnCharacters can cut a group's wait short and EvaluateChallenge can end the
	/// wave.
	/// </summary>
	public List<PlayerMove> lifeguards = new List<PlayerMove>();
	
	public Vector3 miguelPosition = new Vector3(-26.38f, 0, 17.51f);
	
	/// <summary>
	/// True from the start of EndWave until ChangeWave has queued the next wave. This keeps
	/// EvaluateChallenge from starting a second EndWave in between.
	/// </summary>
	private bool endWave = true;
	
	/// <summary>
	/// Three slots; a destroyed board leaves its slot null, and SpawnSurfboards only refills the
	/// null slots.
	/// </summary>
	public List<PlayerEvent_Stalag> surfboards = new List<PlayerEvent_Stalag>();

	/// <summary>
	/// Parallel to jellyAmount by index. Each pool object has four children, one per visible
	/// jellyfish.
	/// </summary>
	public List<BallGraphics> jellyPools = new List<BallGraphics>();
	/// <summary>
	/// Jellyfish count per pool, 0 to 4; NewJellyFish raises it and DisablePickup lowers it.
	/// </summary>
	public List<int> jellyAmount = new List<int>();
	
	/// <summary>
	/// Queue of spawn groups that SpawnCharacters consumes from the front.
	/// </summary>
	public List<Wave> spawnList = new List<Wave>();

	/// <summary>
	/// Indexed by the dialog number passed to StartChallengeDialog.
	/// </summary>
	public List<AudioClip> miguelSpeak = new List<AudioClip>();

	public SoundScript s_Hit;
	public SoundScript s_Pop;
	public SoundScript s_HitShield;
	public SoundScript s_MiguelSpeak;
	public SoundScript s_Impact;
	
	/// <summary>
	/// The last face and angle indexes used. -1 means none yet, so the first roll in SpawnCharacter
	/// is always accepted.
	/// </summary>
	private int lastCharacterFace = -1;
	private int lastCharacterAngle = -1;
	
	/// <summary>
	/// Base speeds below this use faces 0–3, and speeds at or above it use faces 4–7.
	/// </summary>
	private float sprintThreshold = 0.9f;
	#endregion

	/// <summary>
	/// The three coroutines run side by side: the wave loop, the jellyfish refill loop and the
	/// opening dialog.
	/// </summary>
	public override void StartUp() {
		base.StartUp();
		beachToyPosition = beachToy.transform.position;

		frisbeeSpawner = (GameObject)Instantiate(frisbeeSpawnerPrefab, Vector3.zero, Quaternion.identity);
		
		StartCoroutine(EndWave(true));
		StartCoroutine(NewJellyFish());
		
		StartCoroutine(StartChallengeDialog(0));

		GameManager.gameManager.roundEnded = false;
	}

	/// <summary>
	/// Polls every 0.5 s and clears achievement 2 once any surfboard slot is null, then stops
	/// polling after that pass. Started only outside single player.
	/// </summary>
	IEnumerator SurfBoardArchivementNotBreak() {
		bool check = true;

		while(check) {
			yield return new WaitForSeconds(0.5f);

			for(int i = 0; i < surfboards.Count; i++) {
				if(surfboards[i] == null) {
					check = false;
					GameManager.gameManager.challengeManager.SetChallengeAchievement(2, false, true);
				}
			}
		}
	}

	/// <summary>
	/// Spawns and poses miguel, places the first three surfboards and sets how achievement 2 is
	/// tracked. It calls base before dressing the challengees and before taking miguel out of both
	/// characters' enemy lists.
	/// </summary>
	public override void DuringStartTransaction() {
		// Miguel is spawned with a different value on CASUAL difficulty. He is then moved out of the
		// player AIs' enemy lists until a fight starts.
		miguel = GameManager.gameManager.SpawnPlayer(3, true, 2, 2, challengeDifficulty == ChallengeDifficulty.CASUAL ? 21 : 1, -1).GetComponent<PlayerMove>();
		
		// Parenting him and his moveOutObject to this challenge keeps them under its transform.
		miguel.transform.parent = this.transform;

		miguel.transform.position = new Vector3(-26.38f, 0, 17.51f);
		miguel.transform.eulerAngles = new Vector3 (0, 128.7532f, 0);

		miguel.moveOutObject.transform.parent = this.transform;

		miguel.playerShoot.graphics.GetComponent<BallFollow>();
		miguel.playerShoot.graphics.gameObject.SetActive(true);

		miguel.colorRing.SetActive(false);

		// SpawnSurfboards just below reads these three positions.
		surfPosition.Add(new Vector3(-4.73999f, 1.984721f, -12.41f));
		surfPosition.Add(new Vector3(-0.7f, 1.984721f, 14.1f));
		surfPosition.Add(new Vector3(-14f, 1.984721f, 4.7f));

		miguel.storyInvulnerable = true;
		miguel.AIscript.defensiveThreshold = -10; // otherwise he will throw the ball back at the Players

		if(challengeDifficulty != ChallengeDifficulty.CASUAL)
			miguel.SetSpecialSpeed(1.1f);

		// He cannot use balls until FightMiguel enables them.
		miguel.canUseBalls = false;

		// DisableMiguel runs 0.2 s later to freeze him and set this pose again.
		StartCoroutine(DisableMiguel());
		// false: placing the first boards does not touch achievement 2.
		SpawnSurfboards(false);

		if(GameManager.gameManager.singlePlayer) {
			// In single player the achievement starts unearned and is granted in B_DestroyStalag
			// after the sixth board is destroyed.
			objectives[2].archived = false;
		}
		else {
			StartCoroutine(SurfBoardArchivementNotBreak());
		}

		base.DuringStartTransaction();

		// asign Swimsuits
		for(int i = 0; i < challengee.Count; i++) {
			challengee[i].playerAnimator.GetComponent<PlayerVisuals>().SetSwimSuit(true, 0);
			challengee[i].ragdollObj.GetComponent<PlayerVisuals>().SetSwimSuit(true, 0);
		}

		miguel.playerAnimator.GetComponent<PlayerVisuals>().SetSwimSuit(true, -1);
		miguel.ragdollObj.GetComponent<PlayerVisuals>().SetSwimSuit(true, -1);

		miguel.RemoveFromAI();
		GameManager.gameManager.Characters[0].AIscript.enemies.Remove(miguel);
		GameManager.gameManager.Characters[1].AIscript.enemies.Remove(miguel);

		if(GameManager.gameManager.singlePlayer) {
			// These helpers are destroyed again in OnChallengeOver.
			GameManager.gameManager.Characters[0].gameObject.AddComponent<AISingleplayerBeachtoy>();
			GameManager.gameManager.Characters[1].gameObject.AddComponent<AISingleplayerBeachtoy>();
		}
	}

	/// <summary>
	/// Sets the two characters' start spots before base runs.
	/// </summary>
	public override void PlaceCharacters() {
		GameManager.gameManager.Characters[0].transform.position = new Vector3(11.7f, 0, -5.6f);
		GameManager.gameManager.Characters[1].transform.position = new Vector3(8.4f, 0, 9.8f);
		
		base.PlaceCharacters();
	}
	
	IEnumerator DisableMiguel() {
		yield return new WaitForSeconds(0.2f);

		miguel.DisablePlayerMove();
		miguel.animatorObj.GetComponent<PlayerAnimator>().Stop();
		
		miguel.transform.position = new Vector3(-26.38f, 0, 17.51f);
		miguel.transform.eulerAngles = new Vector3 (0, 128.7532f, 0);
	}
	
	/// <summary>
	/// Fills the three surfboard slots. On the first call it pads the list with nulls, then creates
	/// a board only for each null slot at the matching surfPosition. Each new board rises from 7
	/// units below over 0.5 s.
	/// </summary>
	void SpawnSurfboards(bool checkArchivement) {
		if(surfboards.Count < 3) {
			for(int i = 0; i < 3; i++) {
				surfboards.Add(null);
			}
		}

		for(int i = 0; i < 3; i++) {
			if(surfboards[i] == null) {
				GameObject surfBoard = (GameObject)Instantiate(stalagPrefab, new Vector3(0, 0, 0), Quaternion.identity);
				
				surfBoard.transform.localScale = new Vector3(2, 11.19f, 2);
				
				Vector3 position = surfPosition[i];
				surfBoard.transform.position = position;
				
				surfBoard.GetComponent<PlayerEvent_Stalag>().limitedRotation = true;
				surfBoard.GetComponent<PlayerEvent_Stalag>().SetInstantUp(true);
				surfBoard.GetComponent<PlayerEvent_Stalag>().Instantiate();
				surfBoard.GetComponent<PlayerEvent_Stalag>().SetAlternativGraphics();
				surfBoard.transform.parent = this.transform;
				
				iTween.MoveFrom(surfBoard, iTween.Hash("y", -7, "time", 0.5f, "easetype", iTween.EaseType.spring, "islocal", true));

				surfboards[i] = surfBoard.GetComponent<PlayerEvent_Stalag>();

				// The call from FightMiguel passes true, so outside single player any board
				// rebuilt after a fight clears achievement 2.
				if(checkArchivement && !GameManager.gameManager.singlePlayer)
					GameManager.gameManager.challengeManager.SetChallengeAchievement(2, false, true);
			}
		}
	}

	/// <summary>
	/// Queues the spawn groups for the current wave and difficulty, then starts SpawnCharacters.
	/// Arguments are amount, double-hit count, wait seconds, base speed and skip-wait. For example,
	/// (2, 0, 4, 0.5f, true) spawns two normal lifeguards at speed 0.5, then waits up to 4 s, or
	/// 3.5 s once all lifeguards are gone.
	/// </summary>
	public void ChangeWave() {
		surfPosition = new List<Vector3>();

		if(wave == 1){
			spawnCharacter = true;

			if(challengeDifficulty == ChallengeDifficulty.CASUAL) {
				AddToSpawnList(1, 0, 3, 0.5f, true);
				AddToSpawnList(1, 0, 3, 0.5f, true);
				AddToSpawnList(2, 0, 3, 0.5f, false);
				AddToSpawnList(2, 0, 4, 0.5f, true);
				
				AddToSpawnList(1, 0, 2, 0.5f, true);
				AddToSpawnList(2, 0, 3, 0.5f, false);
				AddToSpawnList(2, 0, 3, 0.5f, true);
				AddToSpawnList(1, 1, 4, 0.5f, true);
				
				AddToSpawnList(1, 0, 2, 0.5f, true);
				AddToSpawnList(1, 1, 2, 0.5f, false);
				AddToSpawnList(1, 0, 2, 0.5f, false);
				AddToSpawnList(1, 0, 2, 0.5f, false);
				
				AddToSpawnList(1, 1, 3, 0.5f, false);
				AddToSpawnList(2, 0, 2, 0.5f, false);
				
				// A wait of 100 s with skip on effectively holds the queue until every lifeguard
				// is down, plus 3.5 s.
				AddToSpawnList(1, 1, 100, 0.5f, true);
			}
			else {
				AddToSpawnList(1, 0, 3, 0.6f, true);
				AddToSpawnList(1, 0, 3, 0.6f, true);
				AddToSpawnList(2, 0, 3, 0.6f, false);
				AddToSpawnList(2, 0, 4, 0.6f, true);
				
				AddToSpawnList(1, 0, 2, 0.6f, true);
				AddToSpawnList(2, 0, 3, 0.6f, false);
				AddToSpawnList(2, 0, 3, 0.6f, true);
				AddToSpawnList(1, 1, 4, 0.5f, true);
				
				AddToSpawnList(1, 0, 2, 0.6f, true);
				AddToSpawnList(2, 2, 2, 0.5f, false);
				AddToSpawnList(1, 0, 2, 0.6f, false);
				AddToSpawnList(1, 0, 2, 0.6f, false);
				
				AddToSpawnList(2, 2, 3, 0.5f, false);
				AddToSpawnList(2, 0, 2, 0.6f, false);
				
				AddToSpawnList(1, 1, 100, 0.5f, true);
			}
			
			surfPosition.Add(new Vector3(-4.73999f, 1.984721f, -12.41f));
			surfPosition.Add(new Vector3(-0.7f, 1.984721f, 14.1f));
			surfPosition.Add(new Vector3(-14f, 1.984721f, 4.7f));
		}
		else if(wave == 2) {
			StartCoroutine(StartChallengeDialog(1));

			spawnCharacter = true;
			
			if(challengeDifficulty == ChallengeDifficulty.CASUAL) {
				// An amount of 0 spawns nobody and only pauses the queue for 3 s.
				AddToSpawnList(0, 0, 3, 0, false);
				AddToSpawnList(2, 2, 2, 0.5f, false);
				
				AddToSpawnList(1, 0, 3, 0.8f, false);
				AddToSpawnList(1, 0, 2, 0.8f, false);
				
				AddToSpawnList(2, 0, 1, 0.5f, false);
				AddToSpawnList(1, 1, 1, 0.5f, false);
				
				AddToSpawnList(1, 0, 1, 0.5f, false);
				AddToSpawnList(1, 0, 2, 0.5f, false);
				
				AddToSpawnList(1, 1, 100, 0.5f, true);
				
				
				AddToSpawnList(2, 2, 3, 0.5f, false);
				
				AddToSpawnList(2, 0, 2, 0.8f, false);
				AddToSpawnList(1, 1, 2, 0.5f, false);
				AddToSpawnList(1, 1, 3, 0.5f, false);
				
				AddToSpawnList(1, 0, 2, 0.8f, false);
				AddToSpawnList(1, 0, 2, 0.8f, false);
				AddToSpawnList(1, 0, 3, 0.8f, true);
				
				AddToSpawnList(1, 0, 2, 0.9f, false);
				AddToSpawnList(1, 0, 2, 0.9f, false);
				AddToSpawnList(1, 0, 2, 0.9f, false);
				AddToSpawnList(1, 0, 1, 0.9f, false);

				AddToSpawnList(1, 0, 2, 0.9f, false);
				AddToSpawnList(1, 0, 2, 0.9f, false);
				AddToSpawnList(1, 0, 2, 0.9f, false);
				AddToSpawnList(1, 0, 1, 0.9f, false);

				AddToSpawnList(1, 0, 2, 0.9f, false);
				AddToSpawnList(1, 0, 2, 0.9f, false);
				AddToSpawnList(1, 0, 2, 0.9f, false);
				AddToSpawnList(1, 0, 1, 0.9f, false);

				AddToSpawnList(1, 0, 2, 0.9f, false);
				AddToSpawnList(1, 0, 100, 0.9f, true);
			}
			else {
				AddToSpawnList(0, 0, 3, 0, false);
				AddToSpawnList(2, 2, 2, 0.5f, false);
				
				AddToSpawnList(1, 0, 3, 1f, false);
				AddToSpawnList(1, 0, 2, 1f, false);
				
				AddToSpawnList(2, 0, 1, 0.6f, false);
				AddToSpawnList(1, 1, 1, 0.5f, false);
				
				AddToSpawnList(1, 0, 1, 0.6f, false);
				AddToSpawnList(1, 0, 2, 0.6f, false);
				
				AddToSpawnList(1, 1, 100, 0.5f, true);
				
				
				AddToSpawnList(2, 2, 3, 0.5f, false);
				
				AddToSpawnList(2, 0, 2, 1f, false);
				AddToSpawnList(1, 1, 2, 0.5f, false);
				AddToSpawnList(1, 1, 3, 0.5f, false);
				
				AddToSpawnList(2, 0, 2, 1f, false);
				AddToSpawnList(2, 0, 3, 1, false);
				AddToSpawnList(2, 0, 100, 1, true);
				
				AddToSpawnList(1, 0, 2, 1f, false);
				AddToSpawnList(1, 0, 2, 1f, false);
				AddToSpawnList(2, 0, 2, 1f, false);
				AddToSpawnList(1, 0, 2, 1f, false);

				AddToSpawnList(1, 0, 1, 1, false);
				AddToSpawnList(1, 0, 1, 1, false);
				AddToSpawnList(1, 0, 1, 1, false);
				AddToSpawnList(2, 0, 1, 1, false);
				AddToSpawnList(1, 0, 1, 1, false);
				AddToSpawnList(1, 0, 1, 1, false);
				AddToSpawnList(1, 0, 1, 1, false);
				AddToSpawnList(1, 0, 1, 1, false);
				AddToSpawnList(1, 0, 1, 1, false);
				AddToSpawnList(2, 0, 100, 1, true);
			}
			
			surfPosition.Add(new Vector3(-4.73999f, 1.984721f, -12.41f));
			surfPosition.Add(new Vector3(-0.7f, 1.984721f, 14.1f));
			surfPosition.Add(new Vector3(-14f, 1.984721f, 4.7f));
		}

		// Clearing this lets EvaluateChallenge end the wave once the queue and lifeguards are
		// empty.
		endWave = false;
		
		// Started by name because StopCoroutine with a string in EndWave and MiguelWin only stops
		// coroutines started that way.
		StartCoroutine("SpawnCharacters");
	}
	
	public void AddToSpawnList(int amount, int doubleHit, int wait, float speed, bool skipWaitIfKilled) {
		spawnList.Add(new Wave(amount, doubleHit, wait, speed, skipWaitIfKilled));
	}
	
	/// <summary>
	/// Sets endWave first so no second EndWave starts. It waits 1 s, advances wave, runs the fight
	/// unless skipMiguel, then builds the next wave or finishes. Only StartUp passes true.
	/// </summary>
	IEnumerator EndWave(bool skipMiguel) {
		endWave = true;
		
		StopCoroutine("SpawnCharacters");
		StopCoroutine("SpawnFrisbees");
		
		yield return new WaitForSeconds(1f);
		spawned = 0;
		
		wave++;

		if(!skipMiguel) {
			yield return StartCoroutine(FightMiguel());
		}
		
		// With totalWaves 2: wave 1 and 2 are built; after the second fight wave is 3 and
		// ChallengeDone follows.
		if(wave <= totalWaves) {
			UpdateHealthBar();
			ChangeWave();
		}
		else {
			StartCoroutine(ChallengeDone());
		}
	}

	IEnumerator ChallengeDone() {
		yield return new WaitForSeconds(2f);

		EndChallenge(true);
	}

	/// <summary>
	/// Turns miguel into a normal AI enemy with a ball and waits until his health falls below 1.5 -
	/// 0.5 * wave. Then he either runs home or is killed, and the fight state is undone.
	/// </summary>
	IEnumerator FightMiguel() {
		GameManager.gameManager.ballKills = true;

		for(int i = 0; i < challengee.Count; i++) {
			challengee[i].canBeStunned = true;
		}
		
		fightMiguel = true;

		miguel.EnablePlayerMove();

		miguel.canRunEverywere = true;
		miguel.canUseBalls = true;
		miguel.AIscript.currentStoryOverride = AIScript.StoryOverride.OVERRIDE;

		miguel.colorRing.transform.localScale = Vector3.zero;
		miguel.playerShoot.hasBall = true;
		miguel.playerShoot.SetColorCircle(true);
		miguel.playerShoot.graphics.SetActive(true);
		miguel.playerShoot.graphics.GetComponent<BallFollow>().enabled = true;
		
		miguel.playerShoot.shootPower = 0;
		miguel.playerShoot.shooting = false;
		miguel.colorRing.SetActive(true);

		// True only in the second fight, since the first leaves health at about 0.475.
		if(miguelHealth <= 0.5f) {
			StartCoroutine("SpawnFrisbees");
		}
		
		float t = 0;

		while(t < 0.75f) {
			// For 0.75 s the stick points from his position toward the world origin, pulling him
			// into the arena.
			miguel.AIscript.leftStick = -(miguel.transform.position.normalized);

			yield return 0;
			t += Time.deltaTime;
		}

		BallManager.ballManager.ToggleBallSpawn(true);

		miguel.AIscript.currentStoryOverride = AIScript.StoryOverride.NONE;
		miguel.canRunEverywere = false;
		miguel.canBePushed = true;
		miguel.AddToAI(2);

		GameManager.gameManager.Characters[0].AIscript.enemies.Add(miguel);
		GameManager.gameManager.Characters[1].AIscript.enemies.Add(miguel);

		// After wave 1, wave is 2 and the threshold is 0.5: from 1.0, the seventh hit (1 - 7 *
		// 0.075 = 0.475) ends the loop. After wave 2 the threshold is 0, so seven more hits take
		// him to about -0.05.
		while(miguelHealth >= (1.5f - (0.5f * wave))) {
			yield return 0;
		}

		// Above zero, he retreats and the board slots are refilled; otherwise the else branch
		// kills him.
		if(miguelHealth > 0) {
			miguel.DisablePlayerMove();
			miguel.animatorObj.GetComponent<PlayerAnimator>().StopBePushed();
			miguel.animatorObj.GetComponent<PlayerAnimator>().StopDodge();
			miguel.animatorObj.GetComponent<PlayerAnimator>().Run();
			miguel.animatorObj.GetComponent<PlayerAnimator>().setRun(1, 1);
			StartCoroutine("MiguelKeepRunning");

			miguelRunningOut = true;

			miguel.pushed = false;
			miguel.canBePushed = false;
			miguel.canUseBalls = false;
			miguel.playerShoot.RemoveBall();

			iTween.Stop(miguel.gameObject);
			// OrientMiguel is called by name on this object when the move finishes, which stops
			// MiguelKeepRunning.
			iTween.MoveTo(miguel.gameObject, iTween.Hash("position", new Vector3(-26.38f, 0, 17.51f), "speed", 24, "orienttopath", true, "easetype", iTween.EaseType.linear, "oncomplete", "OrientMiguel", "oncompletetarget", gameObject));

			// Remove ring
			StartCoroutine(DisableMiguelRing());
			
			// Spawn Surfboard
			SpawnSurfboards(true);

			miguel.playerShoot.hasBall = true;
			miguel.playerShoot.graphics = miguel.playerShoot.ballGraphics;
			miguel.playerShoot.graphics.SetActive(true);
			miguel.playerShoot.graphics.GetComponent<BallFollow>().enabled = true;
			miguel.playerShoot.ForceNotStunball();
			
			miguel.playerShoot.shootPower = 0;
			miguel.playerShoot.shooting = false;
			miguel.AIscript.rightTrigger = 0;

			// Removes normal balls from challengees; stun balls are kept.
			for(int i = 0; i < challengee.Count; i++) {	
				if(challengee[i].playerShoot.hasBall && !challengee[i].playerShoot.stunBall)
					challengee[i].playerShoot.RemoveBall();
			}
		}
		else {
			miguel.playerShoot.Die(miguel, null, true);
			GameManager.gameManager.textmanager.SpawnText(miguel.transform.position, BallManager.ballManager.GetBam(), true);

			GameManager.gameManager.slowMotionManager.SlowDown(1.5f, 1.5f, true, true, true);

			CameraScript.cameraScript.FocusOnTarget(miguel);
		}

		GameManager.gameManager.ballKills = false;
		// Clears stuns from the fight and makes challengees unstunnable again until the next
		// fight.
		for(int i = 0; i < challengee.Count; i++) {
			challengee[i].SetStunned(false, 0);
			challengee[i].canBeStunned = false;
		}

		StopCoroutine("SpawnFrisbees");
		fightMiguel = false;

		miguel.RemoveFromAI();
		GameManager.gameManager.Characters[0].AIscript.enemies.Remove(miguel);
		GameManager.gameManager.Characters[1].AIscript.enemies.Remove(miguel);
		
		// Ball spawning runs only between the toggle on at the fight start and this toggle off.
		BallManager.ballManager.ToggleBallSpawn(false);
		BallManager.ballManager.ResetBalls();
	}

	/// <summary>
	/// Re-sends the run animation every 0.1 s so his run plays throughout the tween home.
	/// </summary>
	IEnumerator MiguelKeepRunning() {
		PlayerAnimator pa = miguel.animatorObj.GetComponent<PlayerAnimator>();

		while(miguelRunningOut) {
			pa.setRun(1, 1);
			pa.Run();
			yield return new WaitForSeconds(0.1f);
		}
	}
	
	/// <summary>
	/// Snaps the ring to scale 2.85 and shrinks it to 0.2 over 0.3 s before hiding it.
	/// </summary>
	IEnumerator DisableMiguelRing() {
		LeanTween.cancel(miguel.colorRing);
		miguel.colorRing.transform.localScale = new Vector3(2.85f, 2.85f, 2.85f);
		LeanTween.scale(miguel.colorRing, Vector3.one * 0.2f, 0.3f).setEase(LeanTweenType.easeInOutBounce);
		
		yield return new WaitForSeconds(0.3f);
		
		miguel.colorRing.SetActive(false);
	}
	
	IEnumerator SpawnFrisbees() {
		while(true) {
			// The integer overload excludes the maximum, so the gap is 3, 4 or 5 seconds.
			yield return new WaitForSeconds(Random.Range(3, 6));

			if(miguel) {
				GameObject frisbeeInstance = frisbeeSpawner.GetComponent<InstanceSpawnScript>().SpawnInstance(Random.Range(0, 180), miguel.gameObject);
				PlayerEvent_Frisbee frisbeeInstanceScript = frisbeeInstance.GetComponentInChildren<PlayerEvent_Frisbee>();
				frisbeeInstanceScript.SetChallengeFrisbee(challengee[Random.Range(0, challengee.Count)].gameObject);
				
				// The visuals are overridden one physics step after spawning.
				yield return new WaitForFixedUpdate();
				
				frisbeeInstanceScript.OverridePlayerVisuals(PlayerPublic.playerPublic.characters[characterIndexes[Random.Range(0, 4)]]);
			}
		}
	}
	
	/// <summary>
	/// Tween callback: ends the run loop and turns him back to his starting heading.
	/// </summary>
	public void OrientMiguel() {
		miguelRunningOut = false;

		iTween.RotateTo(miguel.gameObject, iTween.Hash("y", 128.7532f, "time", 0.5f, "easetype", iTween.EaseType.easeInOutQuad));
		miguel.animatorObj.GetComponent<PlayerAnimator>().Stop();
	}
	public void MiguelRunOut() {
		miguel.DisablePlayerMove();	
	}
	
	/// <summary>
	/// Ignored once the challenge has ended. Every push clears achievement 0, plays a hit sound and
	/// shakes the camera.
	/// </summary>
	public void PushToy() {
		if(challengeEnded) return;

		toyHits++;

		GameManager.gameManager.challengeManager.SetChallengeAchievement(0, false, true);

		s_Hit.PlaySound(0, false);
		
		CameraScript.cameraScript.StartShake(0.3f, 1.0f);
		
		if(toyHits > 2) {
			beachToyFiss.SetActive(true);
		}
		if(toyHits > 5) {
			s_Pop.PlaySound(0, false);
			EndChallenge(false);
		}
	}
	
	/// <summary>
	/// The graphics must be one of jellyPools, since its index selects the count to lower.
	/// </summary>
	public void DisablePickup(BallGraphics ballgraphics) {
		int listIndex = jellyPools.IndexOf(ballgraphics);
		jellyAmount[listIndex] -= 1;
		UpdateJellyPool(listIndex);
	}
	
	/// <summary>
	/// Shows the first jellyAmount children of the pool and hides the rest. A child that is just
	/// turning visible scales in from 0.1, and a pool at zero is hidden as a whole.
	/// </summary>
	void UpdateJellyPool(int index) {
		for(int i = 0; i < 4; i++) {
			if(i < jellyAmount[index]) {
				if(jellyPools[index].transform.GetChild(i).gameObject.activeInHierarchy == false) {
					iTween.ScaleFrom(jellyPools[index].transform.GetChild(i).gameObject, iTween.Hash("scale", new Vector3(0.1f, 0.1f, 0.1f), "time", 0.5f, "easetype", iTween.EaseType.spring));
				}
				
				jellyPools[index].transform.GetChild(i).gameObject.SetActive(true);
			}
			else {
				jellyPools[index].transform.GetChild(i).gameObject.SetActive(false);
			}
		}

		if(jellyAmount[index] < 1) {
			jellyPools[index].gameObject.SetActive(false);
		}
		else {
			jellyPools[index].gameObject.SetActive(true);
		}
	}
	
	void UpdateHealthBar() {
		GameManager.gameManager.challengeManager.SetHealthBar(miguelHealth * 100);
	}
	
	#region challenge_logic
	/// <summary>
	/// Checks for failure when every challengee is ragdolled and for wave end when nothing is
	/// queued or alive.
	/// </summary>
	public override void EvaluateChallenge() {
		base.EvaluateChallenge();

		if(challengee.Count > 0 && !failed) {
			bool challengeFail = true;

			for(int i = 0; i < challengee.Count; i++) {
				if(!challengee[i].ragdoll) {
					challengeFail = false;
				}
			}
			if(challengeFail) {
				failed = true;
				StartCoroutine("FailChallenge");
			}
			
			if(!endWave && spawnList.Count == 0 && lifeguards.Count == 0) {
				StartCoroutine(EndWave(false));
			}
		}
	}
	
	/// <summary>
	/// Waits 3.15 s after the slowdown before removing miguel and failing.
	/// </summary>
	IEnumerator FailChallenge() {
		GameManager.gameManager.slowMotionManager.HighlightSlowdown();
		
		yield return new WaitForSeconds(3.15f);

		miguel.DestroyPlayer();
		
		EndChallenge(false);
	}

	/// <summary>
	/// Visits the four pools in turn forever. A pool gains one jellyfish when it holds fewer than 4
	/// and no challengee is near, and the next wait becomes 0.5–1 s; otherwise the next wait is 0.1
	/// s. During a fight every wait is four times longer.
	/// </summary>
	IEnumerator NewJellyFish() {
		float wait = 2;

		while(true) {
			for(int i = 0; i < 4; i++) {
				yield return new WaitForSeconds(fightMiguel ? wait * 4 : wait);
				if(jellyAmount[i] < 4 && !ChallengeeIsInPool(jellyPools[i])) {
					wait = Random.Range(0.5f, 1f);
					jellyAmount[i] += 1;
					UpdateJellyPool(i);
				}
				else {
					wait = 0.1f;
				}
			}
		}
	}

	/// <summary>
	/// Checks challengees 0 and 1, so it needs at least two. A squared distance below 50 means
	/// closer than about 7.07 units.
	/// </summary>
	bool ChallengeeIsInPool(BallGraphics pool) {
		for(int i = 0; i < 2; i++) {
			if((pool.transform.position - challengee[i].transform.position).sqrMagnitude < 50) {
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// A miss by the single-player player resets the kill streak used for achievement 1.
	/// </summary>
	public override void B_MissHit(PlayerMove player) {
		if(GameManager.gameManager.singlePlayer) {
			if(player == GameManager.gameManager.singlePlayerPlayer)
				hitStreak = 0;
		}

		base.B_MissHit(player);
	}

	int hitStreak = 0;
	int surfboardDestroy = 0;

	public override void B_DestroyStalag() {
		if(GameManager.gameManager.singlePlayer) {
		  surfboardDestroy++;

			if(surfboardDestroy == 6) {
				GameManager.gameManager.challengeManager.SetChallengeAchievement(2, true, true);
			}
		}

		base.B_DestroyStalag();
	}
	
	/// <summary>
	/// Only hits on miguel during a fight cost health. A superball with no overlay graphics also
	/// stuns him with his stars hidden.
	/// </summary>
	public override void B_PlayerHit(PlayerMove player, BallScript ball) {
		if(player == miguel && fightMiguel) {
			s_Impact.PlaySound(0, false);
			player.s_Eliminated.PlaySound(0, false);
			miguelHealth -= 0.075f;
			
			Mathf.Clamp01(miguelHealth);
			
			UpdateHealthBar();
			
			if(ball.superBall && ball.overlayGraphicsType == string.Empty) {
				miguel.SetStunned(true, 0);
				miguel.stunnedStars.SetActive(false);
			}
		}
	}

	/// <summary>
	/// In single player, the fifth straight kill by that player's balls grants achievement 1.
	/// Removing the lifeguard from the list is what lets waves advance; the body is destroyed 5 s
	/// later.
	/// </summary>
	public override void B_SpecialPlayerKilled(PlayerMove specialplayer, GameObject ball) {
		if(GameManager.gameManager.singlePlayer && ball && ball.GetComponent<BallScript>() && ball.GetComponent<BallScript>().sender == GameManager.gameManager.singlePlayerPlayer) {
			hitStreak++;
		}

		if(GameManager.gameManager.singlePlayer && hitStreak >= 5) {
			GameManager.gameManager.challengeManager.SetChallengeAchievement(1, true, true);
		}

		lifeguards.Remove(specialplayer);
		StartCoroutine(DestroyPlayer(specialplayer));
	}

	public override void B_PlayerSetStunned(PlayerMove player) {
		if(player == miguel) {
			miguel.stunnedStars.SetActive(false);
		}

		base.B_PlayerSetStunned(player);
	}

	IEnumerator DestroyPlayer(PlayerMove player) {
		yield return new WaitForSeconds(5f);
		player.DestroyPlayer();
	}
	
	/// <summary>
	/// Detaches the lifeguard's double-hit accessory as a loose physics object on layer 12, spins
	/// it randomly, then fades it out.
	/// </summary>
	public override void B_SpecialPlayerHit(PlayerMove specialplayer) {

		GameObject doubleHit = specialplayer.GetComponent<AILifeguard>().doubleHit;
		doubleHit.transform.parent = this.transform;
		doubleHit.AddComponent<BoxCollider>();
		doubleHit.AddComponent<Rigidbody>();
		doubleHit.layer = 12;
		s_HitShield.PlaySound(0, false);

		BallManager.ballManager.PlayBallHit("JellyFishGraphic", false);
		
		doubleHit.GetComponent<Rigidbody>().AddTorque(new Vector3(Random.Range(-30, 30), Random.Range(-30, 30), Random.Range(-30, 30)));
		
		StartCoroutine(FadeDoubleHit(doubleHit));
	}
	
	/// <summary>
	/// Outside single player, a double hit on anyone other than a challengee grants achievement 1.
	/// </summary>
	public override void B_DoubleHit(PlayerMove player) {
		if(!GameManager.gameManager.singlePlayer && !challengee.Contains(player)) {
		  GameManager.gameManager.challengeManager.SetChallengeAchievement(1, true, true);
		}

		base.B_DoubleHit(player);
	}
	
	/// <summary>
	/// Stops spawning and fails the challenge after 3 s.
	/// </summary>
	IEnumerator MiguelWin() {
		StopCoroutine("SpawnCharacters");
		
		yield return new WaitForSeconds(3);
		
		EndChallenge(false);
	}
	
	/// <summary>
	/// After a 2 s delay, takes one group at a time: it spawns amount characters, the first
	/// doubleHit of them with a double hit, then waits out the group's time before removing it.
	/// </summary>
	IEnumerator SpawnCharacters() {
		yield return new WaitForSeconds(2);
		
		while(!challengeEnded && spawnList.Count > 0) {
			if(spawnCharacter) {
				for(int i = 0; i < spawnList[0].amount; i++) {
					SpawnCharacter(i < spawnList[0].doubleHit ? true : false, spawnList[0].baseSpeed);
					spawned++;
				}
			}
			
			float t = 0;
			while(t < spawnList[0].wait) {
				// With skip-wait and no lifeguards alive, it waits 3.5 s and ends the wait.
				if(spawnList[0].skipWait && lifeguards.Count == 0) {
					yield return new WaitForSeconds(3.5f);
					t = spawnList[0].wait;
				}
				yield return 0;
				t+= Time.deltaTime;
			}
			// wait
			spawnList.RemoveAt(0);
		}
	}
	
	/// <summary>
	/// Picks a face and spawn angle that differ from the previous spawn, places the character 50
	/// units from the origin and sets it up as an AI lifeguard with a speed jittered by up to 0.15.
	/// For example, 0.6 gives 0.45–0.75.
	/// </summary>
	void SpawnCharacter(bool doubleHit, float speed) {
		GameObject character;

		// Base speed 0.6 picks faces 0–3 and 1.0 picks 4–7. Exactly 0.9 picks 4–7 but skips the
		// swimsuit change below, which needs more than 0.9.
		int charFace = speed < sprintThreshold ? Random.Range(0, 4) : Random.Range(4, 8);
		int indexAngle = Random.Range(0, 8);

		while(charFace == lastCharacterFace) {
			charFace = speed < sprintThreshold ? Random.Range(0, 4) : Random.Range(4, 8);
		}

		while(indexAngle == lastCharacterAngle) {
			indexAngle = Random.Range(0, 8);
		}

		lastCharacterFace = charFace;
		lastCharacterAngle = indexAngle;

		character = GameManager.gameManager.SpawnPlayer(7, true, 2, characterIndexes[charFace], 1);
		
		// The vector (-50, 0, 0) is rotated about Y by the picked angle minus 90, so an angle of
		// 90 gives (-50, 0, 0).
		character.transform.position = (Quaternion.Euler(new Vector3(0, Random.Range(lifeguardSpawnAngles[indexAngle].x, lifeguardSpawnAngles[indexAngle].y) - 90, 0)) * new Vector3(-50f, 0 ,0));

		PlayerMove charScript = character.GetComponent<PlayerMove>();

		float s = speed + Random.Range(-0.15f, 0.15f);

		charScript.EnablePlayerMove();
		charScript.SetSpecialPlayer(true, doubleHit ? 2 : 1, s);
		charScript.canRunEverywere = true;
		charScript.AIscript.currentStoryOverride = AIScript.StoryOverride.OVERRIDE;
		charScript.canUseBalls = false;

		charScript.gameObject.AddComponent<AILifeguard>();
		
		charScript.GetComponent<AILifeguard>().baseSpeed = s;

		if(doubleHit) {
			charScript.animatorObj.GetComponent<PlayerVisuals>().RemoveAccesory();
			charScript.ragdollObj.GetComponent<PlayerVisuals>().RemoveAccesory();

			// The stored accessory is what B_SpecialPlayerHit later knocks off.
			charScript.GetComponent<AILifeguard>().doubleHit = charScript.animatorObj.GetComponent<PlayerVisuals>().AddAccessory(33, false, false);
			charScript.animatorObj.GetComponent<Animator>().SetLayerWeight(4, Random.Range(0.15f, 0.35f));
		}

		if(speed > sprintThreshold) {
			charScript.animatorObj.GetComponent<PlayerVisuals>().SetSwimSuit(true, -1);
			charScript.ragdollObj.GetComponent<PlayerVisuals>().SetSwimSuit(true, -1);
		}

		lifeguards.Add(charScript);
		
		character.transform.parent = this.transform;

		charScript.moveOutObject.transform.parent = this.transform;
	}
	
	/// <summary>
	/// Waits 2 s, then lowers alpha from 1 to 0 over 0.5 s, sets it to exactly 0 and destroys the
	/// object 0.2 s later.
	/// </summary>
	IEnumerator FadeDoubleHit(GameObject doubleHit) {
		yield return new WaitForSeconds(2);
		
		Material doubleHitMaterial = doubleHit.GetComponent<Renderer>().material;
		doubleHit.GetComponent<Renderer>().material = doubleHitMaterial;
		doubleHitMaterial.shader = Shader.Find("Priritix/AlphaVertexLitZ");
		
		Color newColor = doubleHitMaterial.color;
		
		for(float t = 0; t < 0.5f; t += Time.deltaTime) {
			float alpha = 1-Mathf.Clamp01(t/0.5f);
			
			newColor = doubleHitMaterial.color;
			newColor.a = alpha;
			doubleHitMaterial.color = newColor;
			
			yield return 0;
		}
		
		newColor = doubleHitMaterial.color;
		newColor.a = 0;
		doubleHitMaterial.color = newColor;
		
		yield return new WaitForSeconds(0.2f);
		
		Destroy(doubleHit);
	}
	
	/// <summary>
	/// Returns a shuffled copy and leaves the input unchanged. Walking down from the last index,
	/// each slot swaps with a random index below it, because the integer Random.Range excludes its
	/// maximum. Lists of 0 or 1 come back as plain copies.
	/// </summary>
	public static List<bool> ShuffleBoolList(List<bool> orgList) {
		
		int currentIndex = orgList.Count;
		
		List<bool> shuffledList = new List<bool>();
		for(int i = 0; i < orgList.Count; i++) {
			shuffledList.Add(orgList[i]);
		}
		
		while(currentIndex > 1) {
			currentIndex --;
			
			int randomIndex = Random.Range(0, currentIndex);
			
			bool b = shuffledList[randomIndex];
			shuffledList[randomIndex] = shuffledList[currentIndex];
			shuffledList[currentIndex] = b;
		}
		return shuffledList;
	}
	#endregion
	
	#region challenge_visuals
	/// <summary>
	/// Replaces the speak clip list with the single clip for this dialog. Talking lasts at least 1
	/// s and then until the dialog manager reports it is inactive.
	/// </summary>
	IEnumerator StartChallengeDialog(int dialog) {
		s_MiguelSpeak.audioClips = new List<AudioClip>();
		s_MiguelSpeak.audioClips.Add(miguelSpeak[dialog]);
		s_MiguelSpeak.PlaySound(0, false);

		miguel.animatorObj.GetComponent<BaseAnimator>().SetTalk(true);
		miguel.animatorObj.GetComponent<BaseAnimator>().SetFacialExpression(BaseAnimator.FacialExpressions.Angry);
		GameManager.gameManager.dialogManager.StartIngameDialog("InGame", 2, -1, dialog, BaseAnimator.FacialExpressions.Angry);
		
		yield return new WaitForSeconds(1);
		while(GameManager.gameManager.dialogManager.dialogActive) {
			yield return new WaitForSeconds(0.1f);
		}

		miguel.animatorObj.GetComponent<BaseAnimator>().SetTalk(false);
	}
	#endregion
	
	#region challenge_events
	/// <summary>
	/// Removes challengee balls and invulnerability, then destroys miguel and any lifeguards still
	/// present.
	/// </summary>
	public override void OnChallengeDestroy() {
		base.OnChallengeDestroy();
		
		for(int i = 0; i < challengee.Count; i++) {
			challengee[i].playerShoot.RemoveBall();
			challengee[i].storyInvulnerable = false;
		}

		if(miguel) {
			miguel.DestroyPlayer();
		}

		for(int i = 0; i < lifeguards.Count; i++) {
			if(lifeguards[i])
				lifeguards[i].DestroyPlayer();
		}
	}

	public override void OnChallengeOver () {
		base.OnChallengeOver();

		if(GameManager.gameManager.singlePlayer) {
			Destroy(GameManager.gameManager.Characters[0].gameObject.GetComponent<AISingleplayerBeachtoy>());
			Destroy(GameManager.gameManager.Characters[1].gameObject.GetComponent<AISingleplayerBeachtoy>());
		}
	}
	#endregion

	#region spawn_class
	/// <summary>
	/// One spawn group: amount characters, the first doubleHit of them with a double hit, followed
	/// by a wait in seconds that skipWait can cut short once no lifeguards remain.
	/// </summary>
	public class Wave {
		public int amount;
		public int doubleHit;
		public float wait;
		public bool skipWait;
		public float baseSpeed;
		
		public Wave(int _amount, int _doubleHit, float _wait, float _speed, bool _skipWait) {
			amount = _amount;
			doubleHit = _doubleHit;
			wait = _wait;
			skipWait = _skipWait;
			baseSpeed = _speed;
		}
	}
	#endregion
}
