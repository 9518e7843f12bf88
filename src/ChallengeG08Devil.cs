/*
 * Runs a challenge in which the third character is a devil that summons skeleton minions and keeps
 * conjuring a fireball for itself. PlaceCharacters, DuringStartTransaction and StartUp set up the
 * devil and its first two skeletons, then start a skeleton watcher and an endless fireball loop.
 * The flags spawningSkeletons and devilSpawning are shared between these coroutines so that
 * summoning, pausing and fireball creation don't overlap. Game callbacks drive the rest: dead
 * skeletons are replaced once none are left, the devil's death kills every skeleton, and each
 * round won by a challengee raises the skeleton count for the next round.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ChallengeG08Devil : BaseChallenge {
	public GameObject skeletonAnimator;
	public GameObject skeletonRagdoll;
	public ParticleSystem spawnBallSystem;
	public GameObject crossHair;
	GameObject crossHairChild;
	PlayerMove devil;
	public GameObject explodeSphere;
	public GameObject explodeEffectPrefab;
	/// <summary>
	/// Live skeletons, in spawn order. A skeleton is removed as soon as it is killed, not when it
	/// is destroyed.
	/// </summary>
	public List<PlayerMove> skeletons = new List<PlayerMove>();
	public List<ParticleSystem> fireSystems = new List<ParticleSystem>();
	/// <summary>
	/// True while SpawnSkeletonsWhenReady runs. It blocks the fireball loop and stops
	/// ReplaceSkeleton from starting a second watcher.
	/// </summary>
	bool spawningSkeletons;
	/// <summary>
	/// True from the start of a DevilSpawnPause until its devilSpawnWait ends. No new fireball can
	/// start in that time.
	/// </summary>
	bool devilSpawning;
	float lastDevilBallSpawn;
	int devilSkeletonAmount = 2;
	float devilSpawnTime = 1.2f;
	float devilSpawnWait = 4f;
	float devilBallRadius = 10f;
	/// <summary>
	/// Public, so other scripts can set it. It is cleared here when that skeleton dies, so it never
	/// points at a dead skeleton.
	/// </summary>
	public PlayerMove goingForBall;

	public SoundScript s_Summon;
	public SoundScript s_SummonSkeletons;
	public SoundScript s_SummonFireball;
	public SoundScript s_SkeletonDie;
	public SoundScript s_FireballExplode;

	public override void StartUp() {
		// StartUp uses devil, which is only assigned in DuringStartTransaction, so that method
		// must have run first.
		base.StartUp();

		StartCoroutine(SpawnSkeletonsWhenReady());
		StartCoroutine(SpawnDevilBall());

		devil.animatorObj.GetComponent<Animator>().SetLayerWeight(4, 0.75f);
		devil.AIscript.lastHitPlayer = challengee[0];
		devil.AIscript.broadCastWhenShotAt = true;
		devil.storyTriggerOff = true;
	}

	public override void SetChallengeDifficulty(ChallengeDifficulty d) {
		base.SetChallengeDifficulty(d);
		// Casual gives one skeleton, a 2 second summoning freeze and a 7 unit explosion. Any other
		// difficulty gives two skeletons, 1.2 seconds and 10 units.
		if(challengeDifficulty == ChallengeDifficulty.CASUAL){
			devilSkeletonAmount = 1;
			devilSpawnTime = 2f;
			devilBallRadius = 7f;
		}else{
			devilSkeletonAmount = 2;
			devilSpawnTime = 1.2f;
			devilBallRadius = 10f;
		}
	}

	public override void PlaceCharacters() {
		GameManager.gameManager.Characters[0].transform.position = new Vector3(-6.6f, 0f, 6.8f);
		GameManager.gameManager.Characters[1].transform.position = new Vector3(2.7f, 0f, 17.7f);

		GameManager.gameManager.Characters[2].transform.position = new Vector3(-0.2770617f, 0f, -9.199136f);
		// The devil stays frozen here and EnableAfter releases it 1.5 seconds later.
		GameManager.gameManager.Characters[2].playerMoveEnabled = false;
		StartCoroutine(EnableAfter());
		base.PlaceCharacters();
	}

	IEnumerator EnableAfter() {
		yield return new WaitForSeconds(1.5f);
		GameManager.gameManager.Characters[2].EnablePlayerMove();	
		GameManager.gameManager.moveToStartPos = true;
	}

	public override void DuringStartTransaction () {
		base.DuringStartTransaction();
		devil = GameManager.gameManager.Characters[2];

		crossHair.transform.GetChild(0).GetComponent<Renderer>().material.color = devil.playerColor;
		crossHairChild = crossHair.transform.GetChild(0).gameObject;
		// The crosshair child starts at zero scale in the devil's colour, so it is invisible until
		// scaled up.
		crossHairChild.transform.localScale = Vector3.zero;

		if(GameManager.gameManager.singlePlayer){
			GameManager.gameManager.Characters[0].gameObject.AddComponent<AISingleplayer>();
			GameManager.gameManager.Characters[1].gameObject.AddComponent<AISingleplayer>();
		}

		// These opening skeletons use the devil's fixed start position instead of its current one,
		// 4 units in front of and behind it.
		StartCoroutine(SpawnSkeleton(new Vector3(-0.2770617f, 0f, -9.199136f) + devil.transform.forward * 4f, fireSystems[0]));
		StartCoroutine(SpawnSkeleton(new Vector3(-0.2770617f, 0f, -9.199136f) - devil.transform.forward * 4f, fireSystems[1]));
	}

	IEnumerator SpawnSkeletonsWhenReady(){
		spawningSkeletons = true;
		// Polls at random 0.5 to 2 second intervals until the round is live and the devil is
		// standing.
		while(GameManager.gameManager.starting || GameManager.gameManager.roundEnded || devil.ragdoll){
			yield return new WaitForSeconds(UnityEngine.Random.Range(0.5f, 2f));
		}
		yield return new WaitForSeconds(1f);
		// The check is repeated after the extra second, in case skeletons appeared or the devil
		// fell in the meantime.
		if(skeletons.Count == 0 && !devil.ragdoll){
			SpawnSkeletons();
		}
		spawningSkeletons = false;
	}

	void SpawnSkeletons(){
		s_Summon.PlaySound();
		s_SummonSkeletons.PlaySound(0.75f);

		// Each count from 1 to 4 has its own layout 4 units from the devil along its forward and
		// right axes. Fire systems are taken by index, so fireSystems needs as many entries as the
		// count.
		if(devilSkeletonAmount == 1){
			StartCoroutine(SpawnSkeleton(devil.transform.position + devil.transform.forward * 4f, fireSystems[0]));
		}else if(devilSkeletonAmount == 2){
			StartCoroutine(SpawnSkeleton(devil.transform.position + devil.transform.forward * 4f, fireSystems[0]));
			StartCoroutine(SpawnSkeleton(devil.transform.position - devil.transform.forward * 4f, fireSystems[1]));
		}else if(devilSkeletonAmount == 3){
			StartCoroutine(SpawnSkeleton(devil.transform.position + devil.transform.forward * 4f, fireSystems[0]));
			StartCoroutine(SpawnSkeleton(devil.transform.position + devil.transform.right * 4f, fireSystems[1]));
			StartCoroutine(SpawnSkeleton(devil.transform.position - devil.transform.right * 4f, fireSystems[2]));
		}else if(devilSkeletonAmount == 4){
			StartCoroutine(SpawnSkeleton(devil.transform.position + devil.transform.forward * 4f, fireSystems[0]));
			StartCoroutine(SpawnSkeleton(devil.transform.position + devil.transform.right * 4f, fireSystems[1]));
			StartCoroutine(SpawnSkeleton(devil.transform.position - devil.transform.forward * 4f, fireSystems[2]));
			StartCoroutine(SpawnSkeleton(devil.transform.position - devil.transform.right * 4f, fireSystems[3]));
		}
	}

	IEnumerator SpawnDevilBall(){
		while(true){
			// A fireball is only made when the devil is idle, standing, holding no ball, not
			// summoning, and 8 seconds have passed. For example, a spawn at t=10 blocks the next
			// until after t=18, and it is then tried every 1 to 3 seconds.
			if(!devilSpawning && !GameManager.gameManager.starting && !GameManager.gameManager.roundEnded && !devil.ragdoll && !devil.playerShoot.hasBall && !spawningSkeletons && Time.time > lastDevilBallSpawn + 8f){
				s_SummonFireball.PlaySound();
				StartCoroutine(DevilSpawnPause());
				StartCoroutine(ShowSpawnBallSystem());
				// The half second lets the summoning animation and particles play before the ball
				// is handed over.
				yield return new WaitForSeconds(0.5f);
				
				devil.playerShoot.ballGraphics.SetActive(false);
				devil.playerShoot.GetBall("DevilBallGraphic", false);
				StartCoroutine(DevilPush());

				// The cooldown is timed from when the ball is given, not from when the summon
				// began.
				lastDevilBallSpawn = Time.time;
			}
			yield return new WaitForSeconds(UnityEngine.Random.Range(1f, 3f));
		}
	}

	IEnumerator DevilPush(){
		// Waits each frame until the devil's ball leaves it. If the devil was pushed by then,
		// achievement 0 is granted.
		while(devil.playerShoot.hasBall){
			yield return 0;
		}
		if(devil.pushed){
			GameManager.gameManager.challengeManager.SetChallengeAchievement(0, true, true);
		}
	}

	IEnumerator ShowSpawnBallSystem () {
		spawnBallSystem.transform.position = devil.playerAnimator.handTrail.transform.position + new Vector3(0, 2, 0);
		spawnBallSystem.emissionRate = 0;
		spawnBallSystem.enableEmission = true;
		float c = 0;
		while(c < 0.8f){
			spawnBallSystem.transform.position = devil.playerAnimator.handTrail.transform.position;
			// Emission climbs at 350 per second and stops rising once it reaches 200, which takes
			// about 0.57 seconds of the 0.8. The emitter follows the devil's hand the whole time.
			if(spawnBallSystem.emissionRate < 200){
				spawnBallSystem.emissionRate += 350 * Time.deltaTime;
			}
			yield return 0;
			c += Time.deltaTime;
		}
		spawnBallSystem.enableEmission = false;
		// The rate is reset to 200 so the next run starts from the usual value after being set to
		// zero.
		spawnBallSystem.emissionRate = 200;
	}

	IEnumerator DevilSpawnPause() {
		devilSpawning = true;
		devil.playerAnimator.DevilFireBall();
		devil.AIscript.currentStoryOverride = AIScript.StoryOverride.OVERRIDE;
		float c = 0;
		// The AI override and the left stick being zeroed every frame keep the devil still for
		// devilSpawnTime.
		while(c < devilSpawnTime){
			yield return 0;
			devil.AIscript.leftStick = Vector2.zero;
			c += Time.deltaTime;
		}
		devil.AIscript.currentStoryOverride = AIScript.StoryOverride.NONE;
		// Under default settings the devil moves again after 1.2 seconds, but devilSpawning stays
		// true for 4 more seconds.
		yield return new WaitForSeconds(devilSpawnWait);
		devilSpawning = false;
	}

	IEnumerator SpawnSkeleton(Vector3 position, ParticleSystem fireSystem){
		fireSystem.Clear();
		// Clear followed by Simulate(0) resets the fire effect before it is moved to 1 unit above
		// the spawn point.
		fireSystem.Simulate(0f);
		fireSystem.Play();
		fireSystem.transform.position = position + new Vector3(0f, 1f, 0f);
		fireSystem.enableEmission = true;
		// Every skeleton summon also freezes the devil and blocks fireballs.
		StartCoroutine(DevilSpawnPause());
		yield return new WaitForSeconds(1.2f);

		GameObject skeletonInstance = GameManager.gameManager.SpawnPlayer(7, true, 2, 55, 7, -1);
		skeletonInstance.transform.position = position;
		skeletonInstance.GetComponent<PlayerMove>().SetSpecialPlayer(true, 1, 1f);
		skeletonInstance.name = "Skeleton";
		PlayerMove skeletonPM = skeletonInstance.GetComponent<PlayerMove>();
		skeletonPM.SetCustomAnimator(skeletonAnimator, skeletonRagdoll);
		skeletonPM.EnablePlayerMove();
		skeletonPM.AIscript.defensiveThreshold = -10f;
		skeletonPM.AIscript.difficulty.dodgeForBall = false;
		skeletonPM.AIscript.difficulty.dodgeFromBall = false;
		skeletonInstance.AddComponent<AISkeleton>();
		skeletonPM.GetComponent<AISkeleton>().devil = devil;
		skeletonPM.GetComponent<AISkeleton>().challenge = this;
		skeletonPM.GetComponent<AISkeleton>().protectDevil = true;
		skeletonPM.playerShoot.catchBall = false;
		// The skeleton and its moveOutObject are parented under the challenge object.
		skeletonInstance.transform.parent = transform;
		skeletonPM.moveOutObject.transform.parent = transform;
		skeletons.Add(skeletonPM);
		skeletonPM.playerAnimator.GetUp();

		// The skeleton grows from half size to full size over one second.
		iTween.ScaleFrom(skeletonInstance, iTween.Hash("scale", new Vector3(0.5f, 0.5f, 0.5f), "time", 1f, "islocal", true));

		fireSystem.enableEmission = false;
	}

	public override void B_AutoAimed (PlayerMove player, BallScript ball) {
		base.B_AutoAimed(player, ball);
	}

	public override void B_SpecialPlayerKilled(PlayerMove specialPlayer, GameObject ball){
		s_SkeletonDie.PlaySound();
		if(goingForBall == specialPlayer) goingForBall = null;
		// Removal happens at once, so skeletons.Count reflects only living skeletons. The body is
		// destroyed later in ReplaceSkeleton.
		skeletons.Remove(specialPlayer);
		StartCoroutine(ReplaceSkeleton(specialPlayer));
	}

	public override void B_PlayerKilled (PlayerMove player, GameObject ball) {
		base.B_PlayerKilled(player, ball);
		if(player == devil){
			// Achievement 2 is granted when the devil dies while its full set of skeletons is
			// still alive.
			if(skeletons.Count == devilSkeletonAmount){
				GameManager.gameManager.challengeManager.SetChallengeAchievement(2, true, true);
			}
			StartCoroutine(KillAllSkeletons(ball.gameObject, 0f));
		}
	}

	IEnumerator KillAllSkeletons(GameObject ball, float wait){
		yield return new WaitForSeconds(wait);
		// The count is taken once and index 0 is always used. This relies on each Die call
		// removing that skeleton from the list, for example through B_SpecialPlayerKilled.
		int skeletonAmount = skeletons.Count;
		int i = 0;
		while(i < skeletonAmount){
			// When no ball is given (the round-end path), Die is called with null and the default
			// kill sound.
			if(ball){
				skeletons[0].playerShoot.Die(skeletons[0], ball.gameObject, true, PlayerMove.KillSound.NONE);
			}else{
				skeletons[0].playerShoot.Die(skeletons[0], null, true);
			}
			i++;
		}
	}

	public override void B_RoundEnded (PlayerMove winner) {
		StartCoroutine(KillAllSkeletons(null, 0.8f));
		if(winner && challengee.Contains(winner)){
			// A challengee's win adds one skeleton for the next round. For example, casual goes
			// from 1 to 2, and normal from 2 to 3 with the side-by-side layout.
			devilSkeletonAmount++;
		}
		StartCoroutine(SpawnStartSkeletons(false));
		base.B_RoundEnded(winner);
	}

	/// <summary>
	/// The first flag only adds a 2 second lead delay. Either way, this waits for the next round to
	/// start and then one more second before summoning.
	/// </summary>
	IEnumerator SpawnStartSkeletons(bool first){
		if(first){
			yield return new WaitForSeconds(2f);
		}
		while(!GameManager.gameManager.starting){
			yield return 0;
		}
		yield return new WaitForSeconds(1f);
		SpawnSkeletons();
	}

	public override void B_PlayerHit (PlayerMove player, BallScript ball) {
		base.B_PlayerHit(player, ball);
		if(player == devil){
			// Achievement 1 is granted when a challengee hits the devil with a ball curved more
			// than 0.3.
			if(challengee.Contains(ball.sender) && ball.curved > 0.3f){
				GameManager.gameManager.challengeManager.SetChallengeAchievement(1, true, true);
			}
			if(devil.semiStunned){
				// Hits from anyone other than a challengee, such as skeletons, can't stun the
				// devil. If it is already semi-stunned it is invulnerable until the end of the
				// frame; otherwise stunning is turned off and undone by SetNotStunned.
				if(!challengee.Contains(ball.sender)){
					devil.storyInvulnerable = true;
					StartCoroutine(SetNotStoryInvulnerable());
				}
			}else{
				if(!challengee.Contains(ball.sender)){
					devil.canBeStunned = false;
					StartCoroutine(SetNotStunned());
				}
			}
		}
	}

	public override void B_DestroyStunBall(BallScript ball){
		// The explosion sphere is set on the ground under the ball at scale 5. Earlier tweens are
		// cancelled first so they don't fight the new one.
		explodeSphere.transform.position = new Vector3(ball.transform.position.x, 0f, ball.transform.position.z);
		explodeSphere.transform.localScale = Vector3.one * 5f;
		LeanTween.cancel(explodeSphere);
		GameObject effect = GameObject.Instantiate(explodeEffectPrefab, explodeSphere.transform.position, Quaternion.identity) as GameObject;
		effect.transform.parent = transform;
		StartCoroutine(Explode(effect));
		base.B_DestroyStunBall(ball);
	}

	IEnumerator Explode(GameObject effect){
		s_FireballExplode.PlaySound();
		CameraScript.cameraScript.StartShake(0f, 3f);
		explodeSphere.SetActive(true);
		// The sphere springs out to devilBallRadius in 0.3 seconds, holds for 0.2, shrinks to 1 in
		// 0.2, and is hidden once the final 0.5 second wait ends.
		LeanTween.scale(explodeSphere, Vector3.one * devilBallRadius, 0.3f).setEase(LeanTweenType.easeSpring);
		effect.SetActive(true);
		yield return new WaitForSeconds(0.3f);
		yield return new WaitForSeconds(0.2f);
		LeanTween.scale(explodeSphere, Vector3.one * 1f, 0.2f).setEase(LeanTweenType.linear);
		yield return new WaitForSeconds(0.5f);
		explodeSphere.SetActive(false);
	}

	IEnumerator SetNotStoryInvulnerable(){
		yield return new WaitForEndOfFrame();
		devil.storyInvulnerable = false;
	}

	IEnumerator SetNotStunned(){
		yield return new WaitForEndOfFrame();
		// The stun is cleared at the end of the frame it was applied. Stunning is allowed again
		// 0.2 seconds later.
		devil.semiStunned = false;
		devil.stunnedStars.SetActive(false);
		yield return new WaitForSeconds(0.2f);
		devil.canBeStunned = true;
	}

	IEnumerator ReplaceSkeleton(PlayerMove skeleton){
		yield return new WaitForSeconds(5f);
		skeleton.DestroyPlayer();
		// A new wave is started only after the last skeleton is gone and no watcher is already
		// running, so several deaths can't start duplicate summons.
		if(skeletons.Count == 0 && !spawningSkeletons){
			StartCoroutine(SpawnSkeletonsWhenReady());
		}
	}

	public override void OnChallengeDestroy () {
		base.OnChallengeDestroy();
	}

	public override void OnChallengeOver () {
		base.OnChallengeOver();
		// This removes the single-player AI components that DuringStartTransaction added to the
		// first two characters.
		if(GameManager.gameManager.singlePlayer){
			Destroy(GameManager.gameManager.Characters[0].gameObject.GetComponent<AISingleplayer>());
			Destroy(GameManager.gameManager.Characters[1].gameObject.GetComponent<AISingleplayer>());
		}
	}
}
