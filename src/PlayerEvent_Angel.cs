/*
 * A spawned wind effect whose yaw the sending player's sticks, or the AI, can steer for its first
 * manipulateTime seconds. Instantiate starts it: it takes the sender from the parent GameInstance,
 * records the spawn time, clones materials and starts the StartUp and Despawn coroutines.
 * FixedUpdate turns the object while steering is allowed, and the wind trigger object follows that
 * rotation with a lag. DistanceToAngel gives other code a 0–1 strength for a position, and Despawn
 * tears the effect down on a fixed timeline.
 */
using UnityEngine;
using System.Collections;

public class PlayerEvent_Angel : MonoBehaviour {

	/// <summary>
	/// Steering is accepted only until spawnTime + manipulateTime; despawnTime sets when teardown
	/// begins, counted from the same moment.
	/// </summary>
	float manipulateTime = 5f;
	float despawnTime = 5f;

	public GameInstance gameInstance;
	
	PlayerMove sender;
	float spawnTime;
	
	//Particles and objects
	public ParticleSystem windParticle;
	public ParticleSystem fireParticle;
	public ParticleSystem sparkleParticle;
	public ParticleSystem windParticle2;
	
	public ParticleEmitter musicParticle;
	
	public BoxCollider windTrigger;
	public WindMovement windMovement;
	
	public GameObject angelObj;
	public GameObject windtriggerObj;
	public GameObject shadowObj;
	
	Material angelMaterial;
	Material guitarMaterial;
	Material windMaterial;
	Material shadowMaterial;

	public Renderer windMaterialObj;
	
	//AI
	Vector3 lastAIPos=Vector3.zero;
	float AIReaction;

	//Sounds
	public SoundScript s_Angel;
	
	/// <summary>
	/// Reads the GameInstance on the parent, so this must run after the object is parented under
	/// it.
	/// </summary>
	void Instantiate () {
		if(transform.parent.GetComponent<GameInstance>().sender.GetComponent<PlayerMove>())
			sender = transform.parent.GetComponent<GameInstance>().sender.GetComponent<PlayerMove>();
		
		// WindMovement and this script count from the same spawn moment.
		windMovement.spawnTime=Time.time;
		spawnTime=Time.time;
		
		SetMaterials();
		StartCoroutine(Despawn());
		StartCoroutine(StartUp());
		s_Angel.PlaySound();
	}
	
	void SetMaterials () {
		Renderer[] angelRenders = angelObj.GetComponentsInChildren<Renderer>();
		// Every child renderer except Sparkles and JesusGuitar shares one copy of the first
		// renderer's material. The guitar gets its own copy and Sparkles keeps its material, so
		// Decay can change shader and colour on these copies only.
		angelMaterial = new Material(angelRenders[0].material);
		for(int i=0;i<angelRenders.Length;i++) {
			if(angelRenders[i].name=="Sparkles"||angelRenders[i].name=="JesusGuitar") {
				if(angelRenders[i].name=="JesusGuitar") {
					guitarMaterial = new Material(angelRenders[i].material);
					angelRenders[i].material=guitarMaterial;
				}
				continue;
			} 
			angelRenders[i].material = angelMaterial;
		}
		
		shadowMaterial = new Material(shadowObj.GetComponent<Projector>().material);
		shadowObj.GetComponent<Projector>().material = shadowMaterial;


	}
	
	void FixedUpdate () {
		if(Time.time < spawnTime+manipulateTime) {
			// The check groups as (sender and a stick past 0.8) or AI, so the AI path runs even
			// with no sender.
			if(sender&&(sender.RS.magnitude>0.8f||sender.LS.magnitude>0.8f)||gameInstance.AI) {

				Vector3 direction = Vector3.zero;

				if(gameInstance.AI) {
					direction = AIAngel();
					lastAIPos = direction;
				} else {
					direction = (sender.RS+sender.LS);
				}


				if(direction!=Vector3.zero) {
					direction.Normalize();
					// The object turns 0.4 per fixed step, scaled by timeScale, until FullAngle
					// comes within a dead zone of 15 either side for players and 3 for the AI.
					if(PriritixMath.FullAngle(direction,new Vector2(transform.forward.x,transform.forward.z))>(gameInstance.AI?3:15)) {
						transform.eulerAngles+=new Vector3(0,0.4f,0)*Time.timeScale;
					} else if (PriritixMath.FullAngle(direction,new Vector2(transform.forward.x,transform.forward.z))<(gameInstance.AI?-3:-15)) {
						transform.eulerAngles+=new Vector3(0,-0.4f,0)*Time.timeScale;
					}
				}
			}
		}

		
		// Each step closes 10% of the remaining rotation gap.
		windtriggerObj.transform.rotation = Quaternion.Lerp(windtriggerObj.transform.rotation,transform.rotation,0.1f);
	}

	/// <summary>
	/// Returns a smoothed direction in (x, z, 0) layout, matching the stick vectors. Within 7
	/// degrees of the target it eases back toward zero and rerolls the reaction. A zero result
	/// means no turn that step.
	/// </summary>
	Vector3 AIAngel () {
	
		if(gameInstance.AItarget) {
			Vector3 targetDirection = gameInstance.AItarget.transform.position-transform.position;
			if(Vector3.Angle(targetDirection,transform.forward)<7) {
				AIReaction = Random.Range(0.01f,0.085f);
				return Vector3.Lerp(lastAIPos,Vector3.zero,AIReaction);
			} else {
				return Vector3.Lerp(lastAIPos,new Vector3(targetDirection.x,targetDirection.z,0),AIReaction);
			}
		} 

		return Vector3.zero;
	}

	/// <summary>
	/// Until this runs, AIReaction is 0 and the lerp toward the target cannot move away from
	/// lastAIPos.
	/// </summary>
	public void InstanceStartAI () {
		AIReaction = Random.Range(0.01f,0.085f);
	}

	/// <summary>
	/// The cross product with the unit forward gives the perpendicular distance from the angel's
	/// forward line. Strength is 1 on the line and 0 at 6 units, and it ramps in over the first
	/// second. Example: 3 units off, 0.5 s after spawn gives (1 − 0.5) × 0.5 = 0.25. Once Despawn
	/// destroys the trigger, this returns 0.
	/// </summary>
	public float DistanceToAngel (Vector3 position) {
		if(windTrigger) { 
			Vector3 splinePosition = new Vector3(transform.position.x,0,transform.position.z);
			float distance = Mathf.Clamp01(
				(1-Vector3.Cross(transform.forward,position-splinePosition).magnitude/6)*
				Mathf.Clamp01(Time.time-spawnTime));
			return distance;
		} else return 0;
	}

	IEnumerator StartUp () {
		Color angelColor = Color.white;
		float startAlpha = 25f/255f;
	
		float t = 0;
		float maxT=0.5f;
		while(t<maxT) {
			float alpha = Mathf.Clamp01((t)/maxT);
			angelColor.a=alpha*startAlpha;			
			yield return 0;
			t+=Time.deltaTime;
		}
		angelColor.a=startAlpha;

		// The wind trigger only becomes active after the 0.5 s start-up.
		windTrigger.gameObject.SetActive(true);
	}
	
	//Object decays after 5 seconds.
	IEnumerator Despawn () {
		yield return new WaitForSeconds(despawnTime-0.5f);
		StartCoroutine(DecayWind());
		yield return new WaitForSeconds(0.5f);

		Destroy(windTrigger.gameObject);
	
		windParticle.enableEmission=false;
		sparkleParticle.enableEmission=false;
		musicParticle.emit=false;
	
		fireParticle.enableEmission=true;
		
		StartCoroutine(Decay());
		
		yield return new WaitForSeconds(0.5f);
	    fireParticle.enableEmission=false;
		yield return new WaitForSeconds(1.3f);
		Destroy(transform.parent.gameObject);
	}
	
		
	IEnumerator Decay() {
		// Both materials move to the alpha shader before their colour alpha is faded.
		angelMaterial.shader = Shader.Find("Priritix/AlphaVertexLitZ");
		guitarMaterial.shader = Shader.Find("Priritix/AlphaVertexLitZ");
		
		Color angelColor = Color.white;
			float t=0;
		while(t<1) {
			float alpha = Mathf.Clamp01(1-(t)/1f);
			angelColor.a=alpha;			
			angelMaterial.color=angelColor;
			guitarMaterial.color=angelColor;
			yield return 0;
			t+=Time.deltaTime;
		}
		// The final assignment leaves the angel fully transparent, whatever the last frame's alpha
		// was.
		angelColor.a=0;			
		angelMaterial.color=angelColor;
		guitarMaterial.color=angelColor;
	}
	
		
	IEnumerator DecayWind() {
		Color angelColor = Color.white;
		// Fades from windParticle2's current start alpha to zero over 0.75 s. Only newly emitted
		// particles take the new startColor.
		float startAlpha = windParticle2.startColor.a;
		
			float t=0;
		float maxT=0.75f;
		while(t<maxT) {
			float alpha = Mathf.Clamp01(1-(t)/maxT);
			angelColor.a=alpha*startAlpha;			
			
			windParticle2.startColor=angelColor;
			yield return 0;
			t+=Time.deltaTime;
		}
		angelColor.a=0;			
	}
}
