using UnityEngine;
using System.Collections;

/// <summary>
/// Drives one boner event from its own child object: a 0.45 second jitter, then up to
/// manipulateTime seconds of steering, then a straight wobbling run until the parent is destroyed
/// 11.5 seconds after Instantiate.
/// </summary>
public class PlayerEvent_Boner : PlayerEvent {

	// calculates the time first the slippery of a boner will spawn
	private float nextSlippery;

	// saves the most recent time the slippery of a boner spawned
	private float lastSlippery;

	// direction the boner is heading to
	private Vector3 forwardDir;

	// speed of the produced boner
	public float speed = 10f;

	// prevents slippery sinking into the ground for over 0.1 in one spot
	private float slipperyY = -0.3f;

	// time the player is able to manipulate the direction of the boner
	public float manipulateTime = 5f;

	// time the boner is spawned
	private float spawnTime;
	
	// if true, the boner is in spawning mode and only jitters in place
	private bool newlySpawned = true;
	// ragdoll reference for boner character
	public Rigidbody ragdoll;
	
	// ragdoll game object that can be (de)activated 
	public GameObject ragdollObj;
	
	// skeleton game object that can be (de)activated
	public GameObject skeletonObj;
	
	// boner texture
	public Texture2D bonerTexture;
	
	// send player move reference
	private PlayerMove sender;

	// has the boner been hit by a (flying) box
	private bool hit;

	// explosion particle effect
	public ParticleSystem explosion;

	// head game object of the skeleton boners
	public GameObject skeletonHead;

	// wrapper to spawn boner parameters and settings
	private void Instantiate() {
		// destroy the boner soon
		Destroy(transform.parent.gameObject, 11.5f);

		// let the boner head to the direction's player is facing at spawning
		forwardDir = transform.forward;

		// starts the boner as a newly spawned one -> it only jitters in place for a short moment
		StartCoroutine(NewlySpawned());

		// sets spawning time
		spawnTime = Time.time;

		// get instance game script and all its settings / GameInstance.cs
		if(transform.parent.GetComponent<GameInstance>().sender.GetComponent<PlayerMove>()) {
			// Only a sender that has a PlayerMove gets steering input; without one, steering in
			// FixedUpdate works only for an AI instance.
			sender = transform.parent.GetComponent<GameInstance>().sender.GetComponent<PlayerMove>();
			// if player character does not uses customized animators, update texture for the ragdoll
			if(!sender.customAnimators) {
				// The plain ragdoll keeps the sender's looks, so only the skeleton branch needs
				// the ragdoll field swapped below.
				transform.parent.GetComponent<GameInstance>().UpdatePlayerVisuals(ragdollObj.GetComponent<PlayerVisuals>());
				// destroy the skeleton object which is not needed here
				Destroy(skeletonObj);
			} else {
				// use a skeleton version of the ragdoll (head can fall off)
				ragdollObj.SetActive(false);
				skeletonObj.SetActive(true);
				if (GameManager.gameManager.teamMode)
				{
					// Team colors are applied only in team mode; otherwise the skeleton keeps its
					// prefab colors.
					skeletonObj.GetComponent<CustomAnimator>().SetTeamColors(sender.playerTeam);
				}
				// The child indices must match the skeleton prefab hierarchy, or ragdoll points at
				// the wrong body part and the wobble force in FixedUpdate misses.
				ragdoll = skeletonObj.transform.GetChild(0).GetChild(2).GetChild(0).GetComponent<Rigidbody>();

				StartCoroutine( SkeletonHeadFallOff() );
			}
		}

		// update ragdoll shamed expression
		if(ragdollObj.activeInHierarchy)
			ragdollObj.GetComponent<PlayerVisuals>().ForceExpression(BaseAnimator.FacialExpressions.Shamed, false);
		
	}

	/// <summary>
	/// After 2 to 5 seconds the head drops off with a two in three chance, since Random.Range(0, 3)
	/// returns 0, 1 or 2.
	/// </summary>
	private IEnumerator SkeletonHeadFallOff() {
		yield return new WaitForSeconds(Random.Range(2f, 5f));
		if(Random.Range(0, 3) != 0) {

			// The joint is removed and the head re-parented, so it falls freely but is still
			// destroyed along with the event's parent.
			Destroy(skeletonHead.GetComponent<CharacterJoint>());
			skeletonHead.transform.parent = transform.parent;

			// Copies of the materials are made so the fade changes only this head, not every
			// object sharing the prefab material.
			var skeletonHeadMaterial = new Material(	skeletonHead.transform.GetChild(0).GetComponent<Renderer>().material);
			skeletonHead.transform.GetChild(0).GetComponent<Renderer>().material = skeletonHeadMaterial;
			skeletonHead.transform.GetChild(0).GetChild(0).GetComponent<Renderer>().material = skeletonHeadMaterial;

			var skeletonHeadBandMaterial = new Material( 	skeletonHead.transform.GetChild(0).GetChild(1).GetComponent<Renderer>().material );
			skeletonHead.transform.GetChild(0).GetChild(1).GetComponent<Renderer>().material = skeletonHeadBandMaterial;
			// decay process
			yield return new WaitForSeconds(2.5f);
			Color decayColor = Color.white;
			// The alpha shader is needed for the color alpha below to show as transparency.
			skeletonHeadMaterial.shader = Shader.Find("Priritix/AlphaVertexLitZ");
			skeletonHeadBandMaterial.shader = Shader.Find("Priritix/AlphaVertexLitZ");

			float decayTimer = 0f;
			// Fades linearly over one second of scaled time, then hides the head.
			while(decayTimer < 1) {
				float alpha = 1-decayTimer;
				decayColor.a = alpha;
				skeletonHeadMaterial.color = decayColor;
				skeletonHeadBandMaterial.color = decayColor;
				yield return null;
				decayTimer += Time.deltaTime;
			}
			skeletonHead.SetActive(false);
		}
	}

	// FixedUpdate is called once per physics frame -> 50 fps
	private void FixedUpdate() {
		if(!newlySpawned) {
			// steering during the manipulation time
			if(!hit && Time.time < spawnTime + manipulateTime) {
				// The stick must be pushed past 0.8 before steering starts, so small drift does
				// not turn the boner.
				if(sender && (sender.RS.magnitude > 0.8f || sender.LS.magnitude > 0.8f) || gameInstance.AI) {
					Vector3 lookVec = Vector3.zero;
					if(gameInstance.AI) {
						// An AI gets a zero vector, so the check below skips it and an AI boner is
						// never steered.
						lookVec = Vector3.zero;
						
					} else {
						lookVec = sender.RS + sender.LS;
					}
					if(lookVec != Vector3.zero) {
						
						lookVec.Normalize();

						// Inside a ±15 degree dead zone no turn happens; outside it the boner
						// turns 1 degree per physics step, scaled by timeScale.
						if(PriritixMath.FullAngle(lookVec, new Vector2(transform.forward.x, transform.forward.z)) < -15) {
							transform.eulerAngles += new Vector3(0, -1, 0) * Time.timeScale;
						}
						else if(PriritixMath.FullAngle(lookVec, new Vector2(transform.forward.x, transform.forward.z)) > 15) {
							transform.eulerAngles += new Vector3(0, 1, 0) * Time.timeScale;
						}
						forwardDir.Normalize();
					}
				}
			}
			if(hit) {
				// A hit boner spins 10 degrees per step while still moving along the bounce
				// direction set in HandleHit.
				transform.eulerAngles += new Vector3(0, 10, 0);
			} else {
				// Up to 3 degrees of random yaw each step gives the wobbling path.
				forwardDir = Quaternion.Euler(new Vector3(0, Random.Range(-3f, 3f), 0)) * transform.forward;

				if (forwardDir != Vector3.zero)
					transform.forward = forwardDir;
			}

			// Dividing by 70 turns speed into distance per step: with speed 10, about 0.14 units
			// plus up to 0.1 of random jitter on each axis.
			transform.position += (forwardDir*speed/70 + new Vector3(Random.Range(-0.1f, 0.1f), 0, Random.Range(-0.1f, 0.1f)))*Time.timeScale;
			// The body is moved through its transform, so its physics velocity is cleared each
			// step to stop it building up.
			GetComponent<Rigidbody>().velocity = Vector3.zero;
			ragdoll.GetComponent<Rigidbody>().AddForce(new Vector3(Random.Range(-100f, 100f),Random.Range(-100f, 100f),Random.Range(-100f, 100f))*15*Time.timeScale);



			if(!GameManager.gameManager.transactionManager.isTransactionInProgress()) {
				if(Time.time > lastSlippery + nextSlippery)
				{
					// Slippery patches spawn only within about 29 units of the origin (29² is
					// about 841, under 850).
					if (transform.position.x*transform.position.x + transform.position.z*transform.position.z < 850)
					{
						SpawnSlippery();
					}
					

				}
			}


		} else {
			// While newly spawned it only jitters up to 0.1 units on each axis.
			transform.position += new Vector3(Random.Range(-10, 11)/100f, 0, Random.Range(-10, 11)/100f)*Time.timeScale;
		}
	}

	
	private void OnCollisionEnter(Collision collision) {
		if(collision.gameObject.CompareTag("Streaker")) {
			
			// A streaker that runs into the boner has its challenge ended with false.
			collision.gameObject.transform.parent.GetComponent<PlayerEvent_Streaker>().EndChallenge(false);
		} else if(collision.gameObject.CompareTag("Challenge")) {
			StartCoroutine(HandleHit (collision.gameObject.transform.position));
		}
	}

	public void EndChallenge(Vector3 position) {
		if(!hit)
		{
			StartCoroutine(HandleHit(position));
		}
	}
	
	void SpawnSlippery() {
		// The loop bound is rolled again on every iteration, so the number of patches per call is
		// random and not evenly spread over 0 to 2.
		for(int i = 0; i < UnityEngine.Random.Range(0, 3); i++) {
			// Offsets run from -2 to 2 units on x and z.
			Vector3 newSpawnPos = transform.position+new Vector3(Random.Range(-10,11)/5f, 0, (float)Random.Range(-10, 11))/5f;
			newSpawnPos.y = 0f+slipperyY;
			// Each patch sits 0.001 higher than the last, so overlapping patches do not flicker;
			// after 100 patches the height wraps back to -0.3.
			slipperyY += 0.001f;
			if(slipperyY > -0.2f)
				slipperyY = -0.3f;
			GameObject newSlip = ObjectPool.instance.GetObjectForType("Slippery", false);
			newSlip.transform.position = newSpawnPos;
			newSlip.transform.eulerAngles += new Vector3(0, Random.Range(0, 360), 0);
			newSlip.GetComponent<Slippery>().Instantiate(Random.Range(80, 120)/100f, false);

			newSlip.GetComponent<Slippery>().StartCoroutine(
				newSlip.GetComponent<Slippery>().FadeOut(Random.Range(4f, 6f))
			);
		}


		lastSlippery = Time.time;
		// The next spawn comes 0.16 to 0.238 seconds later.
		nextSlippery = Random.Range(80,120)/500f;
	}

	private IEnumerator HandleHit(Vector3 position) {
		// Hits during the first 0.45 seconds are ignored.
		if(! newlySpawned) {
			if(!hit) {
				// Only the first hit stops, sounds and bounces; later hits just reverse the
				// direction.
				hit = true;
				float tempSpeed = speed;
				speed = 0;
				transform.parent.gameObject.GetComponent<GameInstance>().sound.GetComponent<AudioSource>().Stop();
				transform.parent.gameObject.GetComponent<GameInstance>().s_hitByBall.PlaySound(0f,false);
				// The boner stands still for 0.4 seconds, then comes back 1.4 times faster,
				// heading away from the hit point on the ground plane.
				float timer = 0.4f;
				while(timer >= 0) {
					yield return null;
					timer -= Time.deltaTime;
				}
				speed = tempSpeed;
				speed *= 1.4f;
				Vector3 newForward = position - transform.position;
				newForward.y = 0f;
				forwardDir = -newForward.normalized;

				GameManager.gameManager.textmanager.SpawnSmallText(ragdoll.transform.position, LanguageManager.languageManager.l.g_boxBreak);
			}else {
				forwardDir = -forwardDir;
			}
		
		}
	
	}

	/// <summary>
	/// Sets the flag again on start, so the jitter phase also covers the time until this coroutine
	/// runs.
	/// </summary>
	private IEnumerator NewlySpawned() {
		newlySpawned = true;
		yield return new WaitForSeconds(0.45f);
		newlySpawned = false;
	}
}
