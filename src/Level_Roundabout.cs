using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Level script, controls the logic of loading items, scripts and graphics
/// that are specific to this level, level also controls music, which is
/// directly tied to each level instead of the game manager.
/// </summary>
public class Level_Roundabout : Level
{
	/// <summary>
	/// The beehive prefab.
	/// </summary>
	public GameObject beehivePrefab;

	/// <summary>
	/// The instantiated beehive gameobject.
	/// </summary>
	public GameObject beehive;

	/// <summary>
	/// A list of benches that are able to break.
	/// </summary>
	public List<Breakable> benches = new List<Breakable> ();

	/// <summary>
	/// A list of the beehive gameobjects that will spawn.
	/// </summary>
	List<GameObject> beehives = new List<GameObject>();

	/// <summary>
	/// A list of positions that the beehive can spawn.
	/// </summary>
	public List<Transform> beeSpawnTransforms = new List<Transform>();

	/// <summary>
	/// Total time before another beehive is allowed to spawn.
	/// </summary>
	float beehiveRespawnTime = 11.0f;

	/// <summary>
	/// Will the level spawn the beehive.
	/// </summary>
	public bool canSpawnBee = true;

	/// <summary>
	/// The bus prefab.
	/// </summary>
	public GameObject busPrefab;

	/// <summary>
	/// The instantiated bus gameobject.
	/// </summary>
	public GameObject bus;

	/// <summary>
	/// A list of possible rotations that the bus can respawn.
	/// </summary>
	List<float> busSpawnRotation = new List<float>();

	/// <summary>
	/// The total time taken before the bus is able to respawn.
	/// </summary>
	float busRespawnTime = 9.5f;

	/// <summary>
	/// Environment sound references.
	/// </summary>
	public SoundScript s_Environment, s_HiveDetach, s_HiveShake;

	/// <summary>
	/// Is the beehive in the respawning process.
	/// </summary>
	bool beeRespawning;

	/// <summary>
	/// Is the bus in the respawning process.
	/// </summary>
	bool busRespawning;

	/// <summary>
	/// The index of the beehive that previous spawned.
	/// </summary>
	int lastBeeSpawn = -1;

	/// <summary>
	/// The renderer of the water, its texture is scrolled every frame.
	/// </summary>
	public Renderer waterRender;

	/// <summary>
	/// The swan that swims around the level.
	/// </summary>
	public SwanAnimator swimmingSwan;

	/// <summary>
	/// The current texture offset of the water.
	/// </summary>
	float waterOffset;

	void Start ()
	{
		s_Environment.PlaySound (0, false);

		//Create a list of rotations that the bus will use when it respawns.
		busSpawnRotation.Add (60);
		// Bus headings are 120 degrees apart; one is chosen at random for each spawn.
		busSpawnRotation.Add (180);
		busSpawnRotation.Add (300);
	}

	/// <summary>
	/// Respawn all the beehives that are supposed to spawn.
	/// Called when the level is reset.
	/// </summary>
	void ResetBeehives ()
	{
		//Destroy the existing beehive
		if (beehive)
			Destroy (beehive);

		//Stop the beehive from being respawned.
		StopCoroutine("RespawnBeehive");

		//Destroy existing beehives
		for (int i = 0; i < beehives.Count; i++) {
			if (beehives [i])
				Destroy (beehives [i]);
		}

		//Clear list
		beehives = new List<GameObject> ();

		//Create a new beehive from a prefab, then set its transform, then add it to the list
		for (int i = 0; i < beeSpawnTransforms.Count; i++) {
			// The spawned hives stay idle until RespawnBeehive picks one and calls Activate on it.
			beehive = Instantiate (beehivePrefab, beeSpawnTransforms [i].position, Quaternion.identity) as GameObject;
			beehive.transform.eulerAngles = beeSpawnTransforms [i].eulerAngles;
			beehive.transform.parent = transform;
			beehives.Add (beehive);
		}

		//Remove the beehive reference to declare it as being unused.
		beehive = null;

		//Allow spawning and say that it isnt respawning.
		beeRespawning = false;
		canSpawnBee = true;
	}

	/// <summary>
	/// Used to reset the level to default when the game is reset.
	/// </summary>
	public override void ResetLevel ()
	{
		ResetBeehives ();
		base.ResetLevel ();
	}

	/// <summary>
	/// Returns the number of benches that have been destroyed.
	/// </summary>
	/// <returns>The destroyed benches.</returns>
	public int GetDestroyedBenches ()
	{
		int total = 0;

		for (int i = 0; i < benches.Count; i++)
			if (benches [i].IsBroken ())
				total++;

		return total;
	}

	/// <summary>
	/// Makes all the level hazard scripts show and activate their event
	/// methods.
	/// </summary>
	public override void EnableLevelUnique ()
	{
		base.EnableLevelUnique ();

		swimmingSwan.Swim ();

		//Reset the benches if they are enabled, otherwise remove them.
		if (levelHazards [2].enabled) {
			foreach (Breakable bench in benches)
				bench.ResetBench ();
		} else {
			RemoveBenches (true);
		}

		ResetBeehives();
	}

	/// <summary>
	/// Removes all the level hazards that can currently be shown.
	/// </summary>
	public override void RemoveRandomLevelHazards ()
	{
		base.RemoveRandomLevelHazards ();

		ResetBeehives ();
	}

	void FixedUpdate ()
	{
		//While a round is being played, respawn the beehive and the bus
		//when they are enabled and not already respawning.
		if (!GameManager.gameManager.roundEnded && !GameManager.gameManager.starting) {
			

			// beeRespawning blocks a second coroutine until the whole drop sequence has finished.
			if (levelHazards [1].enabled && canSpawnBee && !beehive && !beeRespawning) {
				StartCoroutine ("RespawnBeehive");
			}

			if (levelHazards [0].enabled && !busRespawning && !bus) {
				StartCoroutine ("respawnBus");
			}

		}

		//Scroll the water texture
		waterOffset -= 0.002f;
		waterRender.material.SetTextureOffset ("_MainTex", new Vector2 (0, waterOffset));
	}

	/// <summary>
	/// Activates the level, called when a level is started
	/// </summary>
	public override void RunBetweenRoundsUnique ()
	{
		base.RunBetweenRoundsUnique ();

		canSpawnBee = true;

		if (!levelHazards [1].enabled && beehive) {
			Destroy (beehive);
		}

		//Enables all the beehives that are scene.
		ActivateBeeHives (true);

		//Reset the benches if they are enabled, otherwise remove them.
		if (levelHazards [2].enabled) {
			foreach (Breakable bench in benches)
				bench.ResetBench ();
		} else {
			RemoveBenches (true);
		}
	}

	/// <summary>
	/// Removes all the benches from the level.
	/// </summary>
	/// <param name="fast">If set to <c>true</c> removes them instantly.</param>
	public void RemoveBenches (bool fast = false)
	{
		foreach (Breakable bench in benches)
			bench.RemoveBench (fast);
	}

	/// <summary>
	/// Turns all the beehives gameobjects within the level to active.
	/// </summary>
	/// <param name="set">If set to <c>true</c> turns them all on.</param>
	public void ActivateBeeHives (bool set)
	{
		for (int i = 0; i < beehives.Count; i++) {
			if (beehives [i])
				beehives [i].SetActive (set); 
		}
	}

	/// <summary>
	/// Coroutone used to respawn the beehive
	/// </summary>
	IEnumerator RespawnBeehive ()
	{
		canSpawnBee = false;
		beeRespawning = true;

		yield return new WaitForSeconds (beehiveRespawnTime);


		// The hive is only dropped if the round is still running and the hazard is still enabled
		// once the wait is over.
		if (!GameManager.gameManager.roundEnded && levelHazards [1].enabled) {

			//Select a spawn position, make sure it isnt the same as the
			//last spawned position
			int randomPos = Random.Range (0, beeSpawnTransforms.Count);
		
			// With a single spawn transform and lastBeeSpawn already 0, Random.Range only ever
			// returns 0, so this loop never exits.
			while (randomPos == lastBeeSpawn)
				randomPos = Random.Range (0, beeSpawnTransforms.Count);

			lastBeeSpawn = randomPos;

			//Set the new beehive
			beehive = beehives [randomPos];

			//Activate
			beehive.GetComponent<Beehive> ().Activate ();

			yield return new WaitForSeconds (0.6f);

			//Shake
			iTween.ShakePosition (beehive, new Vector3 (0.25f, 0, 0.25f), 1);
			s_HiveShake.PlaySound (0, false);
						
			yield return new WaitForSeconds (1.1f);

			//Make it fall and explode off in a random direction
			beehive.GetComponent<Rigidbody> ().useGravity = true;
			s_HiveDetach.PlaySound (0, false);


			// Launches the hive away from the level origin: the direction from the hive toward the
			// origin, turned up to 30 degrees either way and scaled to a speed of 8.
			Vector3 newVelocity = Quaternion.Euler (0, Random.Range (-30f, 30f), 0) * -beehive.transform.position.normalized * 8;

			//Force that it always moves up
			newVelocity.y = 5;
		
			beehive.GetComponent<Rigidbody> ().velocity = newVelocity;

			yield return new WaitForSeconds (4);

				
			//Create a new beehive
			GameObject newBeehive = Instantiate (beehivePrefab, beeSpawnTransforms [randomPos].position, Quaternion.identity) as GameObject;

			newBeehive.transform.eulerAngles = beeSpawnTransforms [randomPos].eulerAngles;
			newBeehive.transform.parent = transform;
			// The fallen hive stays in the scene and is not destroyed here; only the list slot
			// moves to the new hive, so a later ResetBeehives no longer reaches the old one.
			beehives [randomPos] = newBeehive;
			iTween.ScaleFrom (newBeehive, iTween.Hash ("scale", new Vector3 (0.1f, 0.1f, 0.1f), "time", 3));
		}

		beeRespawning = false;
	}

	/// <summary>
	/// A coroutine used to respawn the bus.
	/// </summary>
	IEnumerator respawnBus ()
	{
		busRespawning = true;
		yield return new WaitForSeconds (busRespawnTime);

		if (!GameManager.gameManager.roundEnded && levelHazards [0].enabled) {
			SpawnBus (null);
		}
		busRespawning = false;
	}

	/// <summary>
	/// Instantiates a new bus away from view and causes it to have a random
	/// rotation, position and animation.
	/// </summary>
	public void SpawnBus (GameObject cutsomBusPrefab = null)
	{
		//If the custom bus prefab is null then used the default prefab
		if (cutsomBusPrefab == null) {
			bus = Instantiate (busPrefab, new Vector3 (0, 0, 0), Quaternion.identity) as GameObject;
		} else {
			bus = Instantiate (cutsomBusPrefab, new Vector3 (0, 0, 0), Quaternion.identity) as GameObject;
			bus.SetActive (true);
		}

		bus.transform.parent = transform;
		bus.transform.eulerAngles = new Vector3 (0, busSpawnRotation [Random.Range (0, busSpawnRotation.Count)], 0);
				
		//Play a random animation
		Animation anim = bus.GetComponentInChildren<Animation> ();
		int randomAnim = Random.Range (1, 4);
		// Random.Range with ints excludes the upper bound, so randomAnim is 1 to 3 and the clip
		// names are "01", "02" or "03".
		anim.Play ("0" + randomAnim.ToString ());

		//Destroy time differs for each animation
		switch (randomAnim) {
		case 1:
			Destroy (bus, 5.5f);
			break;
		case 2:
			Destroy (bus, 6.5f);
			break;
		case 3:
			Destroy (bus, 8);
			break;
		}

		//Get a reference to the bus ai event script, used to make the characters dive
		PlayerEventAI playerAI = bus.GetComponentInChildren<PlayerEventAI> ();

		//Broadcast out to the characters to start avoiding
		for (int i = 0; i < GameManager.gameManager.Characters.Count; i++) {
			if (GameManager.gameManager.Characters [i])
				GameManager.gameManager.Characters [i].BroadcastMessage ("StartAvoidBus", new object[]{playerAI, randomAnim == 2 ? 1 : -1}); 
		}

		for (int i = 0; i < GameManager.gameManager.CharactersSpecial.Count; i++) {
			if (GameManager.gameManager.CharactersSpecial [i])
				GameManager.gameManager.CharactersSpecial [i].BroadcastMessage ("StartAvoidBus", new object[]{playerAI, randomAnim == 2 ? 1 : -1}); 
		}
	}

}
