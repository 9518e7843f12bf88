/*
 * A spawned arm event that emerges from the ground, swings to catch an enemy player and then holds
 * and drags the caught player. Instantiate registers the arm in the static arms list, damages
 * nearby stalags, breaks other arms that are too close and starts the timeout and catch-enable
 * coroutines. While idle, FixedUpdate aims at a nearby enemy or along the sender's sticks and
 * swings on input. HookObj switches to holding, and HookedUpdate then runs each step until a
 * timeout, push or ragdoll calls CutLine. CutLine leads to EndChallenge, which breaks the arm into
 * a ragdoll, and Decay fades it and destroys the parent. The destroyed, despawning and
 * hookedObject fields decide which path runs and stop the break and the fade from starting twice.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Object = UnityEngine.Object;

public class PlayerEvent_Arm : PlayerEvent {
	/// <summary>
	/// Static registry shared by all arms. Instantiate adds to it and purges destroyed entries, and
	/// Decay removes from it.
	/// </summary>
	public static List<PlayerEvent_Arm> arms=new List<PlayerEvent_Arm>();

	public PlayerMove sender;
	Vector3 direction;
	public float pullStrength;
	public float maxPull = 0.8f;

	/// <summary>
	/// despawnTime is how long an arm with no catch lives; catchedTime is the longest hold.
	/// </summary>
	public float despawnTime = 6f;
	public float catchedTime = 6f;
	GameObject hookedObject;
	Quaternion rotateTo;
	bool caught;
	float hookedTime;
	public CapsuleCollider catchTrigger;

	float lastHit;
	/// <summary>
	/// Minimum seconds between swings. Start backdates lastHit by 0.9 s, so the first swing is
	/// allowed 0.3 s after start.
	/// </summary>
	float hitReload=1.2f;

	public ArmAnimator armAnimator;
	public GameObject catchArm;
	public GameObject holdArm;

	public GameObject catchRagdoll;
	public GameObject holdRagdoll;
	GameObject currentRagdoll;

	public Transform hand;
	public Transform handGizmo;

	Transform hookedHead;
	

	float hookedDistance=100;
	bool despawning;

	public GameObject armShadow;
	public GameObject handShadow;

	public GameObject playerCollider;
	public GameObject ballCollider;
	public GameObject groundBreake;

	/// <summary>
	/// Set only by EndChallenge; Decay sets despawning. EndChallenge returns early if destroyed,
	/// and it starts Decay only if despawning is not yet set.
	/// </summary>
	bool destroyed;

	void Start() {
		direction = transform.forward;
		lastHit = Time.time-0.9f;
	}

	//SOUND EFFECTS
	public SoundScript s_Attack;
	public SoundScript s_Hit;
	public SoundScript s_Break;
	public SoundScript s_Emerge;
	

	public void Instantiate() {
		s_Emerge.PlaySound();
		
		if(transform.parent.GetComponent<GameInstance>().sender&&transform.parent.GetComponent<GameInstance>().sender.GetComponent<PlayerMove>())
			sender = transform.parent.GetComponent<GameInstance>().sender.GetComponent<PlayerMove>();

		
		arms.Add(this);
		// The cast makes the comparison use Unity's null check, which also matches arms that are
		// destroyed but still referenced.
		arms.RemoveAll(item => (Object)item==null);
		//Destroy the stalags, if we are near them
		for(int i=0;i<PlayerEvent_Stalag.stalags.Count;i++) {
			Vector3 dist = transform.position-PlayerEvent_Stalag.stalags[i].transform.position;
			// A squared distance under 32 means closer than about 5.66 units; the damage vector
			// adds a strong downward push.
			if(dist.sqrMagnitude<32f) {
				PlayerEvent_Stalag.stalags[i].TakeDamage(dist+new Vector3(0,-70,0));
			}
		}
		//End eachothers challenges if we are to close to eachother
		for(int i=0;i<arms.Count;i++) {
			if(arms[i]!=this) {
				if((transform.position-arms[i].transform.position).sqrMagnitude<32f) {
					// Any older arm within the same radius is broken; the new arm survives.
					arms[i].EndChallenge(transform.position);
				}
			}
		}
		// Both coroutines are started by name so StopCoroutine with the same string can cancel
		// them in HookObj and EndChallenge.
		StartCoroutine("DestroyWithoutCatch");
		StartCoroutine("EnableCatch");

	}
	
	IEnumerator EnableCatch() {
		yield return new WaitForSeconds(0.3f);
		if(!destroyed)
			catchTrigger.enabled=true;
	}
	
	/// <summary>
	/// Timeout and push are checked before ragdoll: the first two cut with floating text, the
	/// ragdoll case cuts silently. All are checked before any position of the hooked object is
	/// read.
	/// </summary>
	void HookedUpdate() { 
		if(Time.time>hookedTime+catchedTime||(hookedObject.GetComponent<PlayerMove>()&&hookedObject.GetComponent<PlayerMove>().pushed)) {
			CutLine(true);
			return;
		}

		
		if(hookedObject.GetComponent<PlayerMove>()&&hookedObject.GetComponent<PlayerMove>().ragdoll){
			CutLine(false);
			return;
		}
		
		hookedDistance = Vector3.Distance(hookedObject.transform.position,transform.position);
		// The pull scales with distance and pulses with |sin(2t)|. At 6 units it peaks at 0.2;
		// beyond 12 it is fixed at 0.4, which is also the peak at exactly 12.
		pullStrength = hookedDistance/30*Mathf.Abs(Mathf.Sin(Time.time*2));	
		if(hookedDistance>12) {
			pullStrength=0.4f;
		}
		
		Vector3 hookPosition = hookedHead.transform.position;
		hookPosition.y = 0;
		
		handShadow.transform.position = hookPosition;
		
		//Calculate the angle between the arm-object and the hand-object.
		Vector3 flatDir = Quaternion.Euler(new Vector3(0,-40,0))*transform.forward;
		Vector2 arm = new Vector2(flatDir.x,flatDir.z);
		Vector2 handDirection = new Vector2(handGizmo.forward.z,-handGizmo.forward.x);
		
		float handAngles = PriritixMath.FullAngle(arm,handDirection);
		handAngles = Mathf.Clamp(handAngles,-120,120);


		rotateTo = handGizmo.rotation;
		this.hand.rotation = Quaternion.Lerp(this.hand.rotation,rotateTo,0.1f);
		
		this.hand.position = Vector3.Lerp(this.hand.position,handGizmo.transform.position,0.1f);
		
		// Local yaw is reported in 0–360, so the hand is held between 100 and 300.
		if(hand.localEulerAngles.y<100) {
			hand.localEulerAngles = new Vector3(hand.localEulerAngles.x,100,hand.localEulerAngles.z);
		} else if(hand.localEulerAngles.y > 300) {
			hand.localEulerAngles = new Vector3(hand.localEulerAngles.x,300,hand.localEulerAngles.z);
		}
		

		//Dertemine how far away the object form the player is
		hookedDistance = Vector3.Distance(hookPosition,transform.position);
		
		//Animate the arm based on the distance
		holdArm.GetComponent<Animation>().GetComponent<Animation>()["Default"].normalizedTime=
			Mathf.Lerp(holdArm.GetComponent<Animation>().GetComponent<Animation>()["Default"].normalizedTime,
				Mathf.Clamp01(hookedDistance/13f+0.15f),0.2f);
		holdArm.GetComponent<Animation>().Play("Default");
		
		//Fix the bendAngle because it generaly is far from enough o.O
		if(handAngles<0) {
			// Negative angles are amplified: at −30 the factor clamps to 1 and gives −105. At −118
			// the factor (2/10) clamps up to 0.285 and gives about −117.7.
			handAngles = handAngles*3.5f*Mathf.Clamp((120+handAngles)/10,0.285f,1);
		}
		
		//Calculate the new direction of the arm
		Quaternion directionTowards = Quaternion.LookRotation(Quaternion.Euler(new Vector3(0,40+handAngles/20,0))*-(transform.position-hookedObject.transform.position),new Vector3(0,1,0));
		
		armShadow.transform.localEulerAngles = new Vector3(0,0,0)-new Vector3(0,40+handAngles/20,0);
		handShadow.transform.localEulerAngles = new Vector3(0,0,0)-new Vector3(0,40+handAngles/20,0);
		armShadow.transform.localScale = new Vector3(1,1,(hookedDistance/3.5f-0.15f));
		
		transform.rotation = Quaternion.Lerp(transform.rotation,directionTowards,0.3f);
	}
	
	
	Transform target;
	
	/// <summary>
	/// Keeps the current target while its flat squared distance stays at or under 140, about 11.8
	/// units. Otherwise it takes the first non-ragdoll character of another team within range. The
	/// result leads the target by its speedDirectionVector. With no sender nothing is acquired, and
	/// the method returns zero when nothing is found.
	/// </summary>
	Vector3 FindTarget() {
		Vector3 dist=Vector3.one;
		
		if(target) {
			dist = target.position-transform.position;
			dist.y = 0;
			
			if(dist.sqrMagnitude>140) {
				target = null;
			} else {
				dist = target.position+target.GetComponent<PlayerMove>().speedDirectionVector-transform.position;
				dist.y = 0;
				return dist;
			}
		} 
		
		for(int i=0;i<GameManager.gameManager.Characters.Count;i++) {
			if(GameManager.gameManager.Characters[i]
			&&!GameManager.gameManager.Characters[i].ragdoll
			&&sender&&GameManager.gameManager.Characters[i].playerTeam != sender.playerTeam) {
				dist = GameManager.gameManager.Characters[i].transform.position-transform.position;
				dist.y = 0;
				
				if(dist.sqrMagnitude<140) {
					target = GameManager.gameManager.Characters[i].transform;
					dist = GameManager.gameManager.Characters[i].transform.position+GameManager.gameManager.Characters[i].speedDirectionVector-transform.position;
					dist.y = 0;
					return dist;
				}
			} 
		}
		
		target = null;
		return Vector3.zero;
	}
	
	void FixedUpdate () {
		// Hooked arms run HookedUpdate, broken arms do nothing, and the rest is the idle path.
		if(hookedObject && !destroyed) {
			HookedUpdate();
			return;	
		} else if(destroyed) return;
			//IDLE...
		Vector3 catchPosition = catchTrigger.transform.position;
		catchPosition.y = 0;
		handShadow.transform.position = catchPosition+new Vector3(0,0.1f,0);
		
		Vector3 dir = catchPosition-transform.position;
		
		Vector3 ftargetdir = FindTarget();
		if(target) {
			direction = ftargetdir;
		}
		
		// When the catch point lies more than 80 behind the forward direction by FullAngle, the
		// shadow length flips sign.
		if(PriritixMath.FullAngle(
			 new Vector2(transform.forward.x,transform.forward.z),
			 new Vector2(dir.x,dir.z)) < -80) {
			armShadow.transform.localScale = new Vector3(1,1,(-dir.magnitude/5.5f-0.15f));
		} else {
			armShadow.transform.localScale = new Vector3(1,1,(dir.magnitude/3.2f-0.25f));
		}

		//Wait for player input...
		if(!despawning&&sender) {
			if(sender.LS.magnitude>0.4f||sender.RS.magnitude>0.4f) {

				if(!target) {
					direction = new Vector3((sender.LS+sender.RS).x,0,(sender.LS+sender.RS).y);
				}

				if(Time.time>lastHit+hitReload) {
					lastHit=Time.time;
					armAnimator.Catch(true);
					
					StartCoroutine("CheckCatch");
					s_Attack.PlaySound();
				}
			}
		}
		// Turns at most 0.1 radians per step. With no input and no target, direction keeps its
		// last value, which starts as the spawn forward.
		transform.forward=Vector3.RotateTowards(transform.forward,direction,0.1f,1000);
	}
	
	/// <summary>
	/// Breaks the arm into a ragdoll and pushes its bodies away from lastPos. The pose is copied by
	/// index from the visible arm's transforms, so the ragdoll hierarchy must list at least as many
	/// transforms in matching order.
	/// </summary>
	public void EndChallenge(Vector3 lastPos) {
		if(destroyed)return;
		s_Break.PlaySound();
		destroyed=true;
		groundBreake.GetComponent<Animation>().Play("Stop");
		StopCoroutine("DestroyWithoutCatch");
		ballCollider.SetActive(false);
		playerCollider.SetActive(false);
		
		catchTrigger.transform.parent = transform;
		
		currentRagdoll = catchRagdoll;

		Transform[] ragdollArm;
		if(caught) {
			currentRagdoll = holdRagdoll;
			ragdollArm = holdArm.GetComponentsInChildren<Transform>();
		} else {
			ragdollArm = catchArm.GetComponentsInChildren<Transform>();
		}
		currentRagdoll.SetActive(true);
		
		
		Transform[] ragdollArms = currentRagdoll.GetComponentsInChildren<Transform>();
		for(int i=0;i<ragdollArm.Length; i++) {
			ragdollArms[i].rotation = ragdollArm[i].rotation;
			ragdollArms[i].position = ragdollArm[i].position;
		}
		Rigidbody[] rigids = currentRagdoll.GetComponentsInChildren<Rigidbody>();
		for(int i=0;i<rigids.Length; i++) {
			Vector3 dir = rigids[i].transform.position-lastPos;
			dir.y = 0;
			// The int overload of Random.Range excludes the maximum, so the force ranges from 100
			// to 299.
			rigids[i].AddForce(dir.normalized*Random.Range(100,300));
			rigids[i].angularVelocity = new Vector3(Random.Range(-1f,1f),0,Random.Range(-1f,1f))*2;
		}
		catchArm.SetActive(false);
		holdArm.SetActive(false);
		
		StartCoroutine(DecayShadows());
		
		if(!despawning)
			StartCoroutine(Decay());
	}
	
	IEnumerator DecayShadows() {
		Color shadowColor = Color.white;
		// Both shadows fade from the arm shadow's current tint alpha to zero over one second, and
		// then their renderers are hidden.
		float shadowAlpha = armShadow.transform.GetChild(0).GetComponent<Renderer>().material.GetColor("_TintColor").a;
		float t=0;
		float duration=1;
		
		while(t<duration) {
			float alpha = Mathf.Clamp01(1-(t)/duration);
			
			shadowColor.a=alpha*shadowAlpha;			
			
			armShadow.transform.GetChild(0).GetComponent<Renderer>().material.SetColor("_TintColor",shadowColor);
			handShadow.transform.GetChild(0).GetComponent<Renderer>().material.SetColor("_TintColor",shadowColor);
			
			yield return 0;
			t+=Time.deltaTime;
		}		
		armShadow.transform.GetChild(0).GetComponent<Renderer>().enabled = false;
		handShadow.transform.GetChild(0).GetComponent<Renderer>().enabled = false;
	}
	
	/// <summary>
	/// With no catch, the arm retracts and fades. The ground Stop animation waits 0.6 s plus up to
	/// 1 s of remaining swing reload.
	/// </summary>
	IEnumerator DestroyWithoutCatch() {
		yield return new WaitForSeconds(despawnTime);
		if(!destroyed) {
			armAnimator.Stop(true);
			StartCoroutine("Decay");
			StartCoroutine(DecayShadows());
			yield return new WaitForSeconds(0.6f+Mathf.Clamp01(lastHit+hitReload-Time.time));
			groundBreake.GetComponent<Animation>().Play("Stop");
		}
	}
	
	IEnumerator CheckCatch () {
		yield return new WaitForSeconds(0.5f);
		armAnimator.Catch(false);
	}
	
	public void HookObj(GameObject obj) {
		// A second hook is ignored while one is held. The hold animation is frozen for scrubbing,
		// and the arm faces the object and is then offset 52 in yaw.
		if(hookedObject)return;
	
		StopCoroutine("CheckCatch");
		StopCoroutine("DestroyWithoutCatch");
		
		catchArm.SetActive(false);
		holdArm.SetActive(true);
		
		s_Hit.PlaySound();
		hookedTime = Time.time;
		hookedObject = obj;
		caught = true;
		holdArm.GetComponent<Animation>().GetComponent<Animation>()["Default"].speed=0;
		transform.forward=-(transform.position-hookedObject.transform.position);
		transform.eulerAngles+=new Vector3(0,52,0);
		holdArm.GetComponent<Animation>().Play("Default");
		hookedHead = hookedObject.GetComponent<PlayerMove>().animatorObj.GetComponent<PlayerVisuals>().headObj.transform;
		// The hand gizmo is stored on the caught PlayerMove so later arms reuse it. When none
		// exists, one is created under the head with fixed offsets that depend on customAnimators.
		if(hookedObject.GetComponent<PlayerMove>().instanceTransforms) {
			handGizmo = hookedObject.GetComponent<PlayerMove>().instanceTransforms.transform;
		} else {
			GameObject newInstance = new GameObject();
			newInstance.name="handGizmo";
			newInstance.transform.parent = hookedHead;
			if(hookedObject.GetComponent<PlayerMove>().customAnimators) {
				newInstance.transform.localPosition = new Vector3(0.56f,-1.18f,1);
				newInstance.transform.localEulerAngles = new Vector3(350.7234f,108.9873f,285.6012f);
			} else {
				newInstance.transform.localPosition = new Vector3(-0.06945425f,0.2076126f,-0.3230191f);
				newInstance.transform.localEulerAngles = new Vector3(5.274758f,280.3082f,202.8574f);
			}
			hookedObject.GetComponent<PlayerMove>().instanceTransforms = newInstance;
			handGizmo = newInstance.transform;
		}
		
		hand.rotation = handGizmo.rotation;
		
		catchTrigger.enabled = false;
		
		Vector3 hookPosition = hookedHead.transform.position;
		hookPosition.y = 0;
		hookedDistance = Vector3.Distance(hookPosition,transform.position);
		holdArm.GetComponent<Animation>().GetComponent<Animation>()["Default"].normalizedTime=hookedDistance/13f+0.15f;
		holdArm.GetComponent<Animation>().Play("Default");
	}
	
	/// <summary>
	/// text is true for the timeout and push cases. The arm breaks afterwards unless it is already
	/// fading.
	/// </summary>
	void CutLine (bool text) {
		Vector3 lastPos = hookedObject.transform.position;
		if(hookedObject) {
			if(hookedObject.GetComponent<PlayerMove>())
				hookedObject.GetComponent<PlayerMove>().Unhook(gameObject);

			if(text)
				GameManager.gameManager.textmanager.SpawnSmallText(hookedObject.transform.position,LanguageManager.languageManager.l.g_boxBreak);
			hookedObject = null;
		}
			
		if(!despawning)
			EndChallenge(lastPos);
	}
	
	/// <summary>
	/// Marks the arm as despawning, leaves the registry, releases any hooked player and flags the
	/// GameInstance as ended.
	/// </summary>
	IEnumerator Decay() {
		despawning = true;
		
		arms.Remove(this);
		
		if(hookedObject&&hookedObject.GetComponent<PlayerMove>()){
			hookedObject.GetComponent<PlayerMove>().Unhook(gameObject);
		}
		
		ballCollider.SetActive(false);
		playerCollider.SetActive(false);

		Renderer[] renders;
		
		Renderer fadeRender = catchTrigger.GetComponent<Renderer>();
		
		// A broken arm gives every ragdoll renderer the first renderer's material, so one fade
		// covers them all. Otherwise the catch trigger's renderer is faded.
		if(destroyed) {
			renders = currentRagdoll.GetComponentsInChildren<Renderer>();
			fadeRender = renders[0];
			for(int i=0;i<renders.Length;i++) {
				renders[i].material=fadeRender.material;
			}
		}
		
		transform.parent.GetComponent<GameInstance>().ended = true;
		catchTrigger.enabled = false;
		// After a one-second wait, the alpha shader is applied and alpha falls to zero over one
		// second before the parent object is destroyed.
		yield return new WaitForSeconds(1);
		
		fadeRender.material.shader=Shader.Find("Priritix/AlphaVertexLitZ");
		
		float t=0;
		while(t<1) {
			float alpha = Mathf.Clamp01(1-(t)/1f);
			
			Color shadowColor = Color.white;
			shadowColor.a=alpha;			
			fadeRender.material.color=shadowColor;
			
			yield return 0;
			t+=Time.deltaTime;
		}
		Destroy(transform.parent.gameObject);
	}
}
