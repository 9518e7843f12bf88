/*
 * Drives a land shark that moves along its facing every physics step. Its sender's sticks or the
 * AI can turn it for manipulateTime seconds. When it touches an object tagged PushAndStun or
 * BeachBall it surfaces, stops, and broadcasts EndByShark and AttatchRagdollToObj so the hit
 * object follows pushUpParent. Crabs are pushed instead. The instance is destroyed 10 s after
 * Instantiate, or 3 s after a hit.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class PlayerEvent_LandShark : PlayerEvent
{
	public SharkAnimators SharkGraphics;
	public GameObject pushUpCollider;
	public ParticleSystem sandParticles;
	public Transform pushUpParent;
	private float spawnTime;
	public float speed = 0.1f;
	public int despawnTime = 15;
	public float manipulateTime = 3f;
	private Vector3 lastAIPos = Vector3.zero;
	private PlayerMove sender;
	/// <summary>
	/// Set by HitPlayer. It ends steering, the dun-dun loop and trigger handling.
	/// </summary>
	private bool sharkActivated;
	public SoundScript s_Attack;
	public SoundScript s_Dun1;
	public SoundScript s_Dun2;
	private void Instantiate()
	{
		this.spawnTime = Time.time;
		if (base.transform.parent.GetComponent<GameInstance>().sender.GetComponent<PlayerMove>())
		{
			this.sender = base.transform.parent.GetComponent<GameInstance>().sender.GetComponent<PlayerMove>();
		}
		UnityEngine.Object.Destroy(base.transform.parent.gameObject, 10f);
	}
	private void FixedUpdate()
	{
		// Same steering rules as the frisbee, except the shark turns its own transform by 1° per
		// fixed step.
		if (!this.sharkActivated && Time.time < this.spawnTime + this.manipulateTime && ((this.sender && (this.sender.RS.magnitude > 0.8f || this.sender.LS.magnitude > 0.8f)) || this.gameInstance.AI))
		{
			Vector3 zero = Vector3.zero;
			if (this.gameInstance.AI)
			{
				zero = this.AIPusher();
				this.lastAIPos = zero;
			}
			else
			{
				zero = this.sender.RS + this.sender.LS;
			}
			if (zero != Vector3.zero)
			{
				zero.Normalize();
				if (PriritixMath.FullAngle(zero, new Vector2(base.transform.forward.x, base.transform.forward.z)) < (float)((!this.gameInstance.AI) ? -15 : -3))
				{
					base.transform.eulerAngles += new Vector3(0f, -1f, 0f) * Time.timeScale;
				}
				else if (PriritixMath.FullAngle(zero, new Vector2(base.transform.forward.x, base.transform.forward.z)) > (float)((!this.gameInstance.AI) ? 15 : 3))
				{
					base.transform.eulerAngles += new Vector3(0f, 1f, 0f) * Time.timeScale;
				}
			}
		}
		// Moves speed units per fixed step, 0.1 by default, and zero after a hit.
		base.transform.position += base.transform.forward * this.speed * Time.timeScale;
	}
	private IEnumerator PlayDunDunSounds()
	{
		float distance = float.MaxValue;
		float testDistance = 0f;
		bool foundPlayer = false;
		bool dun = false;
		Transform nearPlayer = null;
		// Each pass finds the nearest character that is not a ragdoll by squared distance. If
		// there are none, it yields once and ends.
		while (!this.sharkActivated)
		{
			foundPlayer = false;
			distance = float.MaxValue;
			for (int i = 0; i < GameManager.gameManager.Characters.Count; i++)
			{
				if (GameManager.gameManager.Characters[i] && !GameManager.gameManager.Characters[i].ragdoll)
				{
					foundPlayer = true;
					testDistance = (base.transform.position - GameManager.gameManager.Characters[i].transform.position).sqrMagnitude;
					if (testDistance < distance)
					{
						nearPlayer = GameManager.gameManager.Characters[i].transform;
						distance = testDistance;
					}
				}
			}
			if (!foundPlayer)
			{
				yield return 0;
				break;
			}
			distance = Mathf.Sqrt(testDistance);
			// The two sounds alternate.
			dun = !dun;
			if (dun)
			{
				this.s_Dun1.PlaySound(0f, false);
			}
			else
			{
				this.s_Dun2.PlaySound(0f, false);
			}
			float t = 0f;
			// The gap before the next sound is distance/40 seconds, clamped to 0.25..4, with
			// distance refreshed to nearPlayer each frame. Example: 20 units gives 0.5 s, and 200
			// units gives the cap of 4 s.
			while (t < Mathf.Clamp(distance / 40f, 0.25f, 4f))
			{
				distance = (base.transform.position - nearPlayer.position).magnitude;
				yield return 0;
				t += Time.deltaTime;
			}
		}

		yield break;
	}
	/// <summary>
	/// Surfaces the shark and stops it. It hands pushUpParent to every receiver under hit so they
	/// can follow it, and shortens the instance lifetime to 3 s.
	/// </summary>
	public void HitPlayer(GameObject hit)
	{
		this.s_Attack.PlaySound(0f, false);
		this.sandParticles.enableEmission = false;
		this.sharkActivated = true;
		this.SharkGraphics.SharkUp();
		this.pushUpCollider.SetActive(false);
		this.speed = 0f;
		hit.BroadcastMessage("AttatchRagdollToObj", this.pushUpParent, SendMessageOptions.DontRequireReceiver);
		UnityEngine.Object.Destroy(base.transform.parent.gameObject, 3f);
	}
	private Vector3 AIPusher()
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
	/// Only the first qualifying contact counts, because HitPlayer sets sharkActivated.
	/// </summary>
	private void OnTriggerEnter(Collider other)
	{
		if (!this.sharkActivated)
		{
			if (other.gameObject.CompareTag("Crab"))
			{
				other.transform.parent.GetComponent<Crab>().PushCrab(base.transform.position);
			}
			else if (other.gameObject.CompareTag("PushAndStun"))
			{
				other.gameObject.BroadcastMessage("EndByShark", SendMessageOptions.DontRequireReceiver);
				this.HitPlayer(other.gameObject);
			}
			else if (other.gameObject.CompareTag("BeachBall"))
			{
				this.s_Attack.PlaySound(0f, false);
				// For a beach ball the messages go to the collider's parent, not the collider
				// itself.
				other.transform.parent.gameObject.BroadcastMessage("EndByShark", SendMessageOptions.DontRequireReceiver);
				this.HitPlayer(other.transform.parent.gameObject);
			}
		}
	}
}
