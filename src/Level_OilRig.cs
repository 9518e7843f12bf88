/*
 * Runs the oil-rig stage and its three timed hazards: crates thrown in by the fisherman, wind
 * gusts, and flying oil balls that leave slippery patches. FixedUpdate starts each hazard while a
 * round is live, and each coroutine holds its own flag (boxSpawning, wind, oil) so that only one
 * of each kind runs at a time. Wind and oil start only at night. Lightning builds temporary ground
 * shadows in the parallel lists shadows and shadowsPos, and FixedUpdate keeps them under their
 * owners. Between rounds and on reset, coroutines remove oil and restore fallen wall boards, and
 * crates are reset.
 */
using Rewired;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class Level_OilRig : Level
{
	public GameObject oilPrefab;
	public GameObject windIndicatorAnimator;
	/// <summary>
	/// True from the start of ThrowRandomOil until its ball is pooled, which stops FixedUpdate from
	/// starting a second throw.
	/// </summary>
	bool oil;
	/// <summary>
	/// While true, FixedUpdate starts no wind gusts or oil throws.
	/// </summary>
	public bool day;
	/// <summary>
	/// True from the start of StartWind until its gust ends, or until it gives up because the round
	/// ended.
	/// </summary>
	bool wind;

	public GameObject windZone;
	public GameObject windDir;
	public GameObject rainParticles;
	public GameObject windParticles;
	public GameObject windBoards;

	public GameObject centerCap;
	public OffsetTexture waterOffset;
	/// <summary>
	/// Length of the water scroll speed as it was on enable; after a gust the scroll returns to
	/// this speed in the gust's direction.
	/// </summary>
	float waterOffsetSpeed;
	public Animator waterAnimator;
	public GameObject boxPrefab;

	public Texture2D boxExplosionTexture;
	public Texture2D boxNormalTexture;

	/// <summary>
	/// Set for the whole of SpawnBox, including its waits, so FixedUpdate queues one crate throw at
	/// a time.
	/// </summary>
	public bool boxSpawning;
	public Ships ships;

	public SoundScript s_BackgroundStorm;
	public SoundScript s_Ocean;
	public SoundScript s_Wind;
	public SoundScript s_OilSpill;
	public SoundScript s_DoorOpen;
	public SoundScript s_DoorClose;
	public SoundScript s_WindBoards;
	public SoundScript s_WindCreak;
	public SoundScript s_BanisterBreak;
	public SoundScript s_PipeTurn;
	public SoundScript s_ThrowCrate;

	public GameObject containerDoor;
	public GameObject lightningObj;
	public Light ligthningLight;

	public Transform oilSpawn;
	public GameObject oilPipe;

	/// <summary>
	/// One material shared by all player lightning shadows, so a single colour change tints them
	/// all; it is taken from the first pooled shadow and cleared when the strike ends.
	/// </summary>
	Material playerShadows;
	Material boxShadows;
	Vector3 lightningPosition;
	bool ligthningActive;

	/// <summary>
	/// Non-null only while an oil ball is in flight; FixedUpdate then drives oilBallShadow from the
	/// ball's child.
	/// </summary>
	Transform oilBall;
	public Renderer oilBallShadow;

	public GameObject fisherManPrefab;
	public FishermanAnimator fisherman;
	/// <summary>
	/// wallPieces, wallPiecesPos and wallPiecesRot are matched by index, so ClearFallBoards can put
	/// board i back where it started.
	/// </summary>
	public List<GameObject> wallPieces;
	public List<Vector3> wallPiecesPos;
	public List<Vector3> wallPiecesRot;

	public GameObject dayObj;
	public GameObject nightObj;

	/// <summary>
	/// Matched by index: shadows[i] is kept on the ground under shadowsPos[i].
	/// </summary>
	List<GameObject> shadows = new List<GameObject>();
	List<Transform> shadowsPos = new List<Transform>();
	/// <summary>
	/// Centre of the last oil landing, used to keep the next landing at least about 7.07 units
	/// away.
	/// </summary>
	Vector3 lastOilPosition = new Vector3(0,0,0);

	// Level Hazard Settings
	float oilSpillReload = 5;
	/// <summary>
	/// Base lifetime in seconds passed to each oil patch's FadeOut.
	/// </summary>
	float oilSpillDecay = 25;
	float windLast = 5;
	float windWait = 20;
	Vector3 windFactor = Vector3.zero;
	/// <summary>
	/// Starts along +x, so the first gust must also point at least 20 degrees away from +x.
	/// </summary>
	Vector3 lastWindFactor = new Vector3(1, 0, 0);
	/// <summary>
	/// Multiplier from the wind vector to a crate's ConstantForce; a full unit gust gives each
	/// crate a force of 650.
	/// </summary>
	float boxWindManipulation = 650;
	public bool boxReset = true;

	public List<Slippery> addedOil = new List<Slippery>();
	List<GameObject> fallOffPieces = new List<GameObject>();
	public List<Material> materials = new List<Material>();
	public List<Texture2D> dayTextures = new List<Texture2D>();
	public List<Texture2D> nightTextures = new List<Texture2D>();
	public Renderer crateShadow;
	public GameObject roofHatch;

	public GameObject throwObj;
	public List<GameObject> throwSides = new List<GameObject>();
	public Vector3 throwScale;

	/// <summary>
	/// Captures the state that later resets rely on, then applies the current day or night look.
	/// </summary>
	public override void EnableLevelUnique()
	{
		base.EnableLevelUnique();

		throwScale = throwObj.transform.GetChild(0).localScale;

		s_BackgroundStorm.PlaySound();
		s_Ocean.PlaySound();

		// The first two shared level colliders stay off while this stage is active;
		// DisableLevelUnique turns them back on.
		GameManager.gameManager.levelColliders.GetChild(0).gameObject.SetActive(false);
		GameManager.gameManager.levelColliders.GetChild(1).gameObject.SetActive(false);

		// Only the length is kept, so scroll speeds of (3, 4) give 5.
		waterOffsetSpeed = new Vector2(waterOffset.scrollSpeedX, waterOffset.scrollSpeedY).magnitude;

		// Rebuilt on each enable from the boards' current transforms, which ClearFallBoards then
		// treats as the rest pose.
		wallPiecesPos = new List<Vector3>();
		wallPiecesRot = new List<Vector3>();
		for (int i = 0; i < wallPieces.Count; i++)
		{
			wallPiecesPos.Add(wallPieces[i].transform.position);
			wallPiecesRot.Add(wallPieces[i].transform.eulerAngles);
		}
		SetDay(day);
	}
    public override void RemoveRandomLevelHazards()
    {
        base.RemoveRandomLevelHazards();

		// Reset boxes
		ResetCrates(true);
    }
    public override void CloseDoor()
	{
		StartCoroutine(DoorClose());
	}
	public override void OpenDoor()
	{
		StartCoroutine(DoorOpen());
	}
	public override void DisableLevelUnique()
	{
		base.DisableLevelUnique();

		GameManager.gameManager.levelColliders.GetChild(0).gameObject.SetActive(true);
		GameManager.gameManager.levelColliders.GetChild(1).gameObject.SetActive(true);
	}
	public override void RunBetweenRoundsUnique()
	{
		base.RunBetweenRoundsUnique();

		StartCoroutine(ClearOil());
		StartCoroutine(ClearFallBoards());
		if (boxReset)
			ResetCrates();
	}
	/// <summary>
	/// Clears hazards, replaces the fisherman and rewinds the roof hatch before the base reset
	/// runs.
	/// </summary>
	public override void ResetLevel()
	{
		StartCoroutine(ClearOil());
		StartCoroutine(ClearFallBoards());
		ResetCrates();

		// A fresh fisherman at a fixed pose replaces the old one. The old one is deactivated first
		// because Destroy only removes it at the end of the frame.
		FishermanAnimator newFisherMan = (Instantiate(fisherManPrefab, new Vector3(-25.7f, -1.84f, 16.38f), Quaternion.Euler(0, 148.4567f, 0)) as GameObject).GetComponent<FishermanAnimator>();
		newFisherMan.transform.parent = transform;
		fisherman.gameObject.SetActive(false);
		Destroy(fisherman.gameObject);
		fisherman = newFisherMan;

		// A negative speed plays the hatch animation backwards, closing it.
		roofHatch.GetComponent<Animation>()["Default"].speed = -1.5f;

		base.ResetLevel();
	}

	/// <summary>
	/// Swaps the scene roots and sets each shared material's texture. dayTextures and nightTextures
	/// must be at least as long as materials, because index i is used in all three lists.
	/// </summary>
	public void SetDay(bool set)
	{
		dayObj.SetActive(set);
		nightObj.SetActive(!set);

		if (set)
		{
			for (int i = 0; i < materials.Count; i++)
			{
				materials[i].mainTexture = dayTextures[i];
			}
		}
		else
		{
			for (int i = 0; i < materials.Count; i++)
			{
				materials[i].mainTexture = nightTextures[i];
			}
		}
	}
	/// <summary>
	/// Removes one patch per frame to spread the work. Count is read on each pass, so patches added
	/// during the sweep are removed too, and the list is then replaced.
	/// </summary>
	IEnumerator ClearOil()
	{
		for (int i = 0; i < addedOil.Count; i++)
		{
			addedOil[i].ForceRemove();
			yield return 0;
		}
		addedOil = new List<Slippery>();
	}
	

	/// <summary>
	/// Without resetAll, it skips destroyed entries and crates at distance 13 or more from the
	/// origin. A crate at (10, 0, 10) has distance about 14.1 and is left alone.
	/// </summary>
	public void ResetCrates(bool resetAll = false)
	{
		for (int i = 0; i < Box.boxes.Count; i++)
		{
			if (!resetAll && (!Box.boxes[i] || Box.boxes[i].transform.position.magnitude >= 13))
				continue;
			Box.boxes[i].ResetBox();
		}
	}
	/// <summary>
	/// Undoes BoardsFallOff: it strips the added physics, restores the saved pose and grows the
	/// board back from 0.1 scale over one second, one board per frame.
	/// </summary>
	IEnumerator ClearFallBoards()
	{
		for (int i = 0; i < fallOffPieces.Count; i++)
		{
			int id = wallPieces.IndexOf(fallOffPieces[i]);
			Destroy(wallPieces[id].GetComponent<Rigidbody>());
			Destroy(wallPieces[id].GetComponent<BoxCollider>());
			wallPieces[id].transform.position = wallPiecesPos[id];
			wallPieces[id].transform.eulerAngles = wallPiecesRot[id];
			iTween.ScaleFrom(wallPieces[id], new Vector3(0.1f, 0.1f, 0.1f), 1);
			yield return 0;
		}
		fallOffPieces = new List<GameObject>();
	}
	/// <summary>
	/// Maps the hit's angle around a fixed reference point onto 28 board slots of 11.1 degrees. An
	/// angle of 50 gives 4.5, so board 4. An angle of -3 stays negative and clamps to 0. An angle
	/// of -10 becomes 350, and 31.5 clamps to 27.
	/// </summary>
	public void BoardsFallOff(Vector3 position)
	{
		float rotation = PriritixMath.FullAngle(new Vector2(position.x, position.z), new Vector2(-14.26667f, 24.52472f));
		if (rotation < -5)
			rotation += 360;
		int id = (int)Mathf.Clamp(rotation / 11.1f, 0, 27);

		// A board that already has a Rigidbody has fallen, so repeated hits on it do nothing.
		if (wallPieces[id].GetComponent<Rigidbody>() == null)
		{
			s_BanisterBreak.PlaySound();
			fallOffPieces.Add(wallPieces[id]);
			wallPieces[id].AddComponent<Rigidbody>();
			wallPieces[id].AddComponent<BoxCollider>();
			// Throws the board outward from the origin and downward, with both parts at 2 units,
			// scaled by a random 8 to 12.
			Vector3 direction = wallPieces[id].transform.position.normalized * 2;
			direction.y = -2;
			wallPieces[id].GetComponent<Rigidbody>().velocity = direction * UnityEngine.Random.Range(8f, 12f);
			wallPieces[id].GetComponent<Rigidbody>().angularVelocity = new Vector3(UnityEngine.Random.Range(-1f, 1f), 0, UnityEngine.Random.Range(-1f, 1f)) * 5;
		}
	}

	void FixedUpdate()
	{
		if (!GameManager.gameManager.roundEnded && !GameManager.gameManager.starting)
		{
			if (levelHazards[1].enabled && !day && !wind)
			{
				StartCoroutine(StartWind());
			}
			// StartCoroutine runs SpawnBox up to its first yield right away, so boxSpawning is
			// already true on the next FixedUpdate. The wind and oil flags are set the same way.
			if (levelHazards[0].enabled && !boxSpawning && Box.boxes.Count < 3)
			{
				SpawnCrate(Vector3.zero, false);
			}
			if (levelHazards[2].enabled && !day && !oil && addedOil.Count < 20)
			{
				StartCoroutine(ThrowRandomOil());
			}
		}

		// Update shadows
		for (int i = 0; i < shadows.Count; i++)
		{
			if (shadowsPos[i] != null)
			{
				Vector3 posToSet = shadowsPos[i].transform.position;
				posToSet.y = 0;
				shadows[i].transform.position = posToSet;
			}
		}

		if (oilBall)
		{
			// Update oil shadows
			oilBallShadow.transform.position = new Vector3(oilBall.GetChild(0).position.x, -0.2f, oilBall.GetChild(0).position.z);
			oilBallShadow.transform.eulerAngles = new Vector3(270, 180, 0);
			// Scales with height and ball size. At height 30, with the child at scale 3.852854,
			// the size is 5.644172 × 2 = 11.29.
			oilBallShadow.transform.localScale = new Vector3(5.644172f, 5.644172f, 5.644172f) * (1 + oilBall.GetChild(0).position.y / 30) * oilBall.GetChild(0).localScale.x / 3.852854f;
			Color newColor = oilBallShadow.GetComponent<Renderer>().material.GetColor("_Color");
			// Alpha fades with height: 0.75 at ground level and 0.35 at height 30. It drops to 0
			// once the ball sinks below -1.
			newColor.a = 0.75f - oilBall.GetChild(0).position.y / 75;
			if (oilBall.GetChild(0).position.y < -1)
				newColor.a = 0;
			oilBallShadow.GetComponent<Renderer>().material.SetColor("_Color", newColor);

			if (!oilBallShadow.GetComponent<Renderer>().enabled)
				oilBallShadow.GetComponent<Renderer>().enabled = true;
		}
	}

	/// <summary>
	/// Returns half a unit vector along the container wall when the point is past the line z =
	/// 1.666x + 47. At x = -20 that limit is z = 13.68. The sign comes from the FullAngle between
	/// dir's perpendicular and the wall direction. Otherwise it returns zero.
	/// </summary>
	public Vector2 ContainerContainsPoint(Vector3 position, Vector2 dir)
	{
		float check = 1.666f * position.x + 47;
		Vector3 returnVal = (new Vector3(-27, 0, 4) - new Vector3(-15, 0, 25)).normalized;

		if (position.z > check)
		{
			if (PriritixMath.FullAngle(new Vector2(-dir.y, dir.x), new Vector2(returnVal.x, returnVal.z)) < 0)
				return new Vector2(returnVal.x, returnVal.z) / 2;
			else
				return -new Vector2(returnVal.x, returnVal.z) / 2;
		}
		return Vector2.zero;
	}

	/// <summary>
	/// Calls made while a strike is running are ignored.
	/// </summary>
	public void ShowLightning(Vector3 position)
	{
		if (!ligthningActive)
			StartCoroutine(Lightning(position));
	}

	/// <summary>
	/// For each live, non-ragdoll character and each existing box, takes a pooled shadow and
	/// stretches it away from the strike by horizontal distance. At distance 20, player shadows get
	/// a z scale of 2 and box shadows about 1.33. The strike then flickers for 0.7 s and fades.
	/// </summary>
	IEnumerator Lightning(Vector3 position)
	{
		ligthningActive = true;

		shadows = new List<GameObject>();
		shadowsPos = new List<Transform>();

		lightningPosition = position;

		// Show shadows
		Color startColor = Color.white;
		startColor.a = 0.5f;
		for (int i = 0; i < GameManager.gameManager.Characters.Count; i++)

			if (GameManager.gameManager.Characters[i] && !GameManager.gameManager.Characters[i].ragdoll)
			{
				GameObject lightningShadow = ObjectPool.instance.GetObjectForType("LightningPlayerShadow", false);

				if (playerShadows == null)
				{
					playerShadows = lightningShadow.transform.FindChild("shadow").GetComponent<Renderer>().material;
					playerShadows.SetColor("_TintColor", startColor);
				}

				lightningShadow.transform.FindChild("shadow").GetComponent<Renderer>().material = playerShadows;

				Vector3 direction = GameManager.gameManager.Characters[i].transform.position - position;
				direction.y = 0;
				lightningShadow.transform.localScale = new Vector3(1, 1, direction.magnitude / 10);
				lightningShadow.transform.forward = -direction;
				lightningShadow.transform.position = GameManager.gameManager.Characters[i].transform.position;

				shadows.Add(lightningShadow);
				shadowsPos.Add(GameManager.gameManager.Characters[i].transform);
			}
		for (int i = 0; i < Box.boxes.Count; i++)
		{
			if (Box.boxes[i])
			{
				GameObject lightningShadow = ObjectPool.instance.GetObjectForType("LightningBoxShadow", false);

				if (boxShadows == null)
				{
					boxShadows = lightningShadow.transform.FindChild("shadow").GetComponent<Renderer>().material;
					boxShadows.SetColor("_TintColor", startColor);
				}

				lightningShadow.transform.FindChild("shadow").GetComponent<Renderer>().material = boxShadows;

				Vector3 direction = Box.boxes[i].transform.position - position;
				direction.y = 0;
				lightningShadow.transform.localScale = new Vector3(1.5f, 1, direction.magnitude /15);
				lightningShadow.transform.forward = -direction;
				lightningShadow.transform.position = Box.boxes[i].transform.position;

				shadows.Add(lightningShadow);
				shadowsPos.Add(Box.boxes[i].transform);
			}
		}

		lightningObj.SetActive(true);
		// Started by name so the endless flicker loop can be stopped by name after 0.7 s.
		StartCoroutine("ChangeLightning");
		yield return new WaitForSeconds(0.7f);
		StopCoroutine("ChangeLightning");
		StartCoroutine(LightningFade(playerShadows));
		yield return new WaitForSeconds(0.2f);
		lightningObj.SetActive(false);
		// LightningFade already holds the old list, so it still pools those shadows after these
		// fields are replaced.
		shadows = new List<GameObject>();
		shadowsPos = new List<Transform>();

		playerShadows = null;
		boxShadows = null;
		ligthningActive = false;
	}
	/// <summary>
	/// Loops until stopped. Every 0.1 s it picks a new light intensity and green tint, a new shadow
	/// alpha, and turns each shadow up to 10 degrees off the line from the strike.
	/// </summary>
	IEnumerator ChangeLightning()
	{
		while (true)
		{
			// Set intensity
			ligthningLight.intensity = UnityEngine.Random.Range(0.5f, 0.9f);
			Color newColor = ligthningLight.color;
			newColor.g = UnityEngine.Random.Range(0.85f, 1f);
			ligthningLight.color = newColor;

			// Shadows
			yield return new WaitForSeconds(0.1f);
			newColor = Color.white;
			newColor.a = UnityEngine.Random.Range(0.3f, 0.5f);
			if (playerShadows)
				playerShadows.SetColor("_TintColor", newColor);
			if (boxShadows)
				boxShadows.SetColor("_TintColor", newColor);

			for (int i = 0; i < shadows.Count; i++)
			{
				if (shadowsPos[i] != null && shadows[i] != null)
				{
					Vector3 direction = shadowsPos[i].transform.position - lightningPosition;
					direction.y = 0;
					shadows[i].transform.forward = Quaternion.Euler(new Vector3(0, UnityEngine.Random.Range(-10f, 10f), 0)) * -direction;
				}
			}
		}
	}
	/// <summary>
	/// Alpha is 1 - t/0.3 while t stays under 0.2, so it falls from 1 to about 0.33 and light
	/// intensity falls from 0.5 to about 0.17. All shadows captured at the start are then returned
	/// to the pool.
	/// </summary>
	IEnumerator LightningFade(Material shadow)
	{
		List<GameObject> fadeShadows = shadows;
		float t = 0;
		while (t < 0.2f)
		{
			float alpha = Mathf.Clamp01(1 - t / 0.3f);

			ligthningLight.intensity = 0.5f * alpha;

			Color shadowColor = Color.white;
			shadowColor.a = alpha;
			if (shadow)
				shadow.color = shadowColor;

			yield return 0;
			t += Time.deltaTime;
		}

		// Remove shadows
		for (int i = 0; i < fadeShadows.Count; i++)
			ObjectPool.instance.PoolObject(fadeShadows[i]);
	}

	public void SpawnCrate(Vector3 position, bool exploiting = false, bool randomWait = true)
	{
	   // The position and exploiting flag pass through to fisherman.ThrowACrate; the box itself
	   // comes from SpawnABox.
	   StartCoroutine(SpawnBox(exploiting, position, randomWait));
    }

	public void CaptainPeek()
	{
		fisherman.Peek();
	}

	/// <summary>
	/// Holds boxSpawning through an optional random 2 to 6 s wait and for 6 s after a throw, so
	/// throws are spaced at least 6 s apart. After the round ends it throws nothing and just clears
	/// the flag.
	/// </summary>
	IEnumerator SpawnBox(bool exploiting, Vector3 position, bool randomWait)
	{
		boxSpawning = true;
		if (randomWait)
		yield return new WaitForSeconds(UnityEngine.Random.Range(2f, 6f));
		if (!GameManager.gameManager.roundEnded)
		{
			fisherman.ThrowACrate(exploiting, position);

			s_ThrowCrate.PlaySound(3);

			yield return new WaitForSeconds(6);
		}
		boxSpawning = false;
		yield return 0;
	}

	/// <summary>
	/// A new crate starts with the wind force that is active now and is registered with the
	/// GameManager's pushable objects.
	/// </summary>
	public void SpawnABox(Vector3 position, Vector3 rotation, int side, bool exploiting)
	{
		GameObject newBox = Instantiate(boxPrefab, position, Quaternion.Euler(rotation)) as GameObject;
		newBox.GetComponent<Box>().Init(side, exploiting);
		newBox.GetComponent<ConstantForce>().force = GameManager.gameManager.windFactor * boxWindManipulation;
		GameManager.gameManager.PushableObjects.Add(newBox.GetComponent<PushableObj>());
	}

	/// <summary>
	/// Waits windWait seconds, then blows one gust. If the round has ended or is starting by then,
	/// it only clears the wind flag.
	/// </summary>
	IEnumerator StartWind()
	{
		wind = true;

		yield return new WaitForSeconds(windWait);

		if (!GameManager.gameManager.roundEnded && !GameManager.gameManager.starting)
		{
			windIndicatorAnimator.GetComponent<WindIndicatorAnimator>().Wind(true);

			waterAnimator.speed = 3;
			s_Wind.PlaySound();
			s_WindCreak.PlaySound();

			// Calculate directions
			windFactor = new Vector3(UnityEngine.Random.Range(-1.0f, 1.0f), 0, UnityEngine.Random.Range(-1.0f, 1.0f)).normalized;
			// Picks again until the new direction is at least 20 degrees from the previous gust.
			while (Vector3.Angle(windFactor, lastWindFactor) < 20)
				windFactor = new Vector3(UnityEngine.Random.Range(-1.0f, 1.0f), 0, UnityEngine.Random.Range(-1.0f, 1.0f)).normalized;
			//Change rain cameras
			float zFactor = 0;
			// Strong winds toward +z pull the rain emitter back further: a z of 0.8 gives an extra
			// -16.
			if (windFactor.z > 0.5f)
				zFactor = -20 * windFactor.z;

			rainParticles.transform.localPosition = new Vector3(0, 70, 25) - windFactor * 5 + new Vector3(0, 0, zFactor);
			windParticles.transform.localPosition = new Vector3(0, 0, 0) - windFactor * 10;
			windParticles.GetComponent<ParticleSystem>().enableEmission = true;

			windZone.transform.forward = windFactor;
			windZone.SetActive(true);

			lastWindFactor = windFactor;

			StartCoroutine(RotateWindDir());
			StartCoroutine(SetWaterOffset(new Vector2(windFactor.z, -windFactor.x) / 400));


			// Shake camera
			CameraScript.cameraScript.StartWindMove(windLast + 1);

			// Ramps the wind over ten 0.1 s steps from 0 to 90 percent. The full value is set only
			// after the boards appear.
			for (int i = 0; i < 10; i++)
			{
				GameManager.gameManager.windFactor = windFactor * i / 10;
				rainParticles.GetComponent<ParticleSystem>().startRotation = -windFactor.normalized.x * 30 * i/10 * Mathf.Deg2Rad;

				for (int j = 0; j < Box.boxes.Count; j++)
				{
					Box.boxes[j].GetComponent<ConstantForce>().force = windFactor * i/10 * boxWindManipulation;
				}
				yield return (new WaitForSeconds(0.1f));
			}

			windBoards.transform.localEulerAngles = new Vector3(0, PriritixMath.FullAngle(new Vector2(0, 1), new Vector2(-windFactor.x, windFactor.z)), 0);
			windBoards.GetComponent<Animation>().Play();
			windBoards.SetActive(true);
			s_WindBoards.PlaySound();

			GameManager.gameManager.windFactor = windFactor;

			// The full gust lasts windLast seconds; after that everything it changed is put back.
			yield return new WaitForSeconds(windLast);

			windBoards.SetActive(false);
			wind = false;

			windIndicatorAnimator.GetComponent<WindIndicatorAnimator>().Wind(false);
			
			waterAnimator.speed = 1;
			GameManager.gameManager.windFactor = Vector3.zero;
			// Restores the original scroll speed, now pointing along the gust's direction.
			StartCoroutine(SetWaterOffset(new Vector2(windFactor.z, -windFactor.x).normalized * waterOffsetSpeed));

			for (int j = 0; j < Box.boxes.Count; j++)
			{
				Box.boxes[j].GetComponent<ConstantForce>().force = Vector3.zero;
			}
			rainParticles.transform.localPosition = new Vector3(0, 70, 25);

			rainParticles.GetComponent<ParticleSystem>().startRotation = 0;
			windParticles.GetComponent<ParticleSystem>().enableEmission = false;
			windZone.SetActive(false);
		}
		else
			wind = false;
	}

	/// <summary>
	/// Turns the indicator toward -windFactor by at most 0.05 radians per frame for about 2 scaled
	/// seconds.
	/// </summary>
	IEnumerator RotateWindDir()
	{
		float t = 0;
		while (t <= 2)
		{
			windDir.transform.forward = Vector3.RotateTowards(windDir.transform.forward, -windFactor, 0.05f, 1000);
			yield return 0;
			t += Time.deltaTime * Time.timeScale;
		}
	}
	/// <summary>
	/// Each frame blends the current speed toward the target by a growing weight t, so the change
	/// speeds up until t passes 1.
	/// </summary>
	IEnumerator SetWaterOffset(Vector2 newOffset)
	{
		float t = 0;
		while (t <= 1)
		{
			waterOffset.scrollSpeedX = waterOffset.scrollSpeedX * (1 - t) + newOffset.x * t;
			waterOffset.scrollSpeedY = waterOffset.scrollSpeedY * (1 - t) + newOffset.y * t;
			yield return 0;
			t += Time.deltaTime * Time.timeScale;
		}
	}

	/// <summary>
	/// Waits 0.3 s less than the reload time so the pipe animation leads the throw and the full
	/// cycle still takes oilSpillReload seconds.
	/// </summary>
	IEnumerator ThrowRandomOil()
	{
		oil = true;
		yield return new WaitForSeconds(oilSpillReload - 0.3f);

		oilPipe.transform.GetComponentInChildren<Animation>().Play();
		s_PipeTurn.PlaySound();
		iTween.PunchRotation(oilPipe, new Vector3(1,UnityEngine.Random.Range(-1f, 1f), UnityEngine.Random.Range(-1f, 1f)) * 7, 1);

		yield return new WaitForSeconds(0.3f);
		GameObject flyingOil = ObjectPool.instance.GetObjectForType("FlyingOil", false);
		oilBall = flyingOil.transform;
		flyingOil.transform.localScale = new Vector3(1, 1, 1);

		// The child carries the height arc while the parent moves over the ground, which is why
		// FixedUpdate reads the child for the shadow.
		flyingOil.transform.GetChild(0).localPosition = new Vector3(0, oilSpawn.position.y, 0);
		flyingOil.transform.GetChild(0).localEulerAngles = new Vector3(UnityEngine.Random.Range(0,360), UnityEngine.Random.Range(0, 360), UnityEngine.Random.Range(0, 360));
		iTween.ScaleFrom(flyingOil.transform.GetChild(0).gameObject, new Vector3(0.75f, 0.75f, 0.75f), 1.5f);

		Vector3 spawnPos = oilSpawn.position;
		spawnPos.y = 0;
		flyingOil.transform.position = spawnPos;

		float flyTime = 1.3f;
		// The integer Range gives whole-number x and z from -15 to 14.
		Vector3 oilDestination = new Vector3(UnityEngine.Random.Range(-15, 15), -0.6f, UnityEngine.Random.Range(-15, 15));
		// Picks again while the new landing is within √50 ≈ 7.07 of the previous one.
		while ((oilDestination - lastOilPosition).sqrMagnitude < 50) // Try for new position if new is too close.
			oilDestination = new Vector3(UnityEngine.Random.Range(-15, 15), -0.6f, UnityEngine.Random.Range(-15, 15));
		lastOilPosition = oilDestination;

		// The ball rises to local y 30 in the first third of the 1.3 s flight, easing out, then
		// falls over the remaining two thirds, easing in. Meanwhile the parent glides to the
		// destination over the whole flight.
		iTween.MoveTo(flyingOil.transform.GetChild(0).gameObject, iTween.Hash("y", 30, "time", flyTime / 3, "easeType", iTween.EaseType.easeOutQuad, "islocal", true));
		iTween.MoveTo(flyingOil, iTween.Hash("position", oilDestination, "time", flyTime, "easeType", iTween.EaseType.easeOutSine));

		yield return new WaitForSeconds(flyTime / 3);



		iTween.MoveTo(flyingOil.transform.GetChild(0).gameObject, iTween.Hash("y", 0, "time", flyTime / 3 * 2, "easeType", iTween.EaseType.easeInCubic, "islocal", true));

		// The spill starts 0.1 s before the ball lands.
		yield return new WaitForSeconds(flyTime / 3 * 2 - 0.1f);

		SpillOilAtPosition(oilDestination);

		iTween.ScaleTo(flyingOil, new Vector3(0.8f, 0.01f, 0.8f), 0.2f);
		yield return new WaitForSeconds(0.1f);
		oilBall = null;
		oilBallShadow.enabled = false;
		yield return new WaitForSeconds(0.5f);
		oilBallShadow.transform.position = oilSpawn.position;
		
		ObjectPool.instance.PoolObject(flyingOil);
		// The flag clears only after the ball is pooled, about 0.6 s after the spill.
		oil = false;
	}

	public void SpillOilAtPosition(Vector3 position, bool setOnFire = false)
    {
		StartCoroutine(SpillOil(position, setOnFire));
    }

	/// <summary>
	/// Lays 5 to 7 patches, since the upper bound of the integer Range is excluded. Patch i sits
	/// 1.25 × i units from the centre in a random direction. A patch is skipped if its squared
	/// distance reaches levelRadius - 70.
	/// </summary>
	IEnumerator SpillOil(Vector3 position, bool setOnFire = false)
	{
		s_OilSpill.PlaySound();

		position.y = 0.5f;
		int randomNumber = UnityEngine.Random.Range(5, 8);

		Slippery firstOne = null;
		for (int i = 0; i < randomNumber; i++)
		{
			GameObject oil = ObjectPool.instance.GetObjectForType("Oil", false);
			Vector3 randomVector = new Vector3(UnityEngine.Random.Range(-1f, 1f), 0, UnityEngine.Random.Range(-1f, 1f));
			Vector3 oilPos = position + randomVector.normalized * i * 1.25f;
			if (oilPos.sqrMagnitude < levelRadius - 70)
			{
				// Each existing patch raises new ones by 1/200, so with 20 patches a new one sits
				// at -0.3, just above older ones.
				oilPos.y = -0.4f + addedOil.Count / 200.0f;
				oil.transform.position = oilPos;
				oil.GetComponent<Slippery>().Instantiate(UnityEngine.Random.Range(80, 120) / 100.0f);
				// Later patches in the spill last 0.1 s longer each.
				oil.GetComponent<Slippery>().StartCoroutine(oil.GetComponent<Slippery>().FadeOut(oilSpillDecay + i / 10f));
				addedOil.Add(oil.GetComponent<Slippery>());
				if (i == 0 || firstOne == null)
					firstOne = oil.GetComponent<Slippery>();
			}
			yield return 0;
		}

		// Only the first patch that was actually placed is lit.
		if (setOnFire && firstOne)
			firstOne.Ignite();
	}

	public IEnumerator DoorOpen()
	{
		yield return new WaitForSeconds(0.75f);
		// Any running door tween is stopped first so open and close don't rotate the door at the
		// same time.
		iTween.Stop(containerDoor);
		s_DoorOpen.PlaySound();
		iTween.RotateTo(containerDoor, iTween.Hash("y", 340, "time", 1.3f, "easetype", iTween.EaseType.spring, "islocal", true));
		yield return new WaitForSeconds(1.0f);
	}
	public IEnumerator DoorClose()
	{
		yield return new WaitForSeconds(1.0f);
		// Waits longer than DoorOpen's delay before the door swings shut to local y 125.
		iTween.Stop(containerDoor);
		s_DoorClose.PlaySound();
		iTween.RotateTo(containerDoor, iTween.Hash("y", 125, "time", 1.0f, "easetype", iTween.EaseType.spring, "islocal", true));
	}
}
