/*
 * Tracks loose balls and keeps the arena supplied. SpawnBall and AddBall put balls in the list.
 * Each frame Update returns to the pool any that fell below y = -45, and while the list is empty
 * it checks once per second whether any character or special character holds a non-stun ball,
 * spawning a new one when spawning is on and none is held. It also picks hit sounds by graphic
 * name, emits hit particles and runs a looping global shader pulse.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class BallManager : MonoBehaviour {

	public static BallManager ballManager;
	public GameManager playermanager;
	public GameObject ball;
	/// <summary>
	/// Seconds between held-ball checks while no ball is loose.
	/// </summary>
	private float checkInterval = 1;
	private float checkTime;
	/// <summary>
	/// Counts held non-stun balls and is refreshed only by the throttled check in Update.
	/// </summary>
	private int ballCount;
	private bool spawnBalls;
	
	public List<GameObject> balls = new List<GameObject> ();
	private List<GameObject> removeBalls = new List<GameObject>();
	
	public ParticleSystem ballHitParticle;
	
	public SoundScript s_Hit;
	public SoundScript s_PowerHit;
	public SoundScript s_PowerHitNoVoice;
	public SoundScript s_JellyHit;
	public SoundScript s_RockHit;
	
	public int BallCount () {
		return ballCount;
	}

	public List<string> bamList = new List<string>();

	void Awake () {
		BallManager.ballManager = this;
		// Started in Awake and never stopped, so the shader pulse runs as long as this object is
		// active.
		StartCoroutine(ShowPickupEffect());
	}

	public string GetBam(){
		// bamList is filled in Start, so calling this earlier indexes an empty list and throws.
		return bamList[Random.Range(0, bamList.Count)];
	}

	void Start(){
		bamList.Add(LanguageManager.languageManager.l.bam1);
		bamList.Add(LanguageManager.languageManager.l.bam2);
		bamList.Add(LanguageManager.languageManager.l.bam3);
	}

	/// <summary>
	/// Each cycle fades _EffectAmount from 0 to 1 over 0.5 s, holds it for 3 s and fades it back
	/// over 0.5 s. _EffectOffset keeps growing by 0.25 per second across cycles, so it has risen by
	/// about 1.0 after each 4-second cycle.
	/// </summary>
	IEnumerator ShowPickupEffect () {
		Shader.SetGlobalFloat ("_EffectAmount", 0f);
		Shader.SetGlobalFloat ("_EffectOffset", 0f);
		float offset = 0f;
		while (true) {
			Shader.SetGlobalFloat ("_EffectOffset", 0f);
			for (float i = 0; i < 0.5f; i += Time.deltaTime) {
				offset += Time.deltaTime * (1.0f / 4.0f);
				Shader.SetGlobalFloat ("_EffectOffset", offset);
				// Dividing i by 0.5 maps the half-second to 0..1; at i = 0.25 the amount is 0.5.
				Shader.SetGlobalFloat ("_EffectAmount", i * (1f / 0.5f));
				yield return 0;
			}
			Shader.SetGlobalFloat ("_EffectAmount", 1f);
			for (float i = 0; i < 3f; i += Time.deltaTime) {
				offset += Time.deltaTime * (1.0f / 4.0f);
				Shader.SetGlobalFloat ("_EffectOffset", offset);
				yield return 0;
			}
			for (float i = 0; i < 0.5f; i += Time.deltaTime) {
				offset += Time.deltaTime * (1.0f / 4.0f);
				Shader.SetGlobalFloat ("_EffectOffset", offset);
				Shader.SetGlobalFloat ("_EffectAmount", 1f - i * (1f / 0.5f));
				yield return 0;
			}
			Shader.SetGlobalFloat ("_EffectAmount", 0f);
		}
	
	}

	public void ToggleBallSpawn (bool set)
	{
		spawnBalls = set;
	}
	
	public void PlayBallHit (string ballType = "", bool powerBall = false)
	{
		// An empty name and any unknown name both fall back to the normal or power hit sound;
		// beehive and rock share one sound, and the jellyfish hit is delayed by 0.075 s.
		switch (ballType) {
		case "" :
			if (powerBall) {
				s_PowerHitNoVoice.PlaySound ();
			}else {
				s_Hit.PlaySound();
			}
			break;
		case "BeehiveGraphic" :
			s_RockHit.PlaySound();
			break;
		
		case "RockGraphic" :
			s_RockHit.PlaySound();
			break;
		
		case "SausageGraphic" :
			s_JellyHit.PlaySound();
			break;
		
		case "JellyFishGraphic" :
			s_JellyHit.PlaySound(0.075f);
			break;


		default:
			if (powerBall) {
				s_PowerHitNoVoice.PlaySound ();
			}else {
				s_Hit.PlaySound();
			}
			break;
		}
	}
	
	void Update () {
		// Fallen balls are collected first and removed afterwards, so the list is not changed
		// while it is being indexed.
		removeBalls = new List<GameObject>();
		
		for (int i = 0; i < balls.Count; i++) {
			if (balls [i].transform.position.y < - 45) {
				removeBalls.Add(balls[i]);
			}
		}
		
		
		for (int i = 0; i < removeBalls.Count; i++) {
			balls.Remove(removeBalls[i]);
			ObjectPool.instance.PoolObject(removeBalls[i]);
		}
		
		if (balls.Count == 0) {
			// With no loose ball, the held-ball count runs at most once per checkInterval.
			if(Time.time > checkTime + checkInterval){
				checkTime = Time.time;
				ballCount = 0;
				
				for (int i = 0; i < playermanager.Characters.Count; i ++) {
					if ((GameManager.gameManager.Characters [i]) && GameManager.gameManager.Characters [i].playerShoot.hasBall && !GameManager.gameManager.Characters [i].playerShoot.stunBall) {
						ballCount ++;
					}
				}
				
				for (int i = 0; i < playermanager.CharactersSpecial.Count; i ++) {
					if ((GameManager.gameManager.CharactersSpecial [i]) && GameManager.gameManager.CharactersSpecial [i].playerShoot.hasBall && !GameManager.gameManager.CharactersSpecial [i].playerShoot.stunBall) {
						ballCount ++;
					}
				}
				
				if (spawnBalls && ballCount == 0) {
					SpawnBall (false, Vector3.zero);
				}
			}
		}
	}
	
	public void SpawnHitParticle (Vector3 position, Vector3 point) {
		if(!ballHitParticle){
			return;
		}
		
		// Finds the hit direction on the XZ plane as an angle from (0, -1). Vector2.Angle gives 0
		// to 180, and the cross product's z equals -x, so directions with negative x are mirrored
		// to 180 to 360. For a direction of (1, 0, 0) the angle stays 90, giving a start rotation
		// of (360 - 90) / 180 * π = 1.5π.
		Vector3 fromKill = position - point;
		Vector2 fromKillOnPlane = new Vector2 (fromKill.x, fromKill.z);
		Vector2 reference = new Vector2 (0, -1);

		float dirAngle = Vector2.Angle(fromKillOnPlane, reference);
		if(Vector3.Cross(fromKillOnPlane, reference).z > 0){
			dirAngle = 360 - dirAngle;
		}

		// The particle is emitted at height 2, whatever the hit height.
		point.y = 2;
		ballHitParticle.transform.position = point;
		ballHitParticle.startRotation = ((360 - dirAngle) / 180) * Mathf.PI;
		
		ballHitParticle.Emit(1);
	}
	
	/// <summary>
	/// A Fall spawn drops from 19.9 height. Any other method launches the ball upward at 10 with a
	/// random sideways speed of up to 5.
	/// </summary>
	public GameObject SpawnBall (bool customPosition, Vector3 pos = default(Vector3)) {
		GameObject ball;

		if (playermanager.currentLevel.ballSpawnMethod == Level.BallSpawnMethod.Fall) {
			ball = ObjectPool.instance.GetObjectForType ("Ball", false);
			ball.transform.position = customPosition ? pos : new Vector3 (0, 19.90231f, 0);
			ball.GetComponent<BallScript>().InitializeBall(0f, Vector3.zero, null, null, 0, null);
		} else {
			ball = ObjectPool.instance.GetObjectForType ("Ball", false);
			ball.transform.position = customPosition ? pos : new Vector3 (0, 8.444197f, 0);
			ball.GetComponent<BallScript>().InitializeBall(0f, Vector3.zero, null, null, 0, null);
			ball.GetComponent<Rigidbody> ().velocity = new Vector3 (Random.Range (-5f, 5f), 10, Random.Range (-5f, 5f));
		}
		
		ball.GetComponent<BallScript>().UpdateBallShadowColor ();
		ball.GetComponent<BallScript>().HitFloor (true);
		
		AddBall (ball);
		
		return ball;
	}
	
	public void AddBall (GameObject ball) {
		ball.GetComponent<BallScript>().ballmanager = this;
		balls.Add (ball);
	}
	
	/// <summary>
	/// Iterates a copy so balls can be changed in the loop; null entries are skipped, then the list
	/// is replaced outright, which drops them too.
	/// </summary>
	public void ResetBalls () {
		removeBalls = new List<GameObject>();
		foreach (GameObject ball in balls) {
			removeBalls.Add(ball);
		}
		
		foreach (GameObject ball in removeBalls) {
			if(ball != null){
				balls.Remove(ball);
				ball.GetComponent<BallScript>().SetSuperBall(false);
				ObjectPool.instance.PoolObject(ball);
			}
		}
		
		balls = new List<GameObject>();
	}
}
