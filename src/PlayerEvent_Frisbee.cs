/*
 * Runs a thrown frisbee that flies along a stored horizontal direction, frisbeeForward, and lets
 * its sender's sticks, or an AI target, steer it for manipulateTime seconds after spawn.
 * Instantiate dresses the thrower's animator and shadow, then WaitToStart holds speed at zero for
 * one second before showing the disc in flight. FixedUpdate moves frisbeeParent each physics step.
 * HitPlayer deflects and slows the disc and starts it sinking. Sinking below ground, or straying
 * far from the origin, leads through DisableCollider or directly to Decay, which fades everything
 * and destroys the game instance.
 */
using System.Collections;
using UnityEngine;

public class PlayerEvent_Frisbee : PlayerEvent
{
	/// <summary>
	/// Set in Instantiate; steering is only allowed until spawnTime + manipulateTime.
	/// </summary>
	private float spawnTime;
	public PlayerAnimator playerAnimator;
	private PlayerMove sender;
	public Transform playerShadow;
	public Transform frisbeeShadow;
	public Transform frisbeeParent;
	public Transform firsbeeGraphics;
	public Transform frisbeeTail;
	public GameObject firsbeeCollider;
	public GameObject wallCollider;
	public GameObject frisbeeInHand;
	public ParticleSystem despawnParticle;
	public SoundScript s_fly1;
	public SoundScript s_fly2;
	public SoundScript s_hit;
	public SoundScript s_hitBoard;
	public float speed = 10f;
	public float rotateSpeed = 3f;
	/// <summary>
	/// World-space travel direction. Steering and HitPlayer rotate it about Y, and FixedUpdate
	/// moves frisbeeParent along it.
	/// </summary>
	private Vector3 frisbeeForward;
	private bool hitPlayer;
	private bool hitGround;
	private bool pushUp;
	/// <summary>
	/// Set first thing in Decay, so DisableCollider and the distance check in FixedUpdate start the
	/// fade at most once.
	/// </summary>
	private bool despawning;
	public int despawnTime = 15;
	public float manipulateTime = 3f;
	/// <summary>
	/// Previous AI steering vector, which AIFrisbee lerps from so the AI input changes gradually.
	/// </summary>
	private Vector3 lastAIPos = Vector3.zero;
	public Renderer humanRenderer;
	private bool isSkeleton;
	public System.Collections.Generic.List<Renderer> skeletonRenderers = new System.Collections.Generic.List<Renderer>();
	public System.Collections.Generic.List<Renderer> skeletonBands = new System.Collections.Generic.List<Renderer>();
	private Material skeletonMaterial;
	private Material headBandMaterial;
	private void Instantiate()
	{
		this.s_fly1.PlaySound(1f, false);
		this.s_fly2.PlaySound(1f, false);
		// Only a sender carrying PlayerMove gets its visuals restyled and its stick input used for
		// steering.
		if (this.gameInstance.sender.GetComponent<PlayerMove>())
		{
			this.sender = this.gameInstance.sender.GetComponent<PlayerMove>();
			if (this.sender.customAnimators)
			{
				this.isSkeleton = true;
				// Material copies are shared by every skeleton renderer and band, so the fade in
				// Decay changes only this instance. Index 0 requires both lists to be non-empty.
				this.skeletonMaterial = new Material(this.skeletonRenderers[0].material);
				this.headBandMaterial = new Material(this.skeletonBands[0].material);
				this.humanRenderer.enabled = false;
				for (int i = 0; i < this.skeletonRenderers.Count; i++)
				{
					this.skeletonRenderers[i].enabled = true;
					this.skeletonRenderers[i].material = this.skeletonMaterial;
				}
				for (int j = 0; j < this.skeletonBands.Count; j++)
				{
					this.skeletonBands[j].enabled = true;
					this.skeletonBands[j].material = this.headBandMaterial;
				}
				if (GameManager.gameManager.teamMode)
				{
					// In team mode the band texture is chosen by the sender's team index.
					this.headBandMaterial.mainTexture = PlayerPublic.playerPublic.teamColorsTextures[this.sender.playerTeam];
				}
			}
			else
			{
				// Outside team mode the character's uniqueNude is used; in team mode it is
				// teamNude indexed by the sender's team.
				this.playerAnimator.GetComponent<PlayerVisuals>().UpdateColor(this.sender.character, (!GameManager.gameManager.teamMode) ? this.sender.character.uniqueNude : this.sender.character.teamNude[this.sender.playerTeam], true, true);
			}
		}
		this.playerShadow.eulerAngles = new Vector3(270f, 136.267f, 0f);
		this.playerShadow.position = new Vector3(this.playerAnimator.transform.position.x - 0.8690778f, 0.01f, this.playerAnimator.transform.position.z + 0.8448279f);
		// The flight starts along frisbeeParent's facing at spawn.
		this.frisbeeForward = this.frisbeeParent.forward;
		this.spawnTime = Time.time;
		this.playerAnimator.Frisbee();
		base.StartCoroutine(this.WaitToStart());
	}
	public void OverridePlayerVisuals(PlayerPublic.Character c)
	{
		this.playerAnimator.GetComponent<PlayerVisuals>().UpdateColor(c, c.uniqueNude, true, true);
	}
	private IEnumerator WaitToStart()
	{
		// Speed is zeroed for the one-second wind-up, which stops movement and also blocks
		// steering, since FixedUpdate requires speed > 0. The steering window still counts from
		// spawnTime, so with manipulateTime 3 only about 2 seconds of steering remain.
		float tempSpeed = this.speed;
		this.speed = 0f;
		yield return new WaitForSeconds(1f);
		this.frisbeeInHand.SetActive(false);
		base.GetComponent<MeshRenderer>().enabled = true;
		this.frisbeeShadow.GetComponent<MeshRenderer>().enabled = true;
		// The tail is reparented under the disc so it follows the flight.
		this.frisbeeTail.transform.parent = base.transform;
		this.frisbeeTail.transform.localPosition = new Vector3(0f, -0.144f, 0f);
		// Scales from 2.15 back to the current scale over 0.35 s, while MoveTo lifts the disc to
		// local height 1.28.
		iTween.ScaleFrom(base.gameObject, iTween.Hash(new object[]
		{
			"scale",
			new Vector3(2.15f, 2.15f, 2.15f),
			"time",
			0.35f,
			"islocal",
			true,
			"easetype",
			iTween.EaseType.easeInOutCubic
		}));
		iTween.MoveTo(base.gameObject, iTween.Hash(new object[]
		{
			"y",
			1.28f,
			"time",
			0.4f,
			"islocal",
			true,
			"easetype",
			iTween.EaseType.linear
		}));
		// Speed comes back as soon as the tweens start, not when they finish.
		this.speed = tempSpeed;
		yield break;
	}
	public void SetChallengeFrisbee(GameObject target = null)
	{
		this.gameInstance.AI = true;
		this.gameInstance.AItarget = target;
	}
	/// <summary>
	/// Returns a steer vector with world x,z packed into x,y, moved 5% per call from lastAIPos.
	/// Example: lastAIPos zero and target offset (10,0,4) give (0.5,0.2,0). Within 8° of the target
	/// it shrinks the last vector by 5% instead, and with no target it returns zero.
	/// </summary>
	private Vector3 AIFrisbee()
	{
		if (this.gameInstance.AItarget)
		{
			Vector3 a = this.gameInstance.AItarget.transform.position - base.transform.position;
			if (Vector3.Angle(a, base.transform.forward) < 8f)
			{
				return Vector3.Lerp(this.lastAIPos, Vector3.zero, 0.05f);
			}
			return Vector3.Lerp(this.lastAIPos, new Vector3(a.x, a.z, 0f), 0.05f);
		}
		else
		{
			return Vector3.zero;
		}
	}
	/// <summary>
	/// Stops flight and collision without a fade. It detaches the tail, and pushUp stops
	/// FixedUpdate's movement, spin and below-ground check.
	/// </summary>
	public void EndByShark()
	{
		this.DisableCollider(false);
		this.frisbeeTail.parent = base.transform.parent;
		this.pushUp = true;
	}
	/// <summary>
	/// PlayerEvent_LandShark broadcasts this name with its pushUpParent. The disc copies obj's
	/// position and slowly spins each frame while obj exists. The instance is destroyed after 2
	/// seconds either way.
	/// </summary>
	private IEnumerator AttatchRagdollToObj(Transform obj)
	{
		Vector3 randomAxis = new Vector3(1f, 0.2f, 0.5f).normalized;
		UnityEngine.Object.Destroy(this.gameInstance.gameObject, 2f);
		while (obj)
		{
			base.transform.Rotate(randomAxis, 0.06f * Time.timeScale);
			base.transform.position = obj.position;
			yield return 0;
		}

		yield break;
	}
	/// <summary>
	/// Stops sounds and movement, and sets hitGround, which also makes HitPlayer a no-op. With
	/// decay it starts the fade unless one is already running.
	/// </summary>
	private void DisableCollider(bool decay)
	{
		base.StopCoroutine("DestroyAfter");
		this.s_fly1.StopSound();
		this.s_fly2.StopSound();
		this.speed = 0f;
		this.hitGround = true;
		base.GetComponent<SphereCollider>().enabled = false;
		this.firsbeeCollider.SetActive(false);
		if (decay && !this.despawning)
		{
			base.StartCoroutine(this.Decay());
		}
	}
	/// <summary>
	/// Tips the disc onto its edge and reports a landing to the level. After 0.3 s it turns the
	/// collider into a static "Wall"-tagged block 1×8×5, detached from the disc. It stays until the
	/// round ends, checked once per second, and the instance is destroyed about 2.2 s later.
	/// </summary>
	private IEnumerator BecomeWall()
	{
		iTween.RotateTo(base.gameObject, iTween.Hash(new object[]
		{
			"rotation",
			new Vector3(0f, base.transform.localEulerAngles.y, 90f),
			"time",
			0.35f,
			"islocal",
			true,
			"easetype",
			iTween.EaseType.spring,
			"ignoretimescale",
			true
		}));
		GameManager.gameManager.currentLevel.BallHitGround(base.transform.position);
		yield return new WaitForSeconds(0.3f);
		this.frisbeeShadow.gameObject.SetActive(false);
		this.wallCollider.transform.position = base.transform.position;
		this.wallCollider.SetActive(true);
		this.firsbeeCollider.tag = "Wall";
		UnityEngine.Object.Destroy(this.firsbeeCollider.GetComponent<Rigidbody>());
		this.firsbeeCollider.transform.parent = base.transform.parent;
		this.firsbeeCollider.transform.localEulerAngles = new Vector3(0f, base.transform.localEulerAngles.y, 0f);
		this.firsbeeCollider.transform.localScale = new Vector3(1f, 8f, 5f);
		while (!GameManager.gameManager.roundEnded)
		{
			yield return new WaitForSeconds(1f);
		}
		yield return new WaitForSeconds(2f);
		UnityEngine.Object.Destroy(this.gameInstance.gameObject, 0.2f);
		yield break;
	}
	public void FrisbeeTakeDamage()
	{
		UnityEngine.Object.Destroy(this.gameInstance.gameObject, 0.2f);
	}
	public Vector3 FrisbeeForard()
	{
		return this.frisbeeForward;
	}
	private void FixedUpdate()
	{
		// Steering needs the disc moving, the time window still open, and either a stick beyond
		// 0.8 or AI control.
		if (this.speed > 0f && Time.time < this.spawnTime + this.manipulateTime && ((this.sender && (this.sender.RS.magnitude > 0.8f || this.sender.LS.magnitude > 0.8f)) || this.gameInstance.AI))
		{
			Vector3 zero = Vector3.zero;
			if (this.gameInstance.AI)
			{
				zero = this.AIFrisbee();
				this.lastAIPos = zero;
			}
			else
			{
				// Both sticks are summed, so either one or both steer.
				zero = this.sender.RS + this.sender.LS;
			}
			if (zero != Vector3.zero)
			{
				zero.Normalize();
				// The dead zone is ±15° for a player and ±3° for the AI. Outside it,
				// frisbeeForward turns rotateSpeed degrees per fixed step, scaled by timeScale, so
				// the default is 3°.
				if (PriritixMath.FullAngle(zero, new Vector2(this.frisbeeForward.x, this.frisbeeForward.z)) < (float)((!this.gameInstance.AI) ? -15 : -3))
				{
					this.frisbeeForward = Quaternion.Euler(new Vector3(0f, -this.rotateSpeed, 0f) * Time.timeScale) * this.frisbeeForward;
				}
				else if (PriritixMath.FullAngle(zero, new Vector2(this.frisbeeForward.x, this.frisbeeForward.z)) > (float)((!this.gameInstance.AI) ? 15 : 3))
				{
					this.frisbeeForward = Quaternion.Euler(new Vector3(0f, this.rotateSpeed, 0f) * Time.timeScale) * this.frisbeeForward;
				}
			}
		}
		// A squared distance of 5000 is about 70.7 units from the world origin.
		if (!this.despawning && base.transform.position.sqrMagnitude > 5000f)
		{
			base.StartCoroutine(this.Decay());
		}
		if (this.hitPlayer && !this.hitGround)
		{
			// After a hit the disc sinks 0.03 per step. Past y -0.1 it is disabled with decay, and
			// the particle is placed 2 units ahead.
			this.frisbeeParent.position += new Vector3(0f, -0.03f, 0f);
			if (!this.pushUp && base.transform.position.y < -0.1f)
			{
				this.DisableCollider(true);
				this.despawnParticle.transform.position = base.transform.position + this.frisbeeForward * 2f;
				this.despawnParticle.gameObject.SetActive(true);
			}
		}
		if (!this.hitGround && !this.pushUp)
		{
			this.firsbeeGraphics.eulerAngles += new Vector3(0f, this.speed * 0.7f, 0f);
			// Per fixed step: spin of 0.7×speed degrees and travel of speed/50. Default speed 10
			// gives 7° and 0.2 units.
			this.frisbeeParent.position += this.frisbeeForward * this.speed / 50f * Time.timeScale;
		}
		if (this.frisbeeShadow)
		{
			this.frisbeeShadow.position = new Vector3(base.transform.position.x, -0.15f, base.transform.position.z);
			this.frisbeeShadow.eulerAngles = new Vector3(270f, 136.267f, 0f);
			// The shadow grows with height: at y 1.28 its scale is 4.8×1.0256, about 4.92.
			this.frisbeeShadow.localScale = new Vector3(4.8f, 4.8f, 4.8f) * (1f + base.transform.position.y / 50f);
		}
	}
	/// <summary>
	/// Ignored once hitGround is set. It turns by a random 20–45°, or 70–110° when largeTurn is
	/// set, to either side, then takes 5 off speed, clamped to 10..100. Example: speed 10 gives 5,
	/// which is clamped back to 10.
	/// </summary>
	public void HitPlayer(bool playerSound = true, bool largeTurn = false)
	{
		if (!this.hitGround)
		{
			if (playerSound)
			{
				this.s_hit.PlaySound(0f, false);
			}
			else
			{
				this.s_hitBoard.PlaySound(0f, false);
			}
			float turnAngle = (!largeTurn) ? UnityEngine.Random.Range(20f, 45f) : UnityEngine.Random.Range(70f, 110f);
			this.frisbeeForward = Quaternion.Euler(new Vector3(0f, ((UnityEngine.Random.Range(0, 2) != 0) ? -1 : 1) * turnAngle, 0f)) * this.frisbeeForward;
			this.hitPlayer = true;
			this.speed -= 5f;
			this.speed = Mathf.Clamp(this.speed, 10f, 100f);
		}
	}
	/// <summary>
	/// After 0.5 s it switches the character and disc materials to an alpha shader. It then fades
	/// them from 1 to 0 over one second, with the shadows at half that alpha. Example: t 0.5 gives
	/// alpha 0.5 and shadows 0.25. Finally it destroys the instance.
	/// </summary>
	private IEnumerator Decay()
	{
		this.despawning = true;
		yield return new WaitForSeconds(0.5f);
		PlayerVisuals pv = null;
		if (this.isSkeleton)
		{
			this.skeletonMaterial.shader = GameManager.gameManager.alphaShader;
			this.headBandMaterial.shader = GameManager.gameManager.alphaShader;
		}
		else
		{
			pv = this.playerAnimator.GetComponent<PlayerVisuals>();
			pv.UpdateShader("Priritix/AlphaVertexLitZ");
			pv.UpdateAlpha(1f);
		}
		// The disc material is copied before its shader and colour change.
		Material frisbeeMaterial = new Material(base.GetComponent<Renderer>().material);
		base.GetComponent<Renderer>().material = frisbeeMaterial;
		frisbeeMaterial.shader = GameManager.gameManager.alphaShader;
		Material pshadowMaterial = this.playerShadow.GetComponent<Renderer>().material;
		Material fshadowMaterial = this.frisbeeShadow.GetComponent<Renderer>().material;
		Color shadowColor = Color.white;
		float t = 0f;
		float fadeTime = 1f;
		while (t < fadeTime)
		{
			float alpha = Mathf.Clamp01(1f - t / fadeTime);
			shadowColor.a = alpha;
			if (this.isSkeleton)
			{
				this.skeletonMaterial.color = shadowColor;
				this.headBandMaterial.color = shadowColor;
			}
			else
			{
				pv.UpdateAlpha(alpha);
			}
			frisbeeMaterial.color = shadowColor;
			shadowColor.a = alpha / 2f;
			pshadowMaterial.color = shadowColor;
			fshadowMaterial.color = shadowColor;
			yield return 0;
			t += Time.deltaTime;
		}

		UnityEngine.Object.Destroy(this.gameInstance.gameObject);
		yield break;
	}
	/// <summary>
	/// Touching a player plays the player hit sound and uses the large 70–110° turn.
	/// </summary>
	private void OnTriggerEnter(Collider other)
	{
		if (other.CompareTag("Player"))
		{
			GameManager.gameManager.ballmanager.SpawnHitParticle(base.transform.position, other.transform.position);
			this.HitPlayer(true, true);
		}
	}
}
