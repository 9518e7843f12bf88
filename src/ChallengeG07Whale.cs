/*
 * Runs a boss fight against a whale on an oil rig, driven by one long coroutine (WhaleHandle) that
 * cycles the whale through emerging, chasing jumps, suction and blowhole shooting, then diving and
 * waiting for climbers to be killed. The whale is damaged only by crates it swallows while
 * sucking, or by ball hits once its damage passes 198. Every damage change goes through
 * SetHealthBar, which sets the difficulty caps that the spawn coroutines read. The whaleActive
 * flag and currentWhaleState are shared by all whale actions: each action checks both before
 * starting, sets whaleActive while it runs and clears it on finishing, and WhaleHandle polls
 * whaleActive to sequence the steps. Side coroutines spawn crates, climbing activists and
 * lightning until the challenge fails or the whale dies.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class ChallengeG07Whale : BaseChallenge {
	/// <summary>
	/// Damage taken so far, clamped to 0..maxHits by SetHealthBar; reaching maxHits starts the
	/// death sequence.
	/// </summary>
	public int hits = 0;
	int maxHits = 200;
	int maxActivists = 1;

	/// <summary>
	/// Seconds ListenForBoxes keeps pulling crates before suction ends on its own; set by
	/// SetChallengeDifficulty.
	/// </summary>
	float suctionTime = 5;
	int suctionTimes = 0;

	/// <summary>
	/// Shared with every whale action: an action starts only from the state its guard expects and
	/// returns the whale to Idle or InWater when done.
	/// </summary>
	public WhaleState currentWhaleState = WhaleState.InWater;
	public Jumptype currentJumptype = Jumptype.Random;
	int maxJumps = 3;

	/// <summary>
	/// Parallel to shotForwardList: the same index holds a fireball and its per-evaluation step, so
	/// both must be added and removed together.
	/// </summary>
	List<Transform> shotList = new List<Transform>();
	List<Vector3> shotForwardList = new List<Vector3>();

	/// <summary>
	/// Busy flag: true while any whale coroutine runs; WhaleHandle spins on it to wait for each
	/// step to finish.
	/// </summary>
	bool whaleActive = false;

	public GameObject ragdollPrefab;
	public GameObject ragdollNoColliderPrefab;
	public GameObject shootBallPrefab;

	public WhaleBossAnimator whaleBossAnimator;

	public WindMovement windMovement;

	public Transform whaleShadow;
	public Transform whaleMouth;
	public Transform whaleRoot;
	public Transform whaleHead;
	public Transform whaleShootingShadow;

	/// <summary>
	/// Target of every SuctionPlace jump; StartShootingIE also measures distance from it to decide
	/// whether to jump back first.
	/// </summary>
	Vector3 suctionPosition = new Vector3(3.092103f, 0, 4.877126f);

	public Projector whaleShadowProjector;

	public GameObject killTrigger;
	public GameObject mouthTrigger;
	public GameObject movePath;
	public GameObject throwBoxCube;

	public GameObject centerCap;
	public GameObject fire;
	public GameObject floorCollider;

	public GameObject c11DeathCam;

	bool challengePaused = false;
	/// <summary>
	/// Set once when all challengees are down; it stops the spawn coroutines and prevents a second
	/// fail sequence.
	/// </summary>
	bool failed = false;
	/// <summary>
	/// True once a crate is swallowed in the current suction; ends ListenForBoxes and the
	/// suction/attack loop in WhaleHandle.
	/// </summary>
	bool exploted = false;
	Level_OilRig oilrig;

	public Transform shootPosition;
	public ParticleSystem startBurst;

	/// <summary>
	/// Gate read by SpawnBoxes; WhaleHandle, DoWhaleAttack and StartShootingIE open and close it
	/// around attacks.
	/// </summary>
	bool canSpawnBoxes = true;
	public float shootSpeed = 3000f;
	Vector3 explosionPos = Vector3.zero;
	/// <summary>
	/// Damage per swallowed crate: starting from 0, six crates give 210, clamped to 200, which
	/// kills the whale.
	/// </summary>
	int tntDamage = 35;
	/// <summary>
	/// 1 or 2, passed to WhaleJumpTo as the speed code; anything else would give a 1-second scale.
	/// </summary>
	int whaleJumpSpeed = 1;
	/// <summary>
	/// Player targeted by the current chase jumps, also read by WhaleJumpToIE to make a
	/// single-player AI dodge; cleared after the chase.
	/// </summary>
	PlayerMove jumpPlayer;

	public override void DuringStartTransaction () {
		// Copies the unique outfit of character 9 into its first team outfit slot before the
		// captain is spawned with that character below.
		PlayerPublic.playerPublic.characters[9].teamClothes[0] = PlayerPublic.playerPublic.characters[9].uniqueClothes;

		base.DuringStartTransaction();
		(GameManager.gameManager.currentLevel as Level_OilRig).SetDay(false);

		// The captain is a story-only NPC: invulnerable, unpushable, without balls and removed
		// from AI, steered only by the AIMover target, which WhaleHandle later moves to
		// captainRunTo.
		captain = GameManager.gameManager.SpawnPlayer(7, true, 0, 9, 1).GetComponent<PlayerMove>();
		captain.transform.position = captainStart.position;
		captain.AIscript.currentStoryOverride = AIScript.StoryOverride.OVERRIDE;
		captain.canUseBalls = false;
		captain.canBePushed = false;
		captain.storyInvulnerable = true;
		captain.storyTriggerOff = true;
		captain.EnablePlayerMove();
		captain.canRunEverywere = true;

		captain.gameObject.AddComponent<AIMover>();
		captain.GetComponent<AIMover>().moveToPos = captainStart;
		captain.GetComponent<AIMover>().walk = false;
		captain.colorRing.SetActive(false);

		captain.RemoveFromAI();

		whaleBossAnimator.ForceSuction(false);
		windMovement.SetEnable(true);
		windMovement.direction = 0;
		// Material instance whose outline alpha FadeShaderRimTo animates during shooting.
		whaleMaterial = whaleBossAnimator.transform.GetChild(0).GetComponent<Renderer>().material;

		// In single player both character slots get the whale-specific AI component, and objective
		// 1 is reset to not archived.
		if(GameManager.gameManager.singlePlayer){
			GameManager.gameManager.Characters[0].gameObject.AddComponent<AISingleplayerWhale>();
			GameManager.gameManager.Characters[1].gameObject.AddComponent<AISingleplayerWhale>();
			objectives[1].archived = false;
		}
	}

	/// <summary>
	/// Casual difficulty makes jumps slower (speed 2 maps to 0.68 instead of 0.6 in WhaleJumpTo)
	/// and gives a longer suction window (7s instead of 5s).
	/// </summary>
	public override void SetChallengeDifficulty(BaseChallenge.ChallengeDifficulty d){
		// The base call runs first so that challengeDifficulty is set when the branch below reads
		// it.
		base.SetChallengeDifficulty(d);

		if(challengeDifficulty == ChallengeDifficulty.CASUAL){
			whaleJumpSpeed = 2;
			suctionTime = 7;
		}
		else{
			whaleJumpSpeed = 1;
			suctionTime = 5;
		}
	}

	public override void PlaceCharacters () {
		// Fixed start spots for the two challengees, set before the base placement runs.
		GameManager.gameManager.Characters[0].transform.position = new Vector3(-14.05f, 0, -7.76f);
		GameManager.gameManager.Characters[1].transform.position = new Vector3(-18.00f, 0, -5.26f);

		base.PlaceCharacters ();
	}

	public override void StartUp () {
		base.StartUp ();
		// Gives the animator a back reference so it can reach this challenge.
		whaleBossAnimator.challengeWhale = this;
		oilrig = GameManager.gameManager.currentLevel as Level_OilRig;

		GameManager.gameManager.roundEnded = false;

		// The three spawners run independently of WhaleHandle and stop themselves when failed or
		// whaleDead is set.
		StartCoroutine(SpawnBoxes());
		StartCoroutine(SpawnActivists());
		StartCoroutine(SpawnLightning());

		for(int k = 0; k < challengee.Count; k++){
			challengee[k].storyCanbePushedOff = false;
		}

		// Started by name, so it could be stopped with StopCoroutine using the same string.
		StartCoroutine("WhaleHandle");

		s_Inhale.PlaySound(0);
	}

	public enum Jumptype {
		Random,
		SuctionPlace,
		AfterPlayer
	}

	public enum WhaleState {
		InWater,
		Idle,
		Sucking,
		Shooting,
		Jumping
	}

	void Update(){
		// The shadow projector follows the head from 37 units above it, offset by a yawed local
		// vector, and widens with height: head y 14 gives size 16.5 + 2 = 18.5. During the 1.8 s
		// window that DieSequence opens, the shadow yaw follows the mouth instead of the body.
		if(whaleDead){
			if(whaleDeadShadow){
				whaleShadow.eulerAngles = new Vector3(90f, whaleMouth.transform.eulerAngles.y - 90, 0);
			}
			else{
				whaleShadow.eulerAngles = new Vector3(90f, whaleBossAnimator.transform.eulerAngles.y + 90, 0);
			}
			whaleShadow.transform.position = new Vector3(whaleHead.position.x, whaleHead.position.y + 37f, whaleHead.position.z) + Quaternion.Euler(new Vector3(0, whaleBossAnimator.transform.eulerAngles.y + 90, 0)) * new Vector3(-0.2f, 0, 2f);
			whaleShadowProjector.orthographicSize = 16.5f + whaleHead.position.y / 7f;
		}
		else{
			whaleShadow.eulerAngles = new Vector3(90f, whaleBossAnimator.transform.eulerAngles.y + 90, 0);
			whaleShadow.transform.position = new Vector3(whaleHead.position.x, whaleHead.position.y + 37f, whaleHead.position.z) + Quaternion.Euler(new Vector3(0, whaleBossAnimator.transform.eulerAngles.y + 90, 0)) * new Vector3(-0.2f, 0, 2f);
			whaleShadowProjector.orthographicSize = 16.5f + whaleHead.position.y / 7f;
		}
	}

	/// <summary>
	/// Ramps the wind direction from 0 toward -0.75 over two seconds. It is written after each
	/// yield, so the last value lands just short of -0.75.
	/// </summary>
	IEnumerator FadeInWindMovement(){
		float t = 0;
		while(t < 2){
			yield return 0;
			windMovement.direction = t / 2 * -0.75f;
			t+= Time.deltaTime;
		}
	}

	/// <summary>
	/// Master loop. After the intro (door, captain exit, dialog) it repeats forever: emerge, one
	/// attack, then suction attempts each followed by another attack until a crate is swallowed,
	/// then dive and wait up to 10 seconds for maxActivists climber kills.
	/// </summary>
	IEnumerator WhaleHandle(){

		yield return new WaitForSeconds(0.5f);
		GameManager.gameManager.currentLevel.OpenDoor();
		yield return new WaitForSeconds(0.5f);
		captain.GetComponent<AIMover>().moveToPos = captainRunTo;
		yield return new WaitForSeconds(0.2f);
		GameManager.gameManager.currentLevel.CloseDoor();

		StartCoroutine(FadeInWindMovement());

		yield return new WaitForSeconds(2.5f);

		yield return StartCoroutine(StartChallengeDialog(0));

		captain.DestroyPlayer();

		whaleActive = true;
		mouthTrigger.SetActive(true);

		// This first ListenForBoxes runs before any suction state exists; ending early or late,
		// its SetSuction(false, …) call changes nothing unless the whale is Sucking.
		StartCoroutine("ListenForBoxes");
		canSpawnBoxes = false;
		// Never reset, so after 1.5 s of total accumulated waiting across all cycles the box wait
		// below no longer delays suction.
		float wait = 0;
		while(true){
			//start
			WhaleJumpUp();

			while(whaleActive){
				yield return 0;
			}
			
			yield return StartCoroutine(DoWhaleAttack());
			
			while(!exploted){
				//pause till normal speed
				while(whaleActive){
					yield return 0;
				}

				// lastSpawn is a Time.time stamp, so this extra pause only applies while the last
				// crate spawn happened before the fourth second of play.
				if(lastSpawn < 4){
					yield return new WaitForSeconds(2);
				}

				//wait for boxes to form
					while(!IsObjectsNear() && wait < 1.5f){
						wait += 0.1f;
						yield return new WaitForSeconds(0.1f);
					}

				//suction
				canSpawnBoxes = false;
				// Does nothing unless the whale is Idle and not busy; the whaleActive loop then
				// waits through suction and its end coroutine.
				SetSuction (true, false);

				//pause till end
				while(whaleActive){
					yield return 0;
				}

				yield return StartCoroutine(DoWhaleAttack());
			}

			//is exploded
			canSpawnBoxes = true;

			WhaleJumpDown();

			while(whaleActive){
				yield return 0;
			}
			yield return new WaitForSeconds(2);
			canSpawnBoxes = false;
			// Counted down by B_SpecialPlayerKilled; the next emerge waits until that many
			// climbers die or 10 s pass.
			killPlayers = maxActivists;
			yield return new WaitForSeconds(2);
			float waitForUp = 0;
			while(waitForUp < 10 && killPlayers > 0){
				waitForUp += Time.deltaTime;
				yield return 0;
			}
		}
	}

	/// <summary>
	/// Picks one attack. With a 50% chance, or always after a challengee was eaten, the whale jumps
	/// to the suction spot and shoots. Otherwise it chases one living player for maxJumps jumps and
	/// returns to the suction spot. It returns only after the whale is idle.
	/// </summary>
	IEnumerator DoWhaleAttack(){
		yield return new WaitForSeconds(0.3f);
		if(!exploted){
			if(Random.Range(0, 2) == 0 || eatenAChallenger){
				WhaleJumpTo(whaleJumpSpeed, Jumptype.SuctionPlace, null, true);
				while(whaleActive){
					yield return 0;
				}
				s_PrepareShoot.PlaySound(0);
				yield return new WaitForSeconds(0.6f);
				StartShooting();
			}
			else{
				s_Attack.PlaySound(0);
				yield return new WaitForSeconds(1);
				// Falls back to the first challengee when GetRandomAlivePlayer returns null.
				jumpPlayer = GetRandomAlivePlayer();

				if(jumpPlayer == null){
					jumpPlayer = challengee[0];
				}

				for(int l = 0; l < maxJumps; l++){
					// Reopens crate spawning when two jumps remain: with maxJumps 3 that is the
					// second jump (l = 1), with 5 the fourth.
					if(maxJumps - l == 2){
						canSpawnBoxes = true;
					}

					WhaleJumpTo(whaleJumpSpeed, Jumptype.AfterPlayer, jumpPlayer);
					while(whaleActive){
						yield return 0;
					}
					yield return new WaitForSeconds(0.75f);
				}

				jumpPlayer = null;
				WhaleJumpTo(whaleJumpSpeed, Jumptype.SuctionPlace, null, true);
			}
		}

		while(whaleActive){
			yield return 0;
		}


		
	}

	/// <summary>
	/// Uses squared distance, so 300 is a radius of about 17.3 units; challengees in ragdoll state
	/// are ignored.
	/// </summary>
	public bool IsObjectsNear(){
		for(int i = 0; i < challengee.Count; i++){
			if(!challengee[i].ragdoll){
				if((challengee[i].transform.position - whaleBossAnimator.transform.position).sqrMagnitude < 300f){
					return true;
				}
			}
		}

		return false;
	}
	
	public void WhaleJumpUp(){
		// Emerging is allowed only from InWater; a second call while busy or already up does
		// nothing.
		if(!whaleActive && currentWhaleState == WhaleState.InWater){
			s_WhaleEmerge.PlaySound(0);
			StartCoroutine(WhaleJumpUpIE());
		}
	}

	public GameObject singleplayerAvoid;
	IEnumerator WhaleJumpUpIE(){
		whaleActive = true;

		float newRotation = 0;
		// A one-in-three chance of a -50..0 degree turn, otherwise 80..230 degrees. The whale's
		// position is orbited around the world origin by that angle and its yaw is turned by the
		// same amount, so it surfaces at a new spot around the rig.
		if(Random.Range(0, 3) == 0){
			newRotation = Random.Range(-50f, 0f);
		}
		else{
			newRotation = Random.Range(80f, 230f);
		}

		whaleBossAnimator.transform.position = Quaternion.Euler(0, newRotation, 0) * whaleBossAnimator.transform.position;
		whaleBossAnimator.transform.eulerAngles += new Vector3(0, newRotation, 0);

		singleplayerAvoid.SetActive(true);

		whaleBossAnimator.Suction(false);
		whaleBossAnimator.OnPlatform(true);
		movePath.SetActive(true);

		// The landing shake fires at 1.75 s, which matches the 0.75 + 1.25 s wait before the whale
		// counts as Idle.
		StartCoroutine(ShakeAfter(1.75f));
		yield return new WaitForSeconds(0.75f);
		GameManager.gameManager.slowMotionManager.SpartaSlowDown();
		yield return new WaitForSeconds(1.25f);
		currentWhaleState = WhaleState.Idle;
		exploted = false;
		whaleActive = false;

	}


	public void WhaleJumpDown(){
		// Diving is allowed only from Idle, so WhaleHandle must have finished the attack before
		// calling this.
		if(!whaleActive && currentWhaleState == WhaleState.Idle){
			StartCoroutine(WhaleJumpDownIE());
		}
	}

	IEnumerator WhaleJumpDownIE(){
		whaleActive = true;

		whaleBossAnimator.OnPlatform(false);

		yield return new WaitForSeconds(2);
		movePath.SetActive(false);
		singleplayerAvoid.SetActive(false);
		currentWhaleState = WhaleState.InWater;
		whaleActive = false;
	}

	/// <summary>
	/// Starts one jump and returns at once; WhaleJumpToIE clears whaleActive when it lands. Speed 1
	/// gives a 1.38 s jump (2.3 × 0.6), speed 2 gives 1.564 s (2.3 × 0.68). Callers that are not
	/// Idle, or whose whale is busy, are ignored after the speed is mapped.
	/// </summary>
	public void WhaleJumpTo(int speed, Jumptype jymptype, PlayerMove player, bool faseRotation = false){
		float speedInSeconds = 1;
		if(speed == 1){
			speedInSeconds = 0.6f;
		}
		else if(speed == 2){
			speedInSeconds = 0.68f;
		}
        if (currentWhaleState != WhaleState.Idle || whaleActive){ return;}


        s_WooshLong.PlaySound(0.1f);
		whaleActive = true;
		Vector3 target;

		if(jymptype == Jumptype.AfterPlayer){ //at the player
			// Leads the player by ten times its move direction vector, aiming where the player is
			// heading.
			target = player.transform.position + player.moveDirectionVector * 10f;
		}
		else if(jymptype == Jumptype.SuctionPlace){ //back to the place he sucks
			target = suctionPosition; 
		}
		else{ //where he is then jump but do not move
			target = whaleBossAnimator.transform.position;
		}

		currentJumptype = jymptype;
		currentWhaleState = WhaleState.Jumping;
		whaleBossAnimator.JumpAround(speed);

		// Random jumps turn the whale 15–35 degrees either way; forced jumps face about 210
		// degrees, the same heading StartShootingIE restores.
		float newRotation = whaleBossAnimator.transform.eulerAngles.y + Random.Range(15f, 35f) * (Random.Range(0, 2) == 0 ? -1 : 1);
		if(faseRotation){
			newRotation = 210 + Random.Range(-10f, 10f);
		}

		// Keeps the landing inside the rig. The target is pushed 2 along the new facing, pulled
		// back when it is more than 25 units from a point 20 ahead, then capped to 29 units from
		// the origin; dumbF shrinks both limits by 5 for one bearing band. Example: a 35-unit
		// target with dumbF 0 and a 45-degree angleBetween (angleChange 2.5) becomes 29 ×
		// normalized, minus 2.5, giving 26.5 units out.
		if(jymptype == Jumptype.AfterPlayer){
			float fullAngle = PriritixMath.FullAngleV3(target, new Vector3(0, 0, 1));

			float dumbF = 0;
			if(fullAngle < -32 && fullAngle > -82){
				dumbF = 5;
			}

			Vector3 newForward = Quaternion.Euler(new Vector3(0, newRotation, 0)) * new Vector3(0, 0, 1);
			float angleBetween = Vector3.Angle(newForward, target);

			if(angleBetween > 90){
				angleBetween = 180f - angleBetween;
			}

			float angleChange = angleBetween / 90 * 5f;

			target += newForward * 2;

			float postTargetMagnitude = (target - newForward * 20f).magnitude;
			if(postTargetMagnitude > 25 - dumbF){
				target += newForward * (postTargetMagnitude - (25 - dumbF));
				target -= target.normalized * angleChange;
			}

			if(target.magnitude > 29 - dumbF){
				target = target.normalized * (29 - dumbF);
				target -= target.normalized * angleChange;
			}
		}

        // The middle control point sits 75% of the way to the target, so the easeInOutCubic path
        // covers most of the distance early.
        Vector3 middle = Vector3.Lerp(whaleBossAnimator.transform.position, target, 0.75f);

        Vector3[] path = new Vector3[3];

        path[0] = whaleBossAnimator.transform.position;
        path[1] = middle + new Vector3(0, 0, 0);
        path[2] = target;

        iTween.MoveTo(whaleBossAnimator.gameObject, iTween.Hash("path", path, "time", 2.3f * speedInSeconds, "easetype", iTween.EaseType.easeInOutCubic));

		iTween.RotateTo(whaleBossAnimator.gameObject, iTween.Hash("y", newRotation, "time", 2.3f * speedInSeconds, "easetype", iTween.EaseType.easeInOutCubic));

		// The landing impact is timed 0.15 s before the tween ends, which puts the 0.1 s
		// kill-trigger pulse in the last quarter second of the jump.
		StartCoroutine(ShakeAfter((2.3f * speedInSeconds) - 0.15f));
		StartCoroutine(WhaleJumpToIE(2.3f * speedInSeconds));

	}

	/// <summary>
	/// Half a second before landing, a single-player chase target is told to dodge away from the
	/// whale root; the whale becomes Idle exactly at the end of the tween time.
	/// </summary>
	IEnumerator WhaleJumpToIE(float wait){
		float dodgeTime = 0.5f;
		yield return new WaitForSeconds((wait - dodgeTime));

		if(GameManager.gameManager.singlePlayer && jumpPlayer){
			Vector3 dodgeDirection = jumpPlayer.transform.position - whaleRoot.transform.position;
			jumpPlayer.AIscript.DodgeDirection(new Vector2(dodgeDirection.x, dodgeDirection.z));
		}

		yield return new WaitForSeconds(dodgeTime);

		currentWhaleState = WhaleState.Idle;
		whaleActive = false;
	}

	/// <summary>
	/// Runs one suction window. Each frame, every unbroken crate within a flat radius of 10 of the
	/// mouth is swallowed; crates closer than about 14.1, 17.3 and 22.4 units are pulled in at 3, 2
	/// and 1 units per second. Pausing the challenge restarts the window. A swallow adds tntDamage
	/// and ends the loop; either way the suction is switched off with the result.
	/// </summary>
	IEnumerator ListenForBoxes(){
		exploted = false;
		float distance = -1;
		float f = 0;
		while(f < suctionTime){ //while sucking
			for(int i = 0; i < Box.boxes.Count; i++){
				Vector3 dirToMouth = whaleMouth.position - Box.boxes[i].transform.position;
				dirToMouth.y = 0;
				distance = dirToMouth.sqrMagnitude;
				if(!Box.boxes[i].broken){
					if(distance < 10 * 10){
						mouthTrigger.SetActive(false);
						StartCoroutine(EatCrate(Box.boxes[i]));
						s_Gulp.PlaySound(0);
						exploted = true;
						// This wait sits inside the crate loop, so the pull on the remaining
						// crates stops for 0.4 s after each swallow.
						yield return new WaitForSeconds(0.4f);
						CameraScript.cameraScript.StartShake(0.01f, 4);
					}
					else if(distance < 200f){
						Box.boxes[i].transform.position += dirToMouth.normalized * 3f * Time.deltaTime;
					}
					else if(distance < 300f){
						Box.boxes[i].transform.position += dirToMouth.normalized * 2f * Time.deltaTime;
					}
					else if(distance < 500f){
						Box.boxes[i].transform.position += dirToMouth.normalized * 1f * Time.deltaTime;
					}
				}
			}

			if(exploted){
				hits += tntDamage;
				SetHealthBar();
				s_Hurt.PlaySound(0.2f);
				break;

			}

			if(challengePaused){
				f = 0;
			}

			yield return 0;
			f += Time.deltaTime;
		}

		suctionAICollider.SetActive(false);
		SetSuction(false, exploted);
	}
	
	public GameObject suckInObj;

	/// <summary>
	/// Landing impact: kill trigger on 0.1 s before the shake, off 0.1 s after. Crates within a
	/// flat radius of about 13 take damage 2, and those out to about 16.7 are pushed outward.
	/// </summary>
	IEnumerator ShakeAfter(float time){
		yield return new WaitForSeconds(time - 0.1f);
		killTrigger.SetActive(true);
		yield return new WaitForSeconds(0.1f);
		s_Bump.PlaySound(0);
		CameraScript.cameraScript.StartShake(0.01f, 4);

		for(int i = 0; i < Box.boxes.Count; i++){
			Vector3 distance = Box.boxes[i].transform.position - whaleRoot.position;
			distance.y = 0;
			if(distance.sqrMagnitude < 170f){
				Box.boxes[i].TakeDamage(new Vector3(0, 1, 0), 2, false);
			}
			else if(distance.sqrMagnitude < 280f){
				Box.boxes[i].Push(distance, distance.normalized, 0.5f);
			}

		}



		yield return new WaitForSeconds(0.1f);
		killTrigger.SetActive(false);
	}
	public GameObject shootingWallCollider;

	/// <summary>
	/// Start is accepted only from Idle and not busy; stop only from Sucking, and explode picks the
	/// end that spawns activists. Calls in any other state are ignored.
	/// </summary>
	public void SetSuction(bool set, bool explode){
		if(set){
			if(!whaleActive && currentWhaleState == WhaleState.Idle){
				suctionTimes++;
				StartCoroutine(WhaleStartSuction());
			}
		}
		else{
			if(currentWhaleState == WhaleState.Sucking){
				if(explode){
					StartCoroutine(WhaleStopSuctionExplode());
				}
				else{
					StartCoroutine(WhaleStopSuction());
				}
			}
		}
	}
	public GameObject suctionAICollider;
	/// <summary>
	/// Leaves whaleActive true until WhaleStopSuction or WhaleStopSuctionExplode clears it, so
	/// WhaleHandle waits through the whole suction.
	/// </summary>
	IEnumerator WhaleStartSuction(){
		currentWhaleState = WhaleState.Sucking;
		suctionAICollider.SetActive(true);
		s_Inhale.PlaySound(0);
		
		whaleActive = true;
		whaleBossAnimator.Suction(true);
		whaleBossAnimator.ShowJaw();

		yield return new WaitForSeconds(0.1f);

		windMovement.SetEnable(true);
		mouthTrigger.SetActive(true);
		StartCoroutine("ListenForBoxes");
	}

	/// <summary>
	/// The inhale sound and the Idle state are held back 0.6 s after the animator stops sucking.
	/// </summary>
	IEnumerator WhaleStopSuction(){
		windMovement.SetEnable(false);
		mouthTrigger.SetActive(false);
		whaleBossAnimator.Suction(false);
		yield return new WaitForSeconds(0.6f);
		s_Inhale.StopSound();
		currentWhaleState = WhaleState.Idle;
		whaleActive = false;
	}

	/// <summary>
	/// Swallowing a crate spawns climbers: up to Clamp(maxActivists - 1, 1, 10) attempts capped by
	/// maxActivists, one spawn with no cap check, and one more capped attempt 0.5 s later. With
	/// maxActivists 1 and none alive, that is one capped spawn plus the unconditional one, giving
	/// two climbers.
	/// </summary>
	IEnumerator WhaleStopSuctionExplode(){
		swalloedBoxes++;
		s_Inhale.StopSound();
		windMovement.SetEnable(false);
		mouthTrigger.SetActive(false);
		whaleBossAnimator.Explode();
		whaleBossAnimator.HideJaw();

		for(int j = 0; j < Mathf.Clamp(maxActivists - 1, 1, 10); j++){
			if(activists.Count < maxActivists){
				SpawnActivist();
			}
		}

		SpawnActivist();

		yield return new WaitForSeconds(0.5f);
		if(activists.Count < maxActivists){
			SpawnActivist();
		}

		currentWhaleState = WhaleState.Idle;
		whaleActive = false;
	}

	void StartShooting(){
		// Shooting starts only from Idle and not busy; the shot counter restarts for WhaleShoot.
		if(!whaleActive && currentWhaleState == WhaleState.Idle){
			shots = 0;
			s_WooshQuick.PlaySound(0);
			s_InhaleToShoot.PlaySound(1.8f);
			StartCoroutine(StartShootingIE());
		}
	}
	/// <summary>
	/// Fades the outline alpha linearly to the given value over 0.5 s and then sets it exactly,
	/// since the loop can stop short of the end.
	/// </summary>
	IEnumerator FadeShaderRimTo(float to){
		Color startColor = whaleMaterial.GetColor("_OutlineColor");
		float from = startColor.a;
		float t = 0;
		while(t < 0.5f){
			startColor.a = Mathf.Lerp(from, to, t / 0.5f);
			whaleMaterial.SetColor("_OutlineColor", startColor);

			yield return 0;
			t+= Time.deltaTime;
		}

		startColor.a = to;
		whaleMaterial.SetColor("_OutlineColor", startColor);
	}

	/// <summary>
	/// Shooting phase, about 7.4 s after arriving. If the whale is more than 1 unit from the
	/// suction spot, it first jumps back (the state is forced to Idle so WhaleJumpTo's guard
	/// accepts the call). It then moves to a fixed firing spot, enables the wall collider and
	/// blowhole, aims, fires, returns and restores the outline and the normal shadow.
	/// </summary>
	IEnumerator StartShootingIE(){
		if((whaleBossAnimator.transform.position - suctionPosition).sqrMagnitude > 1){
			currentWhaleState = WhaleState.Idle;
			WhaleJumpTo(whaleJumpSpeed, Jumptype.SuctionPlace, null, true);
			

			while(whaleActive){
				yield return 0;
			}
			currentWhaleState = WhaleState.Shooting;
		}



		iTween.MoveTo(whaleBossAnimator.gameObject, iTween.Hash("position", new Vector3(6.5f, 0, 13f), "time", 0.5f, "easetype", iTween.EaseType.easeInOutQuad));

		whaleActive = true;
		currentWhaleState = WhaleState.Shooting;

		shootingWallCollider.SetActive(true);

		whaleBossAnimator.FireBlowHole(true);

		StartCoroutine(WhaleAimAtPlayer());

		StartCoroutine(FadeShaderRimTo(0));

		yield return new WaitForSeconds(0.7f);
		whaleShootingShadow.gameObject.SetActive(true);
		whaleShadowProjector.gameObject.SetActive(false);

		yield return new WaitForSeconds(0.15f);
		CameraScript.cameraScript.StartShake(0.1f, 1);
		yield return new WaitForSeconds(0.45f);

		canSpawnBoxes = true;

		yield return new WaitForSeconds(4f);
		if(s_InhaleToShoot.GetComponent<AudioSource>().isPlaying)
			s_InhaleToShoot.StopSound();

		whaleBossAnimator.FireBlowHole(false);

		shootingWallCollider.SetActive(false);

		iTween.MoveTo(whaleBossAnimator.gameObject, iTween.Hash("position", new Vector3(suctionPosition.x, 0, suctionPosition.z), "time", 0.5f, "easetype", iTween.EaseType.easeInOutQuad));

		iTween.RotateTo(whaleBossAnimator.gameObject, iTween.Hash("y", 210 + Random.Range(-10f, 10f), "time", 0.6f, "easetype", iTween.EaseType.easeInOutQuad));

		// Returns the outline alpha to the value it had before the fade to 0.
		StartCoroutine(FadeShaderRimTo(0.3529412f));
		yield return new WaitForSeconds(0.8f);
		whaleShootingShadow.gameObject.SetActive(false);
		whaleShadowProjector.gameObject.SetActive(true);

		yield return new WaitForSeconds(0.7f);

		currentWhaleState = WhaleState.Idle;
		whaleActive = false;
	}

	/// <summary>
	/// Called through EvaluateChallenge. The first part fails the challenge once canDie is set and
	/// no challengee is standing: hasAlivePlayer stays true only when every challengee is a
	/// ragdoll. The second part advances each fireball by its stored step and retires it beyond
	/// about 28.3 units from the origin.
	/// </summary>
	void Evaluate(){
		if(canDie && challengee.Count > 0 && !failed){
			bool hasAlivePlayer = true;

			for(int i = 0; i < challengee.Count; i++){
				if(!challengee[i].ragdoll){
					hasAlivePlayer = false;
				}
			}

			if(hasAlivePlayer){
				StartCoroutine(DescaleColorIndicator());
				failed = true;
				StartCoroutine("FailChallenge");
			}
		}

		for(int i = 0; i < shotList.Count; i++){
			shotList[i].position += shotForwardList[i];
			shotList[i].GetComponentInChildren<PathAvoid>().UpdateSphereRadius();
			if(shotList[i].position.sqrMagnitude > 800f){
				StartCoroutine(DestroyShot(shotList[i].gameObject));
			}
		}
	}

	/// <summary>
	/// Retires a fireball. Its fire particle is reparented here with emission off, so the trail can
	/// fade for 0.4 s after the ball itself is destroyed. The list entries are removed at the same
	/// index to keep the parallel lists aligned.
	/// </summary>
	IEnumerator DestroyShot(GameObject obj){
		BallManager.ballManager.SpawnHitParticle(obj.transform.position * 0.9f, obj.transform.position);
		obj.GetComponent<SphereCollider>().enabled = false;
		GameObject fire = obj.GetComponent<FireBall>().fire.gameObject;
		fire.transform.parent = transform;
		fire.GetComponent<ParticleSystem>().enableEmission = false;

		if(shotList.Contains(obj.transform)){
			int index = shotList.IndexOf(obj.transform);
			shotList.RemoveAt(index);
			shotForwardList.RemoveAt(index);
		}

		iTween.ScaleTo(obj, Vector3.zero, 0.2f);
		yield return new WaitForSeconds(0.2f);
		Destroy(obj);
		yield return new WaitForSeconds(0.4f);
		Destroy(fire);
	}

	/// <summary>
	/// Focuses the camera on the last dead player in slow motion before reporting failure.
	/// </summary>
	IEnumerator FailChallenge(){
		CameraScript.cameraScript.FocusOnTarget(GameManager.gameManager.lastDead);
		GameManager.gameManager.slowMotionManager.HighlightSlowdown();
		yield return new WaitForSeconds(3.15f);
		EndChallenge(false);
	}

	/// <summary>
	/// Drops a lightning hazard at a random angle every 4–8 s, but only after SetHealthBar has
	/// turned lightningOn (damage above 100).
	/// </summary>
	IEnumerator SpawnLightning(){
		while(true){
			if(lightningOn){
				GameObject ligth = GameManager.gameManager.InstantiatePlayerHazard(Random.Range(0f, 360f), 1, challengee[0], false, true);
				ligth.transform.GetChild(0).GetComponent<PlayerEvent_Ligthning>().crossHairObj.GetComponent<Renderer>().material.color = PlayerPublic.playerPublic.clothesColorTeam[2];
				ligth.transform.GetChild(0).GetComponent<PlayerEvent_Ligthning>().RemoveSender();

			}
			yield return new WaitForSeconds(Random.Range(4f, 8f));
			if(failed || whaleDead){
				break;
			}
		}
	}

	/// <summary>
	/// After a 16 s grace period, tops climbers up to maxActivists, at most one per fixed step,
	/// until failure or the whale's death.
	/// </summary>
	IEnumerator SpawnActivists(){
		yield return new WaitForSeconds(16f);
		while(true){
			if(activists.Count < maxActivists){
				SpawnActivist();
				yield return 0;
			}
			if(failed || whaleDead){
				break;
			}
			yield return new WaitForFixedUpdate();
		}
	}




	/// <summary>
	/// Picks one of three fixed face values with equal chance; SpawnActivist passes it to
	/// SpawnPlayer and checks for the 15 case.
	/// </summary>
	int RandomActivistFace(){
		int r = Random.Range(0, 3);
		if(r == 0){
			return 12;
		}
		else if(r == 1){
			return 15;
		}
		else{
			return 56;
		}
	}

	public List<PlayerMove> activists = new List<PlayerMove>();

	/// <summary>
	/// Climbers spawn 20 units below and 30 out from the origin at a random bearing of 125 to 269
	/// degrees, facing inward; casual difficulty passes 23 where other difficulties pass 9.
	/// </summary>
	void SpawnActivist(){
		if(failed || whaleDead){
			return;
		}

		GameObject newActivist;
		int face = RandomActivistFace();
		newActivist = GameManager.gameManager.SpawnPlayer(7, true, 1, face, challengeDifficulty == ChallengeDifficulty.CASUAL ? 23 : 9);
		PlayerMove playMove;

		// 150..294 minus 25 gives the 125..269 degree bearing described above.
		var dirFromCenter = Random.Range(150, 295) - 25;
		var pos = Quaternion.Euler(new Vector3(0, dirFromCenter, 0)) * new Vector3(0f, -20, 30);
		newActivist.transform.position = pos;
		newActivist.transform.eulerAngles = new Vector3(0, dirFromCenter + 180, 0);
		playMove = newActivist.GetComponent<PlayerMove>();
		playMove.canBePushed = false;
		playMove.playerShoot.catchBall = false;
		playMove.shadow.GetComponent<Renderer>().enabled = false;
		playMove.colorRing.SetActive(false);

		if(face == 15){
			playMove.animatorObj.GetComponent<Animator>().SetLayerWeight(4, 0.75f);
		}

		float enemyGraphicSpeed = 0.5f;

		bool hasBall = false;
		// Starts with spawnedBalls equal to maxBalls (1), so balls can appear only after
		// SetHealthBar raises maxBalls; each spawn then has a one-in-five chance.
		if(spawnedBalls < maxBalls && Random.Range(0, 5) == 0){
			hasBall = true;
		}
		StartCoroutine(ActivistCrawlUp(newActivist, hasBall));

		playMove.SetSpecialPlayer(true, 1, enemyGraphicSpeed);

		activists.Add(playMove);
		newActivist.transform.parent = base.transform;
	}

	/// <summary>
	/// Timeline: the climb animation starts at 0 s, the body rises from y -20 to 0 between 0.5 s
	/// and 4 s, it becomes pushable at 3.5 s, and it takes control, shadow and ring at 4 s.
	/// </summary>
	IEnumerator ActivistCrawlUp(GameObject activistInstance, bool withBall){
		PlayerMove activistPlayerMove = activistInstance.GetComponent<PlayerMove>();
		if(withBall){
			spawnedBalls++;
			activistPlayerMove.playerShoot.hasBall = true;
			activistPlayerMove.colorRing.GetComponent<Renderer>().material.mainTexture = GameManager.gameManager.playerCircleFull;
			activistPlayerMove.playerShoot.graphics.SetActive(true);
			activistPlayerMove.playerShoot.graphics.GetComponent<BallFollow>().enabled = true;
		}

		activistPlayerMove.playerAnimator.CrawlingUp(true);
		yield return new WaitForSeconds(0.5f);

		iTween.MoveTo(activistInstance, iTween.Hash("y", 0, "time", 3.5f, "easetype", iTween.EaseType.linear));

		yield return new WaitForSeconds(1.5f);

		yield return new WaitForSeconds(1.5f);
		activistPlayerMove.canBePushed = true;
		yield return new WaitForSeconds(0.5f);
		activistPlayerMove.playerAnimator.CrawlingUp(false);
		activistPlayerMove.EnablePlayerMove();
		activistPlayerMove.shadow.GetComponent<Renderer>().enabled = true;
		activistPlayerMove.colorRing.SetActive(true);

		iTween.ScaleFrom(activistPlayerMove.colorRing, new Vector3(0.1f, 0.1f, 0.1f), 1f);
	}

	/// <summary>
	/// Drops the dead climber from the count after 1–5 s so SpawnActivists can refill, and destroys
	/// the body 7 s after the call.
	/// </summary>
	IEnumerator ReplaceActivist(PlayerMove activist){
		float waitTime = Random.Range(1f, 5f);
		yield return new WaitForSeconds(waitTime);
		activists.Remove(activist);
		yield return new WaitForSeconds(7f - waitTime);
		activist.DestroyPlayer ();
	}

	/// <summary>
	/// First crate at 2.2 s, then every 7.5 s while the gate is open and fewer than three crates
	/// exist; the gate and the count are rechecked every 0.5 s.
	/// </summary>
	IEnumerator SpawnBoxes(){
		yield return new WaitForSeconds(2.2f);
		oilrig.SpawnCrate(GetBoxPosition(0), true, false);
		yield return new WaitForSeconds(7.5f);
		while(true){
			if(canSpawnBoxes){
				if(Box.boxes.Count < 3){
					oilrig.SpawnCrate(GetBoxPosition(0), true, false);
					lastSpawn = Time.time;
					yield return new WaitForSeconds(7.5f);
				}
			}
			yield return new WaitForSeconds(0.5f);
			if(failed || whaleDead){
				break;
			}
		}
	}

	/// <summary>
	/// Chooses a random point inside the throwBoxCube footprint, using its x and y scale as
	/// extents. If the point lies within 10 units of an existing crate, it retries recursively up
	/// to 10 more times and then keeps the last point even if it still overlaps.
	/// </summary>
	Vector3 GetBoxPosition(int check){
		bool o = false;

		Vector3 boxPos = throwBoxCube.transform.position + Quaternion.Euler(new Vector3(0, throwBoxCube.transform.eulerAngles.y, 0)) * new Vector3(throwBoxCube.transform.localScale.x * Random.Range(-0.5f, 0.5f), 0, throwBoxCube.transform.localScale.y * Random.Range(-0.5f, 0.5f));
		for(int i = 0; i < Box.boxes.Count; i++){
			if((boxPos - Box.boxes[i].transform.position).sqrMagnitude < 100){
				o = true;
			}
		}

		if(o && check < 10){
			boxPos = GetBoxPosition(check + 1);
		}

		return boxPos;
	}

	int swalloedBoxes = 0;
	int shots = 0;
	int killPlayers = 0;

	/// <summary>
	/// A kill within 0.25 s of a crate explosion and within about 7.4 units of it counts as an
	/// explosion kill. Achievement 0 needs one such kill in single player and two in co-op. Any
	/// kill outside the window resets the count.
	/// </summary>
	public override void B_SpecialPlayerKilled(PlayerMove specialPlayer, GameObject ball){
		killPlayers--;
		StartCoroutine(ReplaceActivist(specialPlayer));

		if(Time.time < lastExplosion + 0.25f){
			if((specialPlayer.transform.position - explosionPos).sqrMagnitude < 55f){
				explosionKills++;
			}

			if(GameManager.gameManager.singlePlayer){
				if(explosionKills > 0){
					GameManager.gameManager.challengeManager.SetChallengeAchievement(0, true);
				}
			}
			else{
				if(explosionKills > 1){
					GameManager.gameManager.challengeManager.SetChallengeAchievement(0, true);
				}
			}
		}
		else{
			explosionKills = 0;
		}
	}

	float lastSpawn = 0;
	float lastExplosion = 0;
	int explosionKills = 0;

	bool lightningOn = false;
	public override void B_PlayerPushAndKill(PlayerMove player){
		// Achievement 2 is granted when a challengee is push-killed while the whale is mid-jump;
		// in single player only the human-controlled player counts.
		if(currentWhaleState == WhaleState.Jumping && challengee.Contains(player)){
			if(GameManager.gameManager.singlePlayer && player == GameManager.gameManager.singlePlayerPlayer){
				GameManager.gameManager.challengeManager.SetChallengeAchievement(2);
			}
			else if(!GameManager.gameManager.singlePlayer){
				GameManager.gameManager.challengeManager.SetChallengeAchievement(2);
			}
		}

		base.B_PlayerPushAndKill(player);
	}

	public override void B_BoxExplote(Vector3 position){
		lastExplosion = Time.time;
		explosionPos = position;
		base.B_BoxExplote(position);

	}

	/// <summary>
	/// Each challengee is recorded once in deadPlayers. If a teammate is still standing and
	/// difficulty is not ALLSTAR, the body is watched so it can hang on the rig edge for revival;
	/// otherwise it may fall.
	/// </summary>
	public override void B_PlayerKilled(PlayerMove player, GameObject ball){		
		if(challengee.Contains(player) && !deadPlayers.Contains(player)){
			deadPlayers.Add(player);
			if(GetRandomAlivePlayer() != null && GameManager.gameManager.storyDifficulty != BaseChallenge.ChallengeDifficulty.ALLSTAR){
				StartCoroutine(CheckRagdollPosition(player));
			}
			else{
				player.storyAllowedToFallDown = true;
			}
		}

		base.B_PlayerKilled(player, ball);
	}
		
	public GameObject colorIndicator;
	/// <summary>
	/// Polls the pelvis every 0.1 s plus one frame; once it passes about 28.3 units from the origin
	/// it hands off to LockRagdollToEdge and stops.
	/// </summary>
	IEnumerator CheckRagdollPosition(PlayerMove player){
		Transform ragdolPelvis = player.ragdollBase;
		while(player.ragdoll){
			if(ragdolPelvis){
				if(ragdolPelvis.position.sqrMagnitude > 800f){ //fall to edge
					StartCoroutine(LockRagdollToEdge(player));
					break;
				}
			}
			yield return new WaitForSeconds(0.1f);
			yield return 0;
		}
	}

	/// <summary>
	/// Pins the pelvis at radius 30, y -1, in the direction it fell, and shows the player hanging
	/// off the rig facing inward. After 6 s on the edge the colour indicator pops up above it. When
	/// the player stops being a ragdoll the indicator shrinks and rendering and follow settings are
	/// restored.
	/// </summary>
	IEnumerator LockRagdollToEdge(PlayerMove player){
        player.s_Fall.StopSound();
		Transform ragdolPelvis = player.ragdollBase;
		
		Vector3 attatchPos = ragdolPelvis.position;
		attatchPos.y = 0;
		attatchPos = attatchPos.normalized * 30f;
		attatchPos.y = -1;
		ragdolPelvis.position = attatchPos;
		player.animatorObj.GetComponent<PlayerVisuals>().SetRender(true);
		player.playerAnimator.Stunned(false);
		player.transform.forward = -attatchPos;
		player.playerAnimator.ShotOffOilrig(true);
		player.ragdollObj.GetComponent<PlayerVisuals>().SetRender(false);

		player.transform.position = new Vector3(player.ragdollSpline.position.x, player.transform.position.y, player.ragdollSpline.position.z);
		player.storyReviceFollowTransform = true;
		float timeOnTheEdge = Time.time; 
		bool enabled = false;
		colorIndicator.transform.position = attatchPos + new Vector3(0, 3f, 0);
		while(player.ragdoll){
			if(!enabled && Time.time > timeOnTheEdge + 6){
				enabled = true;
				colorIndicator.transform.localScale = Vector3.one * 0.1f;
				colorIndicator.SetActive(true);
				LeanTween.scale(colorIndicator, Vector3.one * 3.6f, 0.3f).setEase(LeanTweenType.easeSpring);
			}
			ragdolPelvis.position = attatchPos;
			yield return 0;
		}
		StartCoroutine(DescaleColorIndicator());
		player.ragdollObj.GetComponent<PlayerVisuals>().SetRender(true);
		player.storyReviceFollowTransform = false;
	}

	IEnumerator DescaleColorIndicator(){
		// Cancels a running pop-in tween so the shrink is not overridden.
		LeanTween.cancel(colorIndicator);
		LeanTween.scale(colorIndicator, Vector3.one * 0.1f, 0.3f).setEase(LeanTweenType.easeOutExpo);
		yield return new WaitForSeconds(0.3f);
		colorIndicator.SetActive(false);
	}

	public override void B_PlayerRevived(PlayerMove player){
		if(challengee.Contains(player) && deadPlayers.Contains(player)){
			deadPlayers.Remove(player);
		}

		base.B_PlayerRevived(player);
	}

	int maxBalls = 1;
	int spawnedBalls = 1;

	/// <summary>
	/// Ignored once the whale is at full damage. A ball from a challengee adds 2 damage only when
	/// damage is already above 198, so ball hits can finish the whale but not wear it down earlier;
	/// every challengee hit refreshes the bar and shakes the camera.
	/// </summary>
	public override void B_Hit(BallScript ball, GameObject obj){
		if(hits == maxHits){
			return;
		}

		if(challengee.Contains(ball.sender)){
			if(hits > 198){
				hits+=2;
			}
			SetHealthBar();
			CameraScript.cameraScript.StartShake(0.2f, 1);
		}
	}

	/// <summary>
	/// Clamps damage and raises the caps in bands above 35, 100 and 150. For example, 120 damage
	/// outside casual gives maxActivists 3, maxJumps 4 and lightning, and leaves maxBalls as it
	/// was. The progress value is shifted down by 0.001 so that full damage reads just under 1. The
	/// health bar shows the remainder: 70 damage shows 65. Reaching maxHits starts DieSequence
	/// once.
	/// </summary>
	void SetHealthBar(){
		hits = Mathf.Clamp(hits, 0, maxHits);
		if(hits > 150){
			if(challengeDifficulty == ChallengeDifficulty.CASUAL){
				maxBalls = 2;
				maxActivists = 2;
				maxJumps = 3;
			}
			else{
				maxBalls = 3;
				maxActivists = 4;
				maxJumps = 5;
			}
		}
		else if(hits > 100){
			if(challengeDifficulty == ChallengeDifficulty.CASUAL){
				maxBalls = 2;
				maxActivists = 2;
				maxJumps = 3;
			}
			else{
				maxActivists = 3;
				maxJumps = 4;
			}
			lightningOn = true;
		}
		else if(hits > 35){
			if(challengeDifficulty == ChallengeDifficulty.CASUAL){
				maxBalls = 1;
				maxActivists = 1;
				maxJumps = 3;
			}
			else{
				maxBalls = 2;
				maxActivists = 2;
				maxJumps = 3;
			}
		}
		SetProgress((float)hits / (float)maxHits - 0.001f);
		GameManager.gameManager.challengeManager.SetHealthBar(100f - ((float)hits / (float)maxHits * 100f));

		if(hits >= maxHits && !whaleDead){
			whaleDead = true;
			StartCoroutine("DieSequence");
		}

	}

	Material whaleMaterial;
	bool whaleDead = false;
	bool whaleDeadShadow = false;

	/// <summary>
	/// Death timeline: climbers stop and celebrate, challengees become invulnerable, the shadow
	/// follows the mouth from 0.9 s to 2.7 s, and at 3.1 s the level's cap is swapped for a physics
	/// copy that is launched with force and spin while fire starts. The floor collider follows 1 s
	/// later, and after 5 more seconds invulnerability ends and the challenge is won.
	/// </summary>
	IEnumerator DieSequence(){
		s_Hurt.StopSound();
		s_WhaleEmerge.PlaySound(0);
		for(int i = 0; i < activists.Count; i++){
			if(activists[i]){
				activists[i].AIscript.forceAIMindset = AIScript.AIMindset.StandStill;
				activists[i].animatorObj.GetComponent<BaseAnimator>().StartCelebrate(3, 0.4f);
			}
		}

		for(int i = 0; i < challengee.Count; i++){
			challengee[i].storyInvulnerable = true;
		}

		whaleBossAnimator.Die();
		yield return new WaitForSeconds(0.9f);
		whaleDeadShadow = true;
		yield return new WaitForSeconds(1.8f);
		whaleDeadShadow = false;
		yield return new WaitForSeconds(0.4f);

		(GameManager.gameManager.currentLevel as Level_OilRig).centerCap.SetActive(false);
		centerCap.SetActive(true);
		centerCap.GetComponent<Rigidbody>().isKinematic = false;
		centerCap.GetComponent<Rigidbody>().AddForce(new Vector3(80, 500, 60));
		centerCap.GetComponent<Rigidbody>().AddTorque(new Vector3(26, 4.8f, 3.8f), ForceMode.Impulse);
		centerCap.GetComponent<Rigidbody>().maxAngularVelocity = 999999f;
		fire.SetActive(true);
		CameraScript.cameraScript.StartShake(0, 3);
		s_DeathSequenceEnd.PlaySound(0);
		yield return new WaitForSeconds(1f);
		floorCollider.SetActive(true);

		yield return new WaitForSeconds(5);

		for(int i = 0; i < challengee.Count; i++){
			challengee[i].storyInvulnerable = false;
		}

		EndChallenge(true);
	}

	/// <summary>
	/// Fires one fireball along the whale's flattened facing; after the first two shots it starts a
	/// new aim at a random living player.
	/// </summary>
	public void WhaleShoot(){
		shots++;
		Vector3 dir = whaleBossAnimator.transform.forward;
		dir.y = 0;
		Shoot(shootPosition.position, dir);
		s_InhaleToShoot.PlaySound(0.4f);
		if(shots < 3){
			StartCoroutine(WhaleAimAtPlayer());
		}
	}

	/// <summary>
	/// Waits 0.5 s, picks a target, then for 0.6 s turns the whale 1% of the way toward it each
	/// fixed step, keeping the shooting shadow's yaw matched.
	/// </summary>
	IEnumerator WhaleAimAtPlayer(){
		yield return new WaitForSeconds(0.5f);
		aimAtPlayer = GetRandomAlivePlayer();

		if(aimAtPlayer == null){
			aimAtPlayer = challengee[0];
		}

		Transform whaleTransform = whaleBossAnimator.transform;		
		float t = 0;
		while(t < 0.6f){
			if(aimAtPlayer){
				var newForward = aimAtPlayer.transform.position - whaleTransform.position;
				newForward.y = 0;
				whaleTransform.forward = Vector3.Lerp(whaleTransform.forward, newForward, 0.01f);
				whaleShootingShadow.eulerAngles = new Vector3(270f, whaleTransform.eulerAngles.y, 0);
			}

			yield return new WaitForFixedUpdate();
			t += Time.deltaTime;
		}
	}

	PlayerMove aimAtPlayer;

	/// <summary>
	/// Leads the first challengee by its speed vector scaled by distance over a shot speed of 1,
	/// flattened to the ground plane.
	/// </summary>
	Vector3 AutoAim(){
		GameObject player = challengee[0].gameObject;
		Transform shootPos = shootPosition;
		Transform playerAnimator = player.GetComponent<PlayerMove>().animatorObj.transform;
		
		Vector3 direction = playerAnimator.position - shootPos.position;
		float shootSpeed = 1f;

		direction = (playerAnimator.position + player.GetComponent<PlayerMove>().speedDirectionVector * Vector3.Distance(shootPos.position, playerAnimator.position) / shootSpeed - shootPos.position);
		direction.y = 0;
		return direction.normalized;
	}

	public List<PlayerMove> deadPlayers = new List<PlayerMove>();

	public List<int> eatenStuff = new List<int>();

	/// <summary>
	/// While sucking, or whenever withGraphics is false, a swallowed character is hidden and
	/// animated into the mouth, and its character index is queued in eatenStuff for Shoot to spit
	/// back out. Eating a challengee sets eatenAChallenger, which makes the next attack a shooting
	/// one.
	/// </summary>
	public void Eat(GameObject obj, bool withGraphics){
		if(currentWhaleState == WhaleState.Sucking || !withGraphics){
			if(obj.GetComponent<PlayerMove>()){
				if(!GameManager.gameManager.singlePlayer){
					GameManager.gameManager.challengeManager.SetChallengeAchievement(1);
				}

				PlayerMove newPM = obj.GetComponent<PlayerMove>();
				if(challengee.Contains(newPM)){
					eatenAChallenger = true;
					newPM.storyDoNotCry = true;
				}

				newPM.ragdollObj.SetActive(false);
				StartCoroutine(ObjIntoMouth(newPM.transform, newPM));
			}
			eatenStuff.Add(PlayerPublic.playerPublic.GetCharacterIndex(obj.GetComponent<PlayerMove>().character));
		}
	}

	bool eatenAChallenger = false;
	/// <summary>
	/// Stops the crate's own timed explosion, then moves it with a suck-in animation instance at
	/// 0.8 speed until the animation ends or the crate is gone, and destroys the crate.
	/// </summary>
	IEnumerator EatCrate(Box box){
		box.StopExploteAfterTime();
		GameObject suckinInstance = (GameObject)Instantiate(suckInObj, suckInObj.transform.position, suckInObj.transform.rotation);
		suckinInstance.transform.parent = transform;
		suckinInstance.transform.localScale = new Vector3(16, 14, 26);
		Vector3 dir = box.transform.position - suckinInstance.transform.position;
		dir.y = 0;
		suckinInstance.transform.forward = dir;
		suckinInstance.SetActive(true);

		Animation suckinAni = suckinInstance.GetComponent<Animation>();
		suckinAni.GetComponent<Animation>()["Suckin"].speed = 0.8f;
		suckinAni.Play();
		Transform suckingTransform = suckinInstance.transform.GetChild(0);
		Transform boxTransform = box.transform;
		while(boxTransform && suckinAni.isPlaying){
			boxTransform.rotation = Quaternion.Lerp(boxTransform.rotation, Quaternion.Euler(0, 0, 90) * suckingTransform.rotation, Time.deltaTime * 4f);
			boxTransform.position = suckingTransform.position;
			yield return 0;
		}

		box.DestroyBox();
	}

	/// <summary>
	/// Builds a collider-less copy ragdoll posed like the eaten character (team 0 for challengees,
	/// 1 otherwise), flings its limbs, and drags its pelvis along a suck-in animation at 0.6 speed;
	/// both instances are destroyed when it ends.
	/// </summary>
	IEnumerator ObjIntoMouth(Transform objParent, PlayerMove pm){
		GameObject ragdoll = (GameObject)Instantiate(ragdollNoColliderPrefab, objParent.position, objParent.rotation);

		if(challengee.Contains(pm)){
			ragdoll.GetComponent<PlayerVisuals>().UpdateColor(pm.character, 0);
		}
		else{
			ragdoll.GetComponent<PlayerVisuals>().UpdateColor(pm.character, 1);
		}

		ragdoll.SetActive(true);
		// Transform.FindChild is the older Unity name for Find; it returns null when the child is
		// missing, which the loop below checks.
		Transform pelvis = ragdoll.transform.FindChild("Human_Pelvis");


		PlayerVisuals ragdollVisuals = ragdoll.GetComponent<PlayerVisuals>();
		
		PlayerVisuals animatorVisuals = pm.animatorObj.GetComponent<PlayerVisuals>();
		foreach(KeyValuePair<string, Transform> pair in animatorVisuals.transformDictionary){
			ragdollVisuals.transformDictionary[pair.Key].rotation = pair.Value.rotation;
			ragdollVisuals.transformDictionary[pair.Key].position = pair.Value.position;
		}

		ragdollVisuals.transformDictionary["Human_LArm1"].GetComponent<Rigidbody>().velocity = Random.insideUnitSphere.normalized * 30f;
		ragdollVisuals.transformDictionary["Human_RArm1"].GetComponent<Rigidbody>().velocity = Random.insideUnitSphere.normalized * 30f;
		ragdollVisuals.transformDictionary["Human_RLeg1"].GetComponent<Rigidbody>().velocity = Random.insideUnitSphere.normalized * 30f;
		ragdollVisuals.transformDictionary["Human_LLeg1"].GetComponent<Rigidbody>().velocity = Random.insideUnitSphere.normalized * 30f;

		GameObject suckinInstance = (GameObject)Instantiate(suckInObj, suckInObj.transform.position, suckInObj.transform.rotation);
		suckinInstance.transform.parent = transform;
		suckinInstance.transform.localScale = new Vector3(16, 14, 26);
		Vector3 dir = ragdoll.transform.position - suckinInstance.transform.position;
		dir.y = 0;
		suckinInstance.transform.forward = dir;
		suckinInstance.SetActive(true);

		Animation suckinAni = suckinInstance.GetComponent<Animation>();
		suckinAni.GetComponent<Animation>()["Suckin"].speed = 0.6f;
		suckinAni.Play();
		Transform suckingTransform = suckinInstance.transform.GetChild(0);
		while(pelvis && suckinAni.isPlaying){
			pelvis.rotation = Quaternion.Lerp(pelvis.rotation, Quaternion.Euler(0, 0, 90) * suckingTransform.rotation, Time.deltaTime * 4f);
			pelvis.position = suckingTransform.position;
			yield return 0;
		}

		Destroy(suckinInstance);
		Destroy(ragdoll);
	}

	/// <summary>
	/// Spawns a fireball at floor height. If anything was eaten, the oldest entry in eatenStuff
	/// rides the ball as a shouting ragdoll: indices below 2 are drawn in the challengee team
	/// colour, clear eatenAChallenger and in single player grant achievement 1. The ball and its
	/// 0.7-unit step are then queued for Evaluate.
	/// </summary>
	void Shoot(Vector3 pos, Vector3 dir){
		startBurst.transform.position = pos;
		EmitSmokeCloud(dir);


		pos.y = 0;
		GameObject ball = (GameObject)Instantiate(shootBallPrefab, pos, Quaternion.Euler(Random.insideUnitSphere));
		ball.transform.parent = transform;
		ball.SetActive(true);
		iTween.ScaleFrom(ball, Vector3.one * 0.5f, 0.6f);

		StartCoroutine(ShotBoxCollision(ball.transform));
		StartCoroutine(ShotAIDodge(ball.transform));

		if(eatenStuff.Count > 0){
			GameObject newRagdoll = (GameObject)Instantiate(ragdollPrefab, ball.transform.position, Quaternion.identity);
			newRagdoll.transform.parent = transform;
			newRagdoll.SetActive(true);

			if(eatenStuff[0] < 2){
				newRagdoll.GetComponent<PlayerVisuals>().UpdateColor(PlayerPublic.playerPublic.characters[eatenStuff[0]], challengee[0].playerTeam);
				eatenAChallenger = false;

				if(GameManager.gameManager.singlePlayer){
					GameManager.gameManager.challengeManager.SetChallengeAchievement(1, true);
				}
			}
			else{
				newRagdoll.GetComponent<PlayerVisuals>().UpdateColor(PlayerPublic.playerPublic.characters[eatenStuff[0]], 1);
			}

			newRagdoll.GetComponent<PlayerVisuals>().ForceExpression(BaseAnimator.FacialExpressions.Shouting1);
			StartCoroutine(AttatchRagdollToObj(newRagdoll, ball.transform.GetChild(0), eatenStuff[0], Quaternion.Euler(0, 90, 0) * dir));
			eatenStuff.RemoveAt(0);
		}

		shotList.Add(ball.transform);
		shotForwardList.Add(dir.normalized * 0.7f);
		s_Shoot.PlaySound(0);
	}

	/// <summary>
	/// A single-player AI target dodges at right angles to the shot's line toward it; the wait that
	/// follows only delays this coroutine's end.
	/// </summary>
	IEnumerator ShotAIDodge(Transform shot){
		if(aimAtPlayer){
			Vector3 directionToPlayer = aimAtPlayer.transform.position - shot.position;
			Vector3 dodgeDirection = Quaternion.AngleAxis(90f, Vector3.up) * directionToPlayer;

			float waitTime = directionToPlayer.magnitude / 100f;
			if(GameManager.gameManager.singlePlayer && aimAtPlayer){
				aimAtPlayer.AIscript.DodgeDirection(new Vector2(dodgeDirection.x, dodgeDirection.z));
			}
			yield return new WaitForSeconds(waitTime);
		}
		yield return null;
	}


	/// <summary>
	/// Each 0.1 s, crates within a flat radius of about 4.1 of the shot take 1 damage and, if still
	/// intact, are pushed 15–30 degrees off the hit line; each hit pauses the scan 0.5 s.
	/// </summary>
	IEnumerator ShotBoxCollision(Transform shot){
		while(shot){
			for(int i = 0; i < Box.boxes.Count; i++){
				Vector3 distance = Box.boxes[i].transform.position - shot.position;
				distance.y = 0;
				if(distance.sqrMagnitude < 17f){
					Box.boxes[i].TakeDamage(Vector3.zero, 1, true);
					if(!Box.boxes[i].broken){
						Box.boxes[i].Push(shot.position, Quaternion.Euler(0, Random.Range(15, 30) * (Random.Range(0, 2) == 0 ? 1 : -1), 0) * distance.normalized, 1.5f);
					}
					yield return new WaitForSeconds(0.5f);
				}
			}
			yield return new WaitForSeconds(0.1f);
		}
	}

	/// <summary>
	/// Keeps the ragdoll on the fireball until the ball is gone, inactive or below y -0.1. A
	/// challengee index (below 2) outside ALLSTAR then gets its real ragdoll back at that spot so
	/// it can be revived; otherwise the copy fades out.
	/// </summary>
	IEnumerator AttatchRagdollToObj(GameObject ragdoll, Transform obj, int player, Vector3 dir){
		Transform pelvis = ragdoll.transform.FindChild("Human_Pelvis");
		Transform ragdollSpline = ragdoll.transform.FindChild("Human_Pelvis").FindChild("Human_Spine1").FindChild("Human_Spine2");

		GameObject objGObj = obj.gameObject;
		pelvis.forward = dir;
		pelvis.GetComponent<Rigidbody>().angularVelocity = (Random.insideUnitSphere.normalized * 5f);
		while(obj && objGObj.activeInHierarchy && obj.position.y > - 0.1f){
			pelvis.position = obj.position;
			ragdollSpline.position = obj.position;
			yield return 0;
		}

		if(player < 2 && challengeDifficulty != ChallengeDifficulty.ALLSTAR){
			challengee[player].ragdollObj.SetActive(true);
			challengee[player].ragdollShadow.GetComponent<Renderer>().enabled = true;
			challengee[player].ragdollBase.position = pelvis.position;
			challengee[player].ragdollSpline.position = ragdollSpline.position;
			challengee[player].storyDoNotCry = false;
			
			Destroy(ragdoll);
		}
		else{

			StartCoroutine(Decay(ragdoll));
		}
	}

	/// <summary>
	/// After 2.5 s, switches to an alpha shader and fades linearly from 1 to 0 over 1.5 s before
	/// destroying the ragdoll.
	/// </summary>
	IEnumerator Decay(GameObject ragdoll){
		yield return new WaitForSeconds(2.5f);
		PlayerVisuals ragdollPV = ragdoll.GetComponent<PlayerVisuals>();

		ragdollPV.UpdateShader("Priritix/AlphaVertexLitZDecal");
		ragdollPV.UpdateAlpha(1f);
		float t = 0;
		while(t < 1.5f){
			float alpha = Mathf.Clamp01(1 - t / 1.5f);
			ragdollPV.UpdateAlpha(alpha);
			yield return 0;
			t+= Time.deltaTime;
		}

		Destroy(ragdoll);
	}

	/// <summary>
	/// Turns the burst to match the shot direction by taking the signed angle from (0, -1),
	/// mirroring it and converting it to radians. Example: direction (1, 0, 0) gives 90 degrees and
	/// a negative cross z, so 360 - 90 = 270 degrees, or 1.5π.
	/// </summary>
	public void EmitSmokeCloud(Vector3 direction) {
		Vector2 newUp = new Vector2(direction.x, direction.z);
		Vector2 oldUp = new Vector2(0f, -1f);
		float angle = Vector2.Angle(newUp, oldUp);
		
		if (Vector3.Cross(newUp, oldUp).z > 0)
			angle = 360f - angle;
		
		angle = 360 - angle;
		angle /= 180f;
		angle *= Mathf.PI;
		startBurst.startRotation = angle;
		startBurst.Emit(1);
	}

	/// <summary>
	/// Has the captain talk angrily alongside the in-game dialog and waits at least 1 s, then until
	/// the dialog closes.
	/// </summary>
	IEnumerator StartChallengeDialog(int dialog){
		s_CaptainAdvice.PlaySound(0);
		captain.animatorObj.GetComponent<BaseAnimator>().SetTalk(true, s_CaptainAdvice.GetAudioSource());
		captain.animatorObj.GetComponent<BaseAnimator>().SetFacialExpression(BaseAnimator.FacialExpressions.Angry);
		GameManager.gameManager.dialogManager.StartIngameDialog("InGame", 9, -1, dialog, BaseAnimator.FacialExpressions.Angry);
		yield return new WaitForSeconds(1f);

		while(GameManager.gameManager.dialogManager.dialogActive){
			yield return new WaitForSeconds(0.1f);
		}

		captain.animatorObj.GetComponent<BaseAnimator>().SetTalk(false);
	}

	/// <summary>
	/// Removes spawned climbers and the captain, resets the crates and undoes every per-player
	/// story flag this challenge set before the base teardown.
	/// </summary>
	public override void OnChallengeDestroy () {
		for(int i = 0; i < activists.Count; i++){
			if(activists[i]){
				activists[i].DestroyPlayer();
			}
		}

		if(captain){
			captain.DestroyPlayer();
		}

		oilrig.ResetCrates(true);
		for(int i = 0; i < challengee.Count; i++){
			challengee[i].storyDoNotCry = false;

			challengee[i].playerAnimator.ShotOffOilrig(false);
			challengee[i].ragdollObj.GetComponent<PlayerVisuals>().SetRender(true);
			challengee[i].storyReviceFollowTransform = false;
			challengee[i].storyAllowedToFallDown = false;
		}
		base.OnChallengeDestroy ();
	}


	public SoundScript s_Shoot;
	public SoundScript s_Bump;
	public SoundScript s_Hurt;
	public SoundScript s_Attack;
	public SoundScript s_Inhale;
	public SoundScript s_Gulp;
	public SoundScript s_PrepareShoot;
	public SoundScript s_WhaleEmerge;
	public SoundScript s_WooshLong;
	public SoundScript s_WooshQuick;
	public SoundScript s_InhaleToShoot;
	public SoundScript s_CaptainAdvice;
	public SoundScript s_DeathSequenceEnd;

	public Transform captainStart;
	public Transform captainRunTo;
	PlayerMove captain;

	/// <summary>
	/// The base evaluation runs first, then this challenge's fail check and fireball movement.
	/// </summary>
	public override void EvaluateChallenge(){
		base.EvaluateChallenge();
		Evaluate();
	}
}
