/*
 * Handles a lightning strike aimed with a crosshair. For strikeWait seconds the sender's sticks or
 * the AI move the strike point, kept within about 28.3 units of the origin and, on the oil-rig
 * level, adjusted by that level's container check. Then the bolt drops in and the stun trigger is
 * enabled for strikeTime seconds. Boxes containing the point take damage, and the bolt rises and
 * the instance is destroyed. Start records the bolt's bones, and ChangeLightning jitters them
 * around those rest positions every updateLigthning seconds while active.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class PlayerEvent_Ligthning : PlayerEvent
{
	public GameObject ligthningObj;
	public GameObject crossHairObj;
	public SphereCollider stunTrigger;
	public Light ligthningLight;
	public GameObject ignigter;
	private float spawnTime;
	public float speed = 30f;
	private bool ligthningEnable;
	private bool moving;
	private PlayerMove sender;
	/// <summary>
	/// Parallel to bones: orgPos[i] is the rest local position of bones[i].
	/// </summary>
	public List<Vector3> orgPos = new List<Vector3>();
	public List<Transform> bones = new List<Transform>();
	private float updateLigthning = 0.05f;
	/// <summary>
	/// Starts at -10 so the first jitter check passes at once.
	/// </summary>
	private float lastUpdateLigthning = -10f;
	private float frequency = 0.15f;
	private float strikeWait = 2f;
	private float strikeTime = 0.75f;
	private GameObject oilTarget;
	private bool senderDisabled;
	private Vector3 lastAIPos = Vector3.zero;
	private float AIReaction = 0.01f;
	public SoundScript s_strike;
	public SoundScript s_electricute;
	private void Start()
	{
		Transform[] parts = this.ligthningObj.GetComponentsInChildren<Transform>();
		for (int i = 0; i < parts.Length; i++)
		{
			Transform part = parts[i];
			// These three named parts are left out of the jitter.
			if (part.name != "lightning" && part.name != "Bone001" && part.name != "Effect")
			{
				this.orgPos.Add(part.localPosition);
				this.bones.Add(part);
			}
		}
		this.ligthningObj.SetActive(false);
	}
	public void RemoveSender()
	{
		this.senderDisabled = true;
	}
	private void Instantiate()
	{
		this.spawnTime = Time.time;
		if (base.transform.parent.GetComponent<GameInstance>().sender.GetComponent<PlayerMove>())
		{
			this.sender = base.transform.parent.GetComponent<GameInstance>().sender.GetComponent<PlayerMove>();
		}
		if (this.sender)
		{
			this.crossHairObj.GetComponent<Renderer>().material.color = this.sender.playerColor;
		}
		// The crosshair shrinks to 0.3 over strikeWait with an ease-in-back curve, ending when the
		// strike lands.
		iTween.ScaleTo(this.crossHairObj, iTween.Hash(new object[]
		{
			"scale",
			new Vector3(0.3f, 0.3f, 0.3f),
			"time",
			this.strikeWait,
			"easetype",
			iTween.EaseType.easeInBack
		}));
		base.StartCoroutine(this.EnableKillPlayerEvent());
	}
	private IEnumerator EnableKillPlayerEvent()
	{
		// With strikeWait 2, the AI event type switches to Kill 1 s after spawn, one second before
		// the strike.
		yield return new WaitForSeconds(this.strikeWait - 1f);
		this.playerEventAI.playerEventType = PlayerEventAI.PlayerEventType.Kill;
		yield break;
	}
	private void FixedUpdate()
	{
		if (Time.time > this.spawnTime + this.strikeWait)
		{
			// One-time strike setup, guarded by ligthningEnable.
			if (!this.ligthningEnable)
			{
				this.s_strike.PlaySound(0f, false);
				this.ligthningEnable = true;
				this.crossHairObj.SetActive(false);
				this.ligthningObj.SetActive(true);
				base.StartCoroutine("MoveIn");
				this.stunTrigger.enabled = true;
				this.CheckBoxes();
				GameObject @object = ObjectPool.instance.GetObjectForType("BallHit", false);
				@object.transform.position = base.transform.position + new Vector3(0f, 1f, 0f);
			}
			if (Time.time > this.lastUpdateLigthning + this.updateLigthning)
			{
				this.ChangeLightning();
			}
			// moving is true during MoveIn's 0.3 s and stays true once MoveOut begins, so MoveOut
			// is started only once.
			if (Time.time > this.spawnTime + this.strikeWait + this.strikeTime && !this.moving)
			{
				this.stunTrigger.enabled = false;
				base.StartCoroutine("MoveOut");
			}
		}
		else if ((this.sender && (this.sender.RS.magnitude > 0.8f || this.sender.LS.magnitude > 0.8f)) || this.gameInstance.AI)
		{
			Vector2 direction = Vector2.zero;
			// After RemoveSender is called, aiming stops for the rest of the wait.
			if (this.senderDisabled)
			{
				return;
			}
			if (this.gameInstance.AI)
			{
				Vector3 aiInput = this.LigthningAI();
				this.lastAIPos = aiInput;
				// LigthningAI packs world x,z into x,y.
				direction = new Vector2(aiInput.x, aiInput.y).normalized;
			}
			else
			{
				direction = (this.sender.RS + this.sender.LS).normalized;
			}
			// The step is direction × speed/100 × timeScale, so speed 30 moves 0.3 units per fixed
			// step. A step landing beyond squared distance 800 from the origin is skipped.
			if ((base.transform.position + new Vector3(direction.x, 0f, direction.y) / 100f * this.speed * Time.timeScale).sqrMagnitude < 800f)
			{
				if (GameManager.gameManager.currentLevel is Level_OilRig)
				{
					// On the oil rig, a non-zero result replaces the direction for this step.
					Vector2 steer = (GameManager.gameManager.currentLevel as Level_OilRig).ContainerContainsPoint(base.transform.position + new Vector3(direction.x, 0f, direction.y) / 100f * this.speed * Time.timeScale, direction);
					if (steer != Vector2.zero)
					{
						direction = steer;
					}
				}
				base.transform.position += new Vector3(direction.x, 0f, direction.y) / 100f * this.speed * Time.timeScale;
			}
		}
	}
	/// <summary>
	/// With an active target, it steers toward the target smoothed by AIReaction. Within √2 (about
	/// 1.41 units) it picks a new reaction rate and eases the input toward zero. Without one, it
	/// picks a target and returns zero for that step. The target is the nearest unignited oil on
	/// the oil rig half the time, otherwise AItarget.
	/// </summary>
	private Vector3 LigthningAI()
	{
		if (this.oilTarget && this.oilTarget.activeInHierarchy)
		{
			Vector3 toTarget = this.oilTarget.transform.position - base.transform.position;
			if (toTarget.sqrMagnitude < 2f)
			{
				this.AIReaction = UnityEngine.Random.Range(0.05f, 0.1f);
				return Vector3.Lerp(this.lastAIPos, new Vector3(0f, 0f, 0f), this.AIReaction);
			}
			return Vector3.Lerp(this.lastAIPos, new Vector3(toTarget.x, toTarget.z, 0f), this.AIReaction);
		}
		else
		{
			if (UnityEngine.Random.Range(0f, 1f) > 0.5f && GameManager.gameManager.currentLevel is Level_OilRig)
			{
				Level_OilRig level_OilRig = GameManager.gameManager.currentLevel as Level_OilRig;
				float closestSqrDistance = float.MaxValue;
				for (int i = 0; i < level_OilRig.addedOil.Count; i++)
				{
					if (!level_OilRig.addedOil[i].ignited)
					{
						float sqrMagnitude = (level_OilRig.addedOil[i].transform.position - base.transform.position).sqrMagnitude;
						if (sqrMagnitude < closestSqrDistance)
						{
							closestSqrDistance = sqrMagnitude;
							this.oilTarget = level_OilRig.addedOil[i].gameObject;
						}
					}
				}
				// Falls back to AItarget when no unignited oil was found.
				if (this.oilTarget == null)
				{
					this.oilTarget = this.gameInstance.AItarget;
				}
			}
			else
			{
				this.oilTarget = this.gameInstance.AItarget;
			}
			return Vector3.zero;
		}
	}
	public void InstanceStartAI()
	{
		this.AIReaction = UnityEngine.Random.Range(0.05f, 0.1f);
	}
	/// <summary>
	/// Each box whose collider bounds contain the trigger position takes 2 damage directed upward.
	/// </summary>
	private void CheckBoxes()
	{
		for (int i = 0; i < Box.boxes.Count; i++)
		{
			if (Box.boxes[i].GetComponent<Collider>().bounds.Contains(this.stunTrigger.transform.position))
			{
				Box.boxes[i].TakeDamage(new Vector3(0f, 1f, 0f), 2, true);
			}
		}
	}
	private IEnumerator StartSlipperyCheck()
	{
		// Moves the sphere collider centre 100 units down for one physics step, then puts it back.
		base.GetComponent<SphereCollider>().center = new Vector3(0f, -100f, 0f);
		yield return new WaitForFixedUpdate();
		base.GetComponent<SphereCollider>().center = new Vector3(0f, 0f, 0f);
		yield return new WaitForSeconds(0.3f);
		yield break;
	}
	/// <summary>
	/// The bolt drops from local y 20 over 0.3 s, and the igniter is enabled after it lands.
	/// </summary>
	private IEnumerator MoveIn()
	{
		if (GameManager.gameManager.currentLevel is Level_OilRig)
		{
			(GameManager.gameManager.currentLevel as Level_OilRig).ShowLightning(base.transform.position);
		}
		this.moving = true;
		iTween.MoveFrom(this.ligthningObj, iTween.Hash(new object[]
		{
			"y",
			20,
			"time",
			0.3f,
			"islocal",
			true
		}));
		yield return new WaitForSeconds(0.3f);
		this.ignigter.SetActive(true);
		this.moving = false;
		yield break;
	}
	/// <summary>
	/// The igniter is turned off first. The bolt rises to local y 50 over 0.5 s, and the instance
	/// is destroyed after 1 s.
	/// </summary>
	private IEnumerator MoveOut()
	{
		this.moving = true;
		this.ignigter.SetActive(false);
		iTween.MoveTo(this.ligthningObj, iTween.Hash(new object[]
		{
			"y",
			50,
			"time",
			0.5f,
			"islocal",
			true
		}));
		yield return new WaitForSeconds(1f);
		UnityEngine.Object.Destroy(base.transform.parent.gameObject);
		yield break;
	}
	private void ChangeLightning()
	{
		// Each bone is offset from its rest position by up to ±frequency in x and z and half that
		// in y. The light's intensity is set to 0.5–1.2 and its green channel to 0.65–1.
		for (int i = 0; i < this.bones.Count; i++)
		{
			this.bones[i].transform.localPosition = this.orgPos[i] + new Vector3(UnityEngine.Random.Range(-this.frequency, this.frequency), UnityEngine.Random.Range(-this.frequency / 2f, this.frequency / 2f), UnityEngine.Random.Range(-this.frequency, this.frequency));
		}
		this.lastUpdateLigthning = Time.time;
		this.ligthningLight.intensity = UnityEngine.Random.Range(0.5f, 1.2f);
		Color color = this.ligthningLight.color;
		color.g = UnityEngine.Random.Range(0.65f, 1f);
		this.ligthningLight.color = color;
	}
	private void OnTriggerEnter(Collider other)
	{
	}
	public void Electrocute()
	{
		this.s_electricute.PlaySound(0f, false);
	}
}
