/*
 * Runs a boss fight against a bus that drives along animated paths, takes damage from stun balls,
 * breaks down twice, sends out opponents, drives off and comes back, and finally falls apart.
 * B_Hit is the main entry point: it counts hits, updates progress and the health bar, tilts and
 * dents the bus, and starts BusBreakDown, SpillOil or DestroyBus at set hit counts.
 * HandleBusAnimation keeps restarting the current path whenever the path animator stops, unless a
 * breakdown is running. Shared flags (throwing, breakingDown, drivingOut, busReenter,
 * busDestroyed, finnTalking) let these coroutines hold off one another. Rocks, oil, thrown guitars
 * and voice lines run in their own coroutines alongside this.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class ChallengeG03Bus : BaseChallenge {

	/// <summary>
	/// Hit count at which the bus is destroyed; after that B_Hit ignores every further hit.
	/// </summary>
	public int maxHits = 24;
	/// <summary>
	/// Hit counts that start a breakdown. With the defaults, the rear wheel comes off at hit 11
	/// (breakeDown2 - 2, in TiltBus), and hit 13 also starts the endless oil spill and allows a
	/// third hippie.
	/// </summary>
	public int breakeDown1 = 5;
	public int breakeDown2 = 13;
	public int hits;

	/// <summary>
	/// Set by StartTalking for the length of one voice clip, so that random lines are skipped while
	/// another is playing; currentLine is the source that DestroyBus and the wheel loss stop early.
	/// </summary>
	bool finnTalking = false;
	AudioSource currentLine = null;

	public GameObject rockPrefab;
	public GameObject busObj;
	public GameObject busBoss;
	public BoxCollider killTrigger;
	public GameObject wallCollider;
	public GameObject pushTrigger;
	public BusPathAnimator busAnimator;

	/// <summary>
	/// Set once so FailChallenge cannot be started a second time.
	/// </summary>
	bool failed = false;

	/// <summary>
	/// Rocks still on the field; SpawnRocks keeps no more than 5 and drops destroyed or stray ones.
	/// </summary>
	public List<GameObject> rockList = new List<GameObject>();
	/// <summary>
	/// Every oil puddle spawned; its count raises the height of each new puddle a little.
	/// </summary>
	public List<Slippery> addedOil = new List<Slippery>();
	/// <summary>
	/// Base fade time handed to Slippery.FadeOut, plus 0.1 s for each later puddle in the same
	/// spill.
	/// </summary>
	float oilSpillDecay = 5f;
	/// <summary>
	/// Pieces that FallOff launches, 0.05 s apart, when the bus is destroyed.
	/// </summary>
	public List<GameObject> busFallOff = new List<GameObject>();

	public GameObject FL_wheel;
	public GameObject FR_wheel;
	public GameObject RL_wheel;
	public GameObject RR_wheel;

	/// <summary>
	/// Path index passed to busAnimator.SelectPath; raised after each breakdown so the returning
	/// bus takes the next path.
	/// </summary>
	int busAnimationNumber = 1;

	public GameObject door;

	public TrailRenderer trailL;
	public TrailRenderer trailR;

	public ParticleSystem sparks;
	public Animation busRoof;
	public Transform busFollow;

	public GameObject thrower;
	bool throwing = false;
	bool busDestroyed = false;
	bool breakingDown = false;

	public GameObject throwingObj;

	public List<PlayerMove> hippieSpawns = new List<PlayerMove>();
	/// <summary>
	/// Damage decal strength, raised by 0.1 per hit and clamped to 1, so it is full after 10 hits.
	/// </summary>
	float busDecal = 0;

	//sounds
	public SoundScript s_HitBus;
	public SoundScript s_HitPlayer;
	public SoundScript s_Starting;
	public SoundScript s_Throw;
	public SoundScript s_GuitarSmash;
	public SoundScript s_Oil;
	public SoundScript s_Explosion;
	public SoundScript s_WheelOff;
	public SoundScript s_OpenRoof;
	public SoundScript s_GuitarAttack;
	public SoundScript s_SpawnHippies;
	public SoundScript s_Hurt;
	public SoundScript s_ChasePlayers;
	public SoundScript s_Losewheel;
	public SoundScript s_Destroyed;
	public SoundScript s_SpawnMushroom;

	public SoundScript s_busEngine;
	public SoundScript s_busDrag;

	public Color guitarColor;
	public GameObject guitarObj;

	private Material guitarMaterial;
	private Material busMaterial;
	public Texture2D destroyedTexture;

	/// <summary>
	/// Face pool refilled by SpawnHippies; SpawnHippie removes each face it uses, so faces do not
	/// repeat within one wave.
	/// </summary>
	List<int> hippieFaces;

	public List<Transform> exits = new List<Transform>();
	public List<Transform> aiMoveTo = new List<Transform>();
	public List<Animation> wheelsAnimator = new List<Animation>();

	Level_Roundabout roundAbout;

	/// <summary>
	/// Rest rotation that TiltBus settles back to; replaced by a fixed lopsided pose when the wheel
	/// comes off.
	/// </summary>
	Vector3 busRotation = new Vector3(0f, 0f, 0f);
	float busAnimationSpeed = 0.7f;

	/// <summary>
	/// Front-wheel steering state, carried between EvaluateChallenge calls.
	/// </summary>
	Vector3 lastForward = Vector3.zero;
	bool wheelOff = false;
	/// <summary>
	/// Tells HandleBusAnimation to resume the current path after a breakdown instead of selecting
	/// it again.
	/// </summary>
	bool busReenter = false;
	float lastAngle = 0f;

	public GameObject otherBus;
	public GameObject otherWheel;
	public SkinnedMeshRenderer otherBusRender;
	public ParticleSystem otherSparks;
	public SoundScript otherBusDrag;
	public Transform driverHead;
	public AutoAimObj singlePlayerAutoAimObj;
	/// <summary>
	/// True during BusDriveOut; B_Hit skips tilting while it is set, and BusBreakDown waits for it
	/// to clear.
	/// </summary>
	bool drivingOut = false;
	/// <summary>
	/// Stays false for the first second, so early pushes do not affect achievement 0.
	/// </summary>
	bool canGetUntouchables = false;
	
	public override void SetChallengeDifficulty(ChallengeDifficulty d){
		base.SetChallengeDifficulty(d);
		// Casual play slows every path animation the bus runs, from 0.7 to 0.5.
		if(challengeDifficulty == ChallengeDifficulty.CASUAL){
			busAnimationSpeed = 0.5f;
		}else{
			busAnimationSpeed = 0.7f;
		}
	}


	public override void StartUp(){
			

		base.StartUp();

		busAnimator.SetAnimatorSpeed(busAnimationSpeed);

		// Started by name so that DestroyBus can stop it with StopCoroutine("SpawnRocks").
		StartCoroutine("SpawnRocks");
		roundAbout = GameManager.gameManager.currentLevel as Level_Roundabout;
		lastForward = busBoss.transform.forward;
		GameManager.gameManager.roundEnded = false;

		GameManager.gameManager.AutoAimObjects.Add(singlePlayerAutoAimObj);
		killTrigger.enabled = true;
		// Opens the achievement-0 check in B_PlayerPushAndKill one second after start.
		StartCoroutine(SetCanGetUntouchables());

		s_busEngine.muteDuringTransitions = true;
	}

	IEnumerator SetCanGetUntouchables(){
		yield return new WaitForSeconds(1f);
		canGetUntouchables = true;
	}

	/// <summary>
	/// Speed 0 stops the wheel spin clip and 1 plays it normally; the breakdown and drive-out ramps
	/// move it between the two.
	/// </summary>
	void SetWheelsSpeed(float speed){
		for(int i = 0; i < wheelsAnimator.Count; i++){
			wheelsAnimator[i]["Take 001"].speed = speed;
		}
	}

	/// <summary>
	/// Needs at least one entry in hippieFaces. The hippie is placed 11 units behind the bus with
	/// up to 2 units of random offset, then walked by an AIMover toward a random aiMoveTo point
	/// until MoveHippeToPosition gives control back to its normal AI.
	/// </summary>
	public void SpawnHippie(bool withBall){
		int faceNumber = Random.Range(0, hippieFaces.Count);

		int outfit = challengeDifficulty == ChallengeDifficulty.CASUAL ? 19 : 12;

		PlayerMove hippie = GameManager.gameManager.SpawnPlayer((int)Player.CharacterArchetype.ZANY, true, 2, hippieFaces[faceNumber], outfit).GetComponent<PlayerMove>();
		hippie.transform.position = busBoss.transform.position + -busBoss.transform.forward * 11f + new Vector3(Random.Range(-2f, 2f), 0, Random.Range(-2f, 2f));
		hippie.transform.parent = transform;
		hippie.EnablePlayerMove();
		hippie.SetSpecialPlayer(true, 1, 0.9f);
		hippie.gameObject.AddComponent<AIMover>();
		hippie.AIscript.currentStoryOverride = AIScript.StoryOverride.OVERRIDE;
		hippie.GetComponent<AIMover>().moveToPos = aiMoveTo[Random.Range(0, aiMoveTo.Count)];
		hippie.GetComponent<AIMover>().walk = false;

		StartCoroutine(MoveHippeToPosition(hippie));

		// Removing the face only after spawning keeps the index valid for the call above.
		hippieFaces.RemoveAt(faceNumber);

		hippieSpawns.Add(hippie);

		// A hippie spawned with a ball also gets the full ring texture and the visible ball
		// graphics.
		if(withBall){
			hippie.playerShoot.hasBall = true;
			hippie.colorRing.GetComponent<Renderer>().material.mainTexture = GameManager.gameManager.playerCircleFull;
			hippie.playerShoot.graphics.SetActive(true);
			hippie.playerShoot.graphics.GetComponent<BallFollow>().enabled = true;
		}
	}
	IEnumerator MoveHippeToPosition(PlayerMove hippie){
		yield return new WaitForSeconds(Random.Range(0.5f, 1f));
		// The hippie may already be destroyed by the time the delay ends.
		if(hippie){
			hippie.AIscript.currentStoryOverride = AIScript.StoryOverride.NONE;
			Destroy(hippie.GetComponent<AIMover>());
		}
	}



	public override void B_SpecialPlayerKilled(PlayerMove specialPlayer, GameObject ball){
		// Removed at once so the hippieSpawns.Count loop in BusBreakDown can see the wave
		// thinning; the body itself is destroyed 5 s later.
		hippieSpawns.Remove(specialPlayer);
		StartCoroutine(DestroyHippie(specialPlayer));
		specialPlayer.moveOutObject.transform.parent = transform;
	}
	IEnumerator DestroyHippie(PlayerMove specialPlayer){
		yield return new WaitForSeconds(5f);
		specialPlayer.DestroyPlayer();
	}

	public override void PlaceCharacters(){
		base.PlaceCharacters();

		GameManager.gameManager.Characters[0].transform.position = new Vector3(8.8f, 0f, -6.2f);
		GameManager.gameManager.Characters[1].transform.position = new Vector3(1.3f, 0f, -8.4f);
	}

	public override void DuringStartTransaction(){

		// Started by name; DestroyBus stops it the same way.
		StartCoroutine("HandleBusAnimation");
		s_busEngine.PlaySound(0f, false);
		busAnimator.SetAnimatorSpeed(busAnimationSpeed);

		if(GameManager.gameManager.singlePlayer){
			GameManager.gameManager.Characters[0].gameObject.AddComponent<AISingleplayerBus>();
			GameManager.gameManager.Characters[1].gameObject.AddComponent<AISingleplayerBus>();
		}

		base.DuringStartTransaction();
	}

	public override void EvaluateChallenge() {
		base.EvaluateChallenge();

		if(throwing){
			// Keeps the thrower facing the first challengee while a throw is in progress.
			thrower.transform.LookAt(challengee[0].transform);
		}
		
		// if all challengee ragdolled, OH NO!
		if (canDie && challengee.Count > 0 && !failed){
			bool all_ragdolled = true;
			for (int k = 0; k < challengee.Count; k++) {
				if (!challengee[k].ragdoll) all_ragdolled = false;
			}
			
			// Fails only when every challengee is ragdolled and the bus has not been destroyed
			// yet.
			if (all_ragdolled == true && !busDestroyed){
				failed = true;
				StartCoroutine("FailChallenge");
			}
		}

		if(!busDestroyed){
			// Steers the front wheels by ten times the turn since the last call, eased 10% toward
			// the new value. For example, a 1° turn from a lastAngle of 0 gives a raw 10 and a
			// smoothed 1.
			float angle = PriritixMath.FullAngleV3(busBoss.transform.forward, lastForward) * 10f;
			angle = Mathf.Lerp(lastAngle, angle, 0.1f);
			FL_wheel.transform.localEulerAngles = new Vector3(0f, angle, 0f);
			FR_wheel.transform.localEulerAngles = new Vector3(0f, angle, 0f);
			lastAngle = angle;
			lastForward = busBoss.transform.forward;
		}
	}

	public override void OnChallengeOver(){
		base.OnChallengeOver();

		if(GameManager.gameManager.singlePlayer){
			Destroy(GameManager.gameManager.Characters[0].gameObject.GetComponent<AISingleplayerBus>());
			Destroy(GameManager.gameManager.Characters[1].gameObject.GetComponent<AISingleplayerBus>());
		}
	}

	public override void OnChallengeDestroy(){
		for(int i = 0; i < hippieSpawns.Count; i++){
			hippieSpawns[i].DestroyPlayer();
		}
		// Turns back on the level colliders that DestroyBus switches off.
		GameManager.gameManager.levelColliders.GetChild(1).gameObject.SetActive(true);
		GameManager.gameManager.levelColliders.GetChild(2).gameObject.SetActive(true);
		GameManager.gameManager.roundEnded = true;
		base.OnChallengeDestroy();
	}

	/// <summary>
	/// Shows a highlight slowdown, fades the music after 1.5 s, and reports the loss 1.65 s later.
	/// </summary>
	IEnumerator FailChallenge() {
		GameManager.gameManager.slowMotionManager.HighlightSlowdown();
		
		yield return new WaitForSeconds(1.5f);
		
		if(GameManager.gameManager.musicManager)
			GameManager.gameManager.musicManager.LevelMusicFadeOut();
		
		yield return new WaitForSeconds(1.65f);
		
		EndChallenge(false);
	}

	/// <summary>
	/// Plays a voice line half the time. The sequence then runs: 1 s later the roof opens, the
	/// guitar scales in after 0.15 s, it is thrown 0.9 s later, and the roof plays backwards to
	/// close about 1.2 s after that. throwing stays true for roughly 3.5 s in total.
	/// </summary>
	IEnumerator ThrowAtPlayer(){

		if(!finnTalking){

			int random = Random.Range(0, 2);

			if(random < 1){

				s_GuitarAttack.PlaySound(0f, false);
				StartCoroutine(StartTalking(s_GuitarAttack.GetComponent<AudioSource>()));
			}
		}

		yield return new WaitForSeconds(1.0f);

		throwing = true;
		busRoof["Default"].speed = 1f;
		busRoof["Default"].time = 0;
		busRoof.Play();
		s_OpenRoof.PlaySound(0f, false);
		thrower.GetComponent<Animator>().SetBool("crates", true);

		// Cancels any scale tween still running on the guitar before resetting its size.
		LeanTween.cancel(throwingObj);
		throwingObj.transform.localScale = new Vector3(0.3f, 0.3f, 0.3f);

		yield return new WaitForSeconds(0.15f);

		throwingObj.SetActive(true);

		// Restores full opacity after the last FadeGuitar.
		if(guitarMaterial){
			guitarMaterial.color = Color.white;
		}

		LeanTween.scale(throwingObj, new Vector3(0.4147637f, 0.4147628f ,0.4147632f), 0.7f).setEase(LeanTweenType.easeOutExpo);

		yield return new WaitForSeconds(0.9f);

		s_Throw.PlaySound(0f, false);
		StartCoroutine(ThrowGuitar());

		yield return new WaitForSeconds(1f);

		thrower.GetComponent<Animator>().SetBool("crates", false);

		yield return new WaitForSeconds(0.2f);
		busRoof["Default"].speed = -1f;
		// Negative speed starting from the clip end plays the roof animation backwards, which
		// closes it.
		busRoof["Default"].time = busRoof["Default"].length;
		busRoof.Play();
		s_OpenRoof.PlaySound(0f, false);

		yield return new WaitForSeconds(0.3f);

		throwing = false;
	}

	/// <summary>
	/// The guitar moves in a straight line to the target's position while its child first rises to
	/// height 15 and then drops to 1, which draws an arc. After landing it splashes, fades, and
	/// returns to the hand, hidden.
	/// </summary>
	IEnumerator ThrowGuitar(){
		//Fly the guitar through the air in an arc to its destination
		float lobTime = 0.75f;
		float lobHeight = 10f;

		Transform hand = throwingObj.transform.parent;
		throwingObj.transform.parent = transform;
		//Simple math to get our end location to throw it at
		PlayerMove target = challengee[Random.Range(0, challengee.Count)];
		if(target.ragdoll){
			for(int i = 0; i < challengee.Count; i++){
				if(!challengee[i].ragdoll){
					target = challengee[i];
				}
			}
		}
		Vector3 destination = target.transform.position;

		LeanTween.moveY(throwingObj.transform.GetChild(0).gameObject, lobHeight + 5f, lobTime/2).setEase(LeanTweenType.easeOutExpo);
		LeanTween.move(throwingObj, destination, lobTime ).setEase(LeanTweenType.linear);

		yield return new WaitForSeconds(lobTime/2);

		LeanTween.moveY(throwingObj.transform.GetChild(0).gameObject, 1f, lobTime/2).setEase(LeanTweenType.easeInCubic);

		// The smash sound starts 0.1 s before the guitar lands.
		yield return new WaitForSeconds(lobTime/2 - 0.1f);
		s_GuitarSmash.PlaySound(0f, false);

		yield return new WaitForSeconds(0.1f);

		SpawnSplash(throwingObj.transform.position);
		StartCoroutine(FadeGuitar());

		yield return new WaitForSeconds(0.18f);

		throwingObj.transform.parent = hand;
		throwingObj.transform.localPosition = new Vector3(-0.0890123f,-0.08159443f ,0f );
		throwingObj.transform.GetChild(0).localPosition = new Vector3(0f , 0f, 0f);
		throwingObj.SetActive(false);
	}

	IEnumerator FadeGuitar(){
		if(guitarMaterial == null){

			// Renderer.material returns a per-renderer instance, which is cached here so later
			// fades and the white reset in ThrowAtPlayer change only this guitar.
			guitarMaterial = guitarObj.GetComponent<Renderer>().material;
			guitarObj.GetComponent<Renderer>().material = guitarMaterial;
		}

		for(float seconds = 0f; seconds < 0.18f; seconds += Time.deltaTime){

			// Alpha falls linearly from 1 toward 0 over 0.18 s, the same delay ThrowGuitar waits
			// before hiding the guitar.
			float alpha = 1f - Mathf.Clamp01(seconds / 0.18f);

			Color newColor = guitarMaterial.color;
			newColor.a = alpha;

			guitarMaterial.color = newColor;
			
			yield return null;
		}
	}

	/// <summary>
	/// Waits 3 s after the wheel has dropped, switches its material to an alpha shader, fades it
	/// over 0.5 s, then hides it.
	/// </summary>
	IEnumerator FadeOutWheel(){
		yield return new WaitForSeconds(3);
		
		Material wheelMaterial = RL_wheel.GetComponent<Renderer>().material;
		RL_wheel.GetComponent<Renderer>().material = wheelMaterial;

		wheelMaterial.shader = Shader.Find("Priritix/AlphaVertexLitZ");

		for(float seconds = 0f; seconds < 0.5f; seconds += Time.deltaTime){

			float alpha = 1f - Mathf.Clamp01(seconds / 0.5f);

			Color newColor = wheelMaterial.color;
			newColor.a = alpha;
			
			wheelMaterial.color = newColor;
			
			yield return null;
		}

		RL_wheel.SetActive(false);
	}

	void SpawnSplash(Vector3 position){

		// A pooled hit splash, tinted with guitarColor, placed where the guitar landed.
		GameObject splash = ObjectPool.instance.GetObjectForType("BalloonHit", false);
		splash.GetComponent<BallHitScript>().graphics.material.color = guitarColor;
		splash.transform.position = position;
	}

	public override void B_Hit(BallScript ball, GameObject obj){

		// Once the bus is destroyed, further hits do nothing.
		if(hits == maxHits){
			return;
		}

		if (ball.stunBall == false) return;

		s_HitBus.PlaySound(0f, false);

		if(!finnTalking){

			int random = Random.Range(0, 2);

			if(random < 1){
				float sfxDelay = 0.2f;

				s_Hurt.PlaySound(sfxDelay, false);
				StartCoroutine(StartTalking(s_Hurt.GetComponent<AudioSource>()));
			}
		}

		hits++;
		// Progress stays 0.001 below the hit ratio, so the final hit gives 0.999; only DestroyBus
		// pushes it past 1 once its sequence ends. For example, 12 of 24 hits gives progress 0.499
		// and health 50.
		SetProgress((float)hits / (float)maxHits - 0.001f);
		GameManager.gameManager.challengeManager.SetHealthBar(100f - ((float)hits / (float)maxHits) * 100f);

		CameraScript.cameraScript.StartShake(0.2f, 2f);

		if (hits == maxHits){
			StartCoroutine(DestroyBus());
			return;
		}

		// The same decal amount goes to the roof, body and door, so all three show matching
		// damage.
		busDecal = Mathf.Clamp01(busDecal + 0.1f);

		busRoof.transform.GetChild(0).GetComponent<Renderer>().material.SetFloat("_DecalAmount", busDecal);
		busBoss.GetComponent<Renderer>().material.SetFloat("_DecalAmount", busDecal);
		door.transform.GetChild(0).GetComponent<Renderer>().material.SetFloat("_DecalAmount", busDecal);

		// Hit position in the bus parent's space, measured from the bus. Whichever of x or y is
		// larger in size picks the side that tilts and the blend shape that dents by 15, clamped
		// to 100.
		Vector3 localPoint = busBoss.transform.parent.InverseTransformPoint(ball.transform.position);
		Vector3 dif = localPoint - busBoss.transform.localPosition;

		SkinnedMeshRenderer busRender = busBoss.GetComponent<SkinnedMeshRenderer>();

		// StopCoroutine with a string stops only coroutines started with that string, which is why
		// TiltBus is always started by name.
		StopCoroutine("TiltBus");

		if(!drivingOut){

			if(Mathf.Abs(dif.x) > Mathf.Abs(dif.y)){
				if(dif.x < 0){
					StartCoroutine("TiltBus", new Vector3(0f, 0f, -25f));

					busRender.SetBlendShapeWeight(0 , Mathf.Clamp(busRender.GetBlendShapeWeight(0) + 15f , 0f, 100f));
					// A hit landing within 5 units of the driver's head (a squared distance under
					// 25) sets achievement 1.
					if((driverHead.position - ball.transform.position).sqrMagnitude < 25f){
						GameManager.gameManager.challengeManager.SetChallengeAchievement(1, true, true);
					}

				}else{
					StartCoroutine("TiltBus", new Vector3(0f, 0f, 25f));

					busRender.SetBlendShapeWeight(1 , Mathf.Clamp(busRender.GetBlendShapeWeight(1) + 15f , 0f, 100f));
				}

			}else{
				if(dif.y < 0){
					StartCoroutine("TiltBus", new Vector3(12f, 0f, 0f));

					busRender.SetBlendShapeWeight(2 , Mathf.Clamp(busRender.GetBlendShapeWeight(2) + 15f , 0f, 100f));
				}else{
					StartCoroutine("TiltBus", new Vector3(-12f, 0f, 0f));

					busRender.SetBlendShapeWeight(3 , Mathf.Clamp(busRender.GetBlendShapeWeight(3) + 15f , 0f, 100f));
				}
			}
		}

		// Breakdowns can overlap with tilts; BusBreakDown itself stops TiltBus before each shake.
		if(hits == breakeDown1 || hits == breakeDown2){
			StartCoroutine("BusBreakDown");
			if(hits == breakeDown2){
				StartCoroutine("SpillOil");
			}
		}
	}

	public override void B_PlayerPushAndKill(PlayerMove player){

		// A challengee hit by the bus, once the first second has passed, sets achievement 0 with
		// false. In single player this happens only for the human-controlled player.
		if(challengee.Contains(player)){
			s_HitPlayer.PlaySound(0f, false);

			if(!finnTalking){
				float sfxDelay = 0.2f;

				s_ChasePlayers.PlaySound(sfxDelay, false);
				StartCoroutine(StartTalking(s_ChasePlayers.GetComponent<AudioSource>()));
			}
			
			if(challengee.Contains(player) && canGetUntouchables){
				if(GameManager.gameManager.singlePlayer && player == GameManager.gameManager.singlePlayerPlayer){
					GameManager.gameManager.challengeManager.SetChallengeAchievement(0, false, true);
				}else if(!GameManager.gameManager.singlePlayer){
					GameManager.gameManager.challengeManager.SetChallengeAchievement(0, false, true);
				}
			}

		}else if(player.pushedAround + 2f > Time.time){
			GameManager.gameManager.challengeManager.SetChallengeAchievement(2, true, true);
		}
	}

	/// <summary>
	/// Stops the bus for good: colliders and triggers change, the damage decals switch to
	/// destroyedTexture, engine sounds and the bus coroutines stop, the bus hops, and its pieces
	/// fly off.
	/// </summary>
	IEnumerator DestroyBus(){
		busDestroyed = true;
		killTrigger.enabled = false;
		wallCollider.SetActive(true);
        CameraScript.cameraScript.StartShake(0.1f, 3f);

		s_Explosion.PlaySound(0f, false);

		if(finnTalking){
			currentLine.Stop();
		}
		s_Destroyed.PlaySound(0.3f, false);

		busBoss.GetComponent<Renderer>().material.SetFloat("_DecalAmount", 1f);
		door.transform.GetChild(0).GetComponent<Renderer>().material.SetFloat("_DecalAmount", 1f);
		busRoof.transform.GetChild(0).GetComponent<Renderer>().material.SetFloat("_DecalAmount", 1f);

		busBoss.GetComponent<Renderer>().material.SetTexture("_DecalTex", destroyedTexture);
		door.transform.GetChild(0).GetComponent<Renderer>().material.SetTexture("_DecalTex", destroyedTexture);
		busRoof.transform.GetChild(0).GetComponent<Renderer>().material.SetTexture("_DecalTex", destroyedTexture);

		s_busEngine.GetAudioSource().Stop();
		s_busDrag.GetAudioSource().Stop();

		// These names match the string-started coroutines; coroutines started by reference, such
		// as Throw and SpillOil, keep running.
		StopCoroutine("SpawnRocks");
		StopCoroutine("HandleBusAnimation");
		StopCoroutine("BusBreakDown");

		busAnimator.SetAnimatorSpeed(0f);
		sparks.enableEmission = false;
		LeanTween.moveLocal(busBoss, new Vector3(0f, 0.6f, 0f), 0.5f).setEase(LeanTweenType.easeOutQuad);

		// Level colliders 1 and 2 are off for the pieces' flight and come back 4 s later;
		// OnChallengeDestroy also turns them on.
		GameManager.gameManager.levelColliders.GetChild(1).gameObject.SetActive(false);
		GameManager.gameManager.levelColliders.GetChild(2).gameObject.SetActive(false);
		// The shrunken collider lets the wreck take up less space.
		busBoss.GetComponent<BoxCollider> ().size *= 0.5f;

		for (int i = 0; i < busFallOff.Count; i++) {
			FallOff(busFallOff[i]);
			yield return new WaitForSeconds(0.05f);
		}

		LeanTween.moveLocal(busBoss, new Vector3(0f, 0f, 0f), 0.5f).setEase(LeanTweenType.easeSpring);
		yield return new WaitForSeconds(4f);
		GameManager.gameManager.levelColliders.GetChild(1).gameObject.SetActive(true);
		GameManager.gameManager.levelColliders.GetChild(2).gameObject.SetActive(true);


		SetProgress((float)hits / (float)maxHits + 0.001f);
	}
	/// <summary>
	/// Launches a piece outward along its local offset times 0.6, with a random upward speed of 2
	/// to 6. For example, local (1, 0.5, -2) becomes (0.6, random, -1.2).
	/// </summary>
	void FallOff(GameObject piece){
		Vector3 startVelocity = piece.transform.localPosition * 0.6f;
		startVelocity.y = Random.Range(2f, 6f);
		piece.AddComponent<Rigidbody>();
		piece.AddComponent<BoxCollider>();
		piece.transform.parent = transform;
		piece.GetComponent<Rigidbody> ().velocity = startVelocity;
		piece.layer = 12;
	}

	/// <summary>
	/// Springs the bus through four lerps: to angle × 1.3 in 0.1 s, back to angle in 0.05 s, a 0.03
	/// s hold, to rest minus angle × 0.3 in 0.2 s, then to rest in 0.1 s. With (0, 0, -25) the z
	/// offset goes -32.5, -25, +7.5, 0.
	/// </summary>
	IEnumerator TiltBus(Vector3 angle){
        Quaternion newRotation = Quaternion.Euler(busRotation + angle);
        Quaternion newRotationSpring = Quaternion.Euler((busRotation + (angle * 1.3f)));

		// Because hits only grows, this branch runs only on the tilt for that single hit. It sets
		// the lopsided rest pose, turns RL_wheel into a loose physics object, and starts the
		// sparks and wheel voice line. The two overshoot targets above use the old rest pose,
		// while the settle targets below use the new one.
		if(hits == (breakeDown2 - 2)){

		busRotation = new Vector3 (354.0394f, 359.3742f, 8.258955f);
		busBoss.transform.localPosition = new Vector3(0f, 0.16f, 0f);
		RR_wheel.transform.localPosition = new Vector3(0.453f, 0.043f, -0.922f);
		FR_wheel.transform.localPosition = new Vector3(0.381f, -0.086f, 0.74f);

		RL_wheel.GetComponent<Animation>().enabled = false;
		RL_wheel.AddComponent<Rigidbody>();
		RL_wheel.AddComponent<BoxCollider>();
		RL_wheel.transform.parent = transform;
		RL_wheel.layer = 12;

		otherWheel.SetActive(false);
		otherSparks.enableEmission = true;

		StartCoroutine(FadeOutWheel());

        sparks.enableEmission = true;
        wheelOff = true;
        
        s_WheelOff.PlaySound(0f, false);

		if(finnTalking){
			currentLine.Stop();
		}
        
        float disableActor = 0.30f;
        s_Losewheel.PlaySound(disableActor, false);
		StartCoroutine(StartTalking(s_Losewheel.GetComponent<AudioSource>()));
        
		s_busDrag.SetVolume(wheelOff ? 0.35f : 0f);
		otherBusDrag.SetVolume(wheelOff ? 0.35f : 0f);
		}




        // The lerps start from the current rotation, so a tilt that interrupts another continues
        // smoothly from wherever the bus is.
        Quaternion startRotation = busBoss.transform.localRotation;
        Quaternion endRotation = Quaternion.Euler(busRotation);
        Quaternion endRotationSpring = Quaternion.Euler((busRotation - (angle * 0.3f)));
		for (float seconds = 0; seconds < 0.1f; seconds += Time.deltaTime) {
			busBoss.transform.localRotation = Quaternion.Lerp(startRotation, newRotationSpring, (seconds / 0.1f));
			yield return null;
		}
		for (float seconds = 0; seconds < 0.05f; seconds += Time.deltaTime) {
			busBoss.transform.localRotation = Quaternion.Lerp(newRotationSpring, newRotation, (seconds / 0.05f));
			yield return null;
		}

		yield return new WaitForSeconds (0.03f);

		for (float seconds = 0; seconds < 0.2f; seconds += Time.deltaTime) {
			busBoss.transform.localRotation = Quaternion.Lerp(newRotation, endRotationSpring, (seconds / 0.2f));
			yield return null;
		}
		for (float seconds = 0; seconds < 0.1f; seconds += Time.deltaTime) {
			busBoss.transform.localRotation = Quaternion.Lerp(endRotationSpring, endRotation, (seconds / 0.1f));
			yield return null;
		}	
		busBoss.transform.localRotation = endRotation;
		yield return new WaitForSeconds (0.01f);
	}

	/// <summary>
	/// A number of -1 throws forever; any other number throws that many times. A throw starts only
	/// when none is in progress, the bus is intact and active, and it is within about 26.5 units of
	/// the world origin (squared distance under 700).
	/// </summary>
	IEnumerator Throw(int number){

		if(number == -1){
			while(true){
				if(!throwing && !busDestroyed && busBoss.transform.parent.gameObject.activeInHierarchy){
					if(busBoss.transform.position.sqrMagnitude < 700f){
						StartCoroutine(ThrowAtPlayer());
					}
				}
				yield return new WaitForSeconds(Random.Range(3.2f,4.7f));
			}
		}

		for(int i = 0; i < number; i++){
			if(!throwing && !busDestroyed && busBoss.transform.parent.gameObject.activeInHierarchy){
				if(busBoss.transform.position.sqrMagnitude < 700f){
					StartCoroutine(ThrowAtPlayer());
				}
			}
			yield return new WaitForSeconds(Random.Range(2.5f,4f));
		}
	}

	IEnumerator SpawnHippies(){

		if(!finnTalking){

			s_SpawnHippies.PlaySound(0f, false);
			StartCoroutine(StartTalking(s_SpawnHippies.GetComponent<AudioSource>()));
		}

		// Refills the face pool, which holds enough faces for the two or three spawns below.
		hippieFaces = new List<int>() {13, 40, 41, 42} ;

		SpawnHippie(true);
		yield return new WaitForSeconds(0.3f);
		SpawnHippie(false);

		if(hits >= breakeDown2 && challengeDifficulty != ChallengeDifficulty.CASUAL){
			yield return new WaitForSeconds(0.3f);
			SpawnHippie(false);
		}

		//set all hippie's teammates to eachother
		for (int i = 0; i < hippieSpawns.Count; i++) {
			// Every hippie gets the same list instance, so later removals from hippieSpawns also
			// change their teammates.
			hippieSpawns[i].AIscript.teammates = hippieSpawns;
		}
	}

	/// <summary>
	/// Jitters x and z by up to ±3° about every 0.01 s for the given time, then restores the
	/// starting angles.
	/// </summary>
	IEnumerator ShakeBusRotation(float time){
		Vector3 startRotation = busBoss.transform.localEulerAngles;
		for(float seconds = 0f; seconds < time; seconds += Time.deltaTime){

			busBoss.transform.localEulerAngles = startRotation + new Vector3(3f * Random.Range(-1f, 1f), 0f, 3f * Random.Range(-1f, 1f));

			yield return new WaitForSeconds(0.01f);
		}
		busBoss.transform.localEulerAngles = startRotation; 
	}

	IEnumerator BusBreakDown(){
		breakingDown = true;
		wallCollider.SetActive(true);

		StartCoroutine(Throw(1));
		// Over 1 s, path speed, wheel spin and engine volume fall linearly from full to 0.
		for(float seconds = 0f; seconds < 1f; seconds += Time.deltaTime){
			float alpha = 1f - Mathf.Clamp01(seconds / 1f);

			busAnimator.SetAnimatorSpeed(alpha * busAnimationSpeed);
			SetWheelsSpeed(alpha);
			s_busEngine.SetVolume(alpha * 0.25f);
			s_busDrag.SetVolume(wheelOff ? alpha * 0.35f : 0f);
			yield return null;
		}

		killTrigger.enabled = false;
		busAnimator.SetAnimatorSpeed(0f);
		// Stores the spark state so that a lost wheel keeps sparking after the bus returns.
		bool sparksEnabled = sparks.enableEmission;
		sparks.enableEmission = false;

		BallManager.ballManager.ToggleBallSpawn(true);
		StartCoroutine(SpawnHippies());

		yield return new WaitForSeconds(0.2f);
		s_Starting.PlaySound(0f, false);

		// Each shake first stops the previous shake and any tilt, then starts from busRotation so
		// the offsets do not build up.
		for(int i = 0; i < 2; i++){
			StopCoroutine("ShakeBusRotation");
			busBoss.transform.localEulerAngles = busRotation;
			StopCoroutine("TiltBus");
			StartCoroutine("ShakeBusRotation", 0.8f);
			yield return new WaitForSeconds(1.5f);
			s_Starting.PlaySound(0f, false);
		}

		StopCoroutine("ShakeBusRotation");
		busBoss.transform.localEulerAngles = busRotation;
		StopCoroutine("TiltBus");
		StartCoroutine("ShakeBusRotation", 0.8f);
		yield return new WaitForSeconds(1.5f);


		yield return StartCoroutine(BusDriveOut());

		//spawn other bus
		otherBusRender.material = busBoss.GetComponent<Renderer>().material;

		SkinnedMeshRenderer busRender = busBoss.GetComponent<SkinnedMeshRenderer>();

		for(int i = 0; i < 4; i++){
			otherBusRender.SetBlendShapeWeight(i , busRender.GetBlendShapeWeight(i));
		}

		while(hippieSpawns.Count > 0){

			if(roundAbout.bus == null){
				roundAbout.SpawnBus(otherBus);
				roundAbout.bus.transform.parent = transform;
			}
			yield return null;
		}

		BallManager.ballManager.ToggleBallSpawn(false);
		BallManager.ballManager.ResetBalls();

		for(int i = 0; i < challengee.Count; i++){
			// Removes only ordinary balls; stun balls, which can damage the bus, stay with the
			// players.
			if(challengee[i].playerShoot.hasBall && !challengee[i].playerShoot.stunBall){
				challengee[i].playerShoot.RemoveBall();
			}
		}

		// Clearing the trail time before the bus is moved back keeps the trails from drawing a
		// streak across the field.
		trailL.time = 0;
		trailR.time = 0;

		while(roundAbout.bus || drivingOut){
			yield return null;
		}
		
		busAnimator.gameObject.SetActive(true);
		busAnimator.SetAnimatorSpeed(0f);

		busReenter = true;

		// Waits one physics step after reactivating the animator before showing the bus.
		yield return new WaitForFixedUpdate();
		busBoss.SetActive(true);

		// After the second breakdown, the bus keeps throwing without end.
		if(hits >= breakeDown2){
			StartCoroutine(Throw(-1));
		}

		s_busEngine.PlaySound(0f, false);
		s_busEngine.SetVolume(0.25f);
		s_busDrag.SetVolume(wheelOff ? 0.35f : 0f);

		killTrigger.enabled = true;
		wallCollider.SetActive(false);
		sparks.enableEmission = sparksEnabled;

		for(float seconds = 0f; seconds < 0.5f; seconds += Time.deltaTime){
			// This works out to seconds / 0.5, so speeds ramp up from 0 to full over half a
			// second.
			float alpha = 1f - Mathf.Clamp01(1f - seconds / 0.5f);

			busAnimator.SetAnimatorSpeed(alpha * busAnimationSpeed);
			SetWheelsSpeed(alpha);
			
			yield return null;
		}
		trailL.time = 1.5f;
		trailR.time = 1.5f;

		busAnimator.SetAnimatorSpeed(busAnimationSpeed);

		busAnimationNumber++;
		busAnimator.SelectPath(busAnimationNumber);
		breakingDown = false;
	}

	/// <summary>
	/// Picks the first of three exits whose forward direction differs least in angle from the bus's
	/// heading. It steers toward that exit until within about 7 units or 5°, then turns to match
	/// the exit's rotation, driving forward for 4 s. Afterwards it hides the bus and puts it back
	/// at its start pose.
	/// </summary>
	IEnumerator BusDriveOut(){
		drivingOut = true;
		pushTrigger.SetActive(true);
		Transform busParent = busBoss.transform;
		busFollow.parent = busParent;

		//find closest exit
		int nearestExit = -1;
		float nearAngle = 360f;
		for(int i = 0; i < 3; i++){
			float tempAngle = Mathf.Abs(PriritixMath.FullAngleV3(busParent.forward, exits[i].forward));
			if(tempAngle < nearAngle){
				nearAngle = tempAngle;
				nearestExit = i;
			}
		}

		Vector3 startPos = busParent.localPosition;
		Quaternion startRot = busParent.localRotation;

		//drive it out, and rotate the bus while moving forward
		float angle = PriritixMath.FullAngleV3(exits[nearestExit].position - busParent.position, exits[nearestExit].up);
		bool nearPoint = false;
		// After WaitForFixedUpdate, Time.deltaTime equals the fixed step, so the loop lasts 4 s of
		// simulated time, with speed ramping up to 50 units per second over the first second.
		for(float seconds = 0f; seconds < 4f; seconds += Time.deltaTime){

			Vector3 difVector = exits[nearestExit].position - busParent.position ;
			difVector.y = 0;
			difVector = difVector.normalized;

			angle = PriritixMath.FullAngleV3(difVector , exits[nearestExit].forward);

			if(!nearPoint){
				Quaternion newRotation = Quaternion.FromToRotation(Vector3.forward, difVector);
				busParent.rotation = Quaternion.Lerp(busParent.rotation, newRotation , Time.fixedDeltaTime * 40f * (Mathf.Clamp01(seconds)));

				if((exits[nearestExit].position - busParent.position).sqrMagnitude < 50f){
					nearPoint = true;
				}else if(Mathf.Abs(angle) < 5f){
					nearPoint = true;
				}

			}else{
				busParent.rotation = Quaternion.Lerp(busParent.rotation, exits[nearestExit].rotation, Time.fixedDeltaTime * 6f * Mathf.Clamp01(seconds));
			}

			busParent.position += busParent.forward * Time.fixedDeltaTime * 50f * Mathf.Clamp01(seconds);
			SetWheelsSpeed(Mathf.Clamp01(seconds));
			s_busEngine.SetVolume(Mathf.Clamp01(seconds) * 0.25f);
			s_busDrag.SetVolume(wheelOff ? Mathf.Clamp01(seconds) * 0.35f : 0f);

			yield return new WaitForFixedUpdate();
		}

		busAnimator.SetAnimatorSpeed(0f);
		yield return new WaitForFixedUpdate();
		busParent.gameObject.SetActive(false);
		busParent.localPosition = startPos;
		busParent.localRotation = startRot;
		// busFollow was attached to the bus for the drive-out and now goes back under the bus
		// parent, reset to zero.
		busFollow.parent = busBoss.transform.parent;
		busFollow.localPosition = Vector3.zero;
		busFollow.localEulerAngles = Vector3.zero;
		busAnimator.gameObject.SetActive(false);

		yield return new WaitForFixedUpdate();
		pushTrigger.SetActive(false);
		drivingOut = false;
	}

	/// <summary>
	/// When neither a breakdown nor a running path is active, this resumes the path or starts
	/// busAnimationNumber again. Those branches do not yield, so the loop relies on
	/// GetAnimatorSpeed reporting the speed just set.
	/// </summary>
	IEnumerator HandleBusAnimation(){

		while(true){

			if(breakingDown == true){
				yield return null;
			}else if(busAnimator.GetAnimatorSpeed() > 0f){
				yield return null;
			}else if(busReenter){

				busReenter = false;
				busAnimator.SetAnimatorSpeed(busAnimationSpeed);

			}else{

				busAnimator.SelectPath(busAnimationNumber);
				busAnimator.SetAnimatorSpeed(busAnimationSpeed);
			}
		}
	}

	IEnumerator SpawnRocks(){

		// Every 3 s, adds a rock at a random spot with x and z from -20 to 19, as long as fewer
		// than 5 exist and no hippie is alive. Each rock grows from 0.1 to 0.9 scale over 0.5 s.
		while(!challengeEnded){

			if(rockList.Count < 5 && hippieSpawns.Count == 0){
				
				GameObject rock = Instantiate(rockPrefab, 
				                              new Vector3(Random.Range(-20, 20), 0f, Random.Range(-20, 20)), 
				                              Quaternion.Euler(new Vector3(0f, Random.Range(0, 360), 0f))) as GameObject;


				rock.transform.parent = transform;
				rock.transform.localScale = new Vector3(0.1f, 0.1f, 0.1f);
				LeanTween.scale(rock, Vector3.one * 0.9f, 0.5f);

				rockList.Add(rock);
				
				s_SpawnMushroom.PlaySound(0f, false);

			}

			yield return new WaitForSeconds(3f);

			// Drops rocks destroyed elsewhere before checking positions.
			rockList.RemoveAll(item => item == null);

			for(int i = 0; i < rockList.Count; i++){

				// At most one rock is retired each pass: the first that is beyond about 28 units
				// from the origin or has fallen below y = -5. It shrinks to zero and is removed
				// from the list.
				if(rockList[i].transform.position.sqrMagnitude > 790f){
					LeanTween.scale(rockList[i], Vector3.zero, 1f);
					rockList.Remove(rockList[i]);
					break;
				}

				if(rockList[i].transform.position.y < -5f){
					LeanTween.scale(rockList[i], Vector3.zero, 1f);
					rockList.Remove(rockList[i]);
					break;
				}
			}
		}
	}

	IEnumerator SpillOil(){
		while(true){
			// Plays the spill sound on every pass, but puddles appear only while the bus is
			// active.
			yield return new WaitForSeconds(Random.Range(2.7f, 4.7f));
			s_Oil.PlaySound(0f, false);
			// The integer range gives 2 to 6 puddles, placed along one random direction 1.25 units
			// apart, so the first sits under the bus.
			int oilAmount = Random.Range(2, 7);
			if (busBoss.activeInHierarchy) {
				for(int i = 0; i < oilAmount; i++){
					GameObject oil = ObjectPool.instance.GetObjectForType("Oil", false);

					Vector3 randomVector = new Vector3(Random.Range(-1f ,1f), 0f, Random.Range(-1f ,1f));
					Vector3 oilPos = busBoss.transform.position + (randomVector.normalized * i * 1.25f);
					// Each puddle sits 1/600 higher than the one before, so newer puddles lie
					// slightly above older ones.
					oilPos.y = -0.6f + (addedOil.Count / 600f);
					oil.transform.position = oilPos;
					oil.transform.parent = transform;

					// The integer range 80 to 119 gives a factor from 0.8 to 1.19.
					oil.GetComponent<Slippery> ().Instantiate ((float)Random.Range (80, 120)/100f);
					oil.GetComponent<Slippery>().StartCoroutine(oil.GetComponent<Slippery>().FadeOut(oilSpillDecay + i/10f));

					addedOil.Add(oil.GetComponent<Slippery> ());
				}
			}
		}
	}

	/// <summary>
	/// Marks a line as playing for its clip's length; without a clip, the flags clear at once.
	/// </summary>
	IEnumerator StartTalking(AudioSource audioSource){
		finnTalking = true;
		
		currentLine = audioSource;
		
		if(currentLine.clip){
			yield return new WaitForSeconds(currentLine.clip.length);
		}
		
		currentLine = null;

		finnTalking = false;
		yield return null;
	}
}
