/*
 * Runs a stalagmite hazard that a player or an AI steers. A crosshair marker slides over the
 * ground until a delay ends, then the spike rises, breaks nearby stalagmites and arms, and becomes
 * solid. Instantiate animates the crosshair when there is a human sender, then starts
 * MoveStalagUp. FixedUpdate moves the marker only until movedUp is set. Risen instances share the
 * static stalags list, which newly risen ones scan for neighbours to damage. Destruction runs
 * DestroyStalag, which swaps the model for physics debris, and then Decay, which fades the debris
 * before destroying the object.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class PlayerEvent_Stalag : PlayerEvent {

	public PlayerMove sender;

	public GameObject crossHairObj;
	public GameObject stalagObj;
	public GameObject ragdollObj;
	public GameObject pushTrigger;
	public GameObject staticStalag;
	public GameObject sandDespawnParticle;
	public PathAvoid pathAvoid;

	public float speed = 30; 
	/// <summary>
	/// Seconds before the spike rises; Instantiate sets it to zero when no sending player is found.
	/// </summary>
	private float stalagWait = 2.0f;

	/// <summary>
	/// Shared by all instances; entries are added only when a stalagmite rises and are removed in
	/// OnDestroy.
	/// </summary>
	public static List<PlayerEvent_Stalag> stalags = new List<PlayerEvent_Stalag>();

	public Renderer shadow;
	Material shadowMaterial;
	bool destroyed;

	bool movedUp = false;
	bool isUp;
	public bool limitedRotation = false;

	private Material stalagMaterial;
    public SoundScript s_StalagUp;
    public SoundScript s_StalagBreak;

	bool offSetTexture;

	bool instantUp;

	public StalagRigidbodyCollider stalagRigidbodyCollider;

    private Vector3 lastAIPos = Vector3.zero;
    /// <summary>
    /// Lerp factor used each physics step to ease the AI direction toward its target.
    /// </summary>
    private float AIReaction = 0.01f;

	public void SetInstantUp(bool set)
	{
		instantUp = set;
	}

	public bool IsUp()
	{
		return isUp;
	}

	public void EnableStalagRigidbody()
	{
		if (stalagRigidbodyCollider)
			stalagRigidbodyCollider.gameObject.SetActive (true);
	}

	public void Instantiate()
	{
		if (transform.parent && transform.parent.GetComponent<GameInstance>().sender && transform.parent.GetComponent<GameInstance>().sender.GetComponent<PlayerMove>())
			sender = transform.parent.GetComponent<GameInstance>().sender.GetComponent<PlayerMove>();
		if (sender)
		{
			crossHairObj.GetComponent<Renderer>().enabled = true;
			crossHairObj.GetComponent<Renderer>().material.color = sender.playerColor;
			iTween.ScaleTo(crossHairObj, iTween.Hash("scale", new Vector3(0.3f, 0.3f, 0.3f), "time", stalagWait, "easetype", iTween.EaseType.easeInBack));
            s_StalagUp.PlaySound(0f, false);
			StartCoroutine (EnableKillPlayerEvent ());
		}
		else
			stalagWait = 0;

		StartCoroutine(MoveStalagUp(limitedRotation));
	}

	IEnumerator EnableKillPlayerEvent()
	{
		// With the default 2-second wait, the kill event switches on after 1 second, one second
		// before the spike rises.
		yield return new WaitForSeconds (stalagWait - 1);
		playerEventAI.playerEventType = PlayerEventAI.PlayerEventType.Kill;
	}

	public void SetAlternativGraphics()
	{
		offSetTexture = true;

		// The integer Range excludes 2, so about half of the stalagmites get the offset, on a
		// copied material.
		int r = UnityEngine.Random.Range (0, 2);
		if (r == 1) 
		{
			staticStalag.transform.GetChild (0).GetComponent<Renderer> ().material = new Material (staticStalag.transform.GetChild (0).GetComponent<Renderer> ().material);
			staticStalag.transform.GetChild (0).GetComponent<Renderer> ().material.mainTextureOffset = new Vector2 (-0.49658203f, -0.30078125f);
		}
	}

	void FixedUpdate()
	{
		if (!movedUp) {
		if ((sender && (sender.RS.magnitude > 0.5f || sender.LS.magnitude > 0.5f)) || gameInstance.AI)
		{
			Vector2 v = Vector2.zero;
			if (gameInstance.AI)
			{
					Vector3 target = StalagAI();
				lastAIPos = target;
				
					// StalagAI packs world x/z into x/y; normalizing gives AI and player the same
					// step length.
					v = new Vector2(target.x, target.y).normalized;
			}
			else
			{
				v = (sender.RS + sender.LS).normalized;
			}

            // With speed 30 and timeScale 1, a step is 0.3 units. Any step that would leave the
            // radius of about 28.3 (squared 800) is skipped entirely.
            if((transform.position + new Vector3(v.x, 0, v.y) / 100 * speed * Time.timeScale).sqrMagnitude < 800)
                transform.position += new Vector3(v.x,0, v.y) / 100 * speed * Time.timeScale;
		}
		}

		// The destroyed flag is set at once inside DestroyStalag, so this starts only one 3-second
		// silent destruction.
		if (sender && GameManager.gameManager.roundEnded && !destroyed)
			StartCoroutine (DestroyStalag (3, Vector3.zero, false));
	}

    Vector3 StalagAI()
    {
		if (gameInstance.AItarget)
        {
            Vector3 dir = gameInstance.AItarget.transform.position - transform.position;

            // Within 2 units the direction eases toward zero, so the marker settles on the target.
            if (dir.sqrMagnitude < 4)
            {
                AIReaction = Random.Range(0.02f, 0.05f);
                return Vector3.Lerp(lastAIPos, new Vector3(0, 0, 0), AIReaction);
            }

            return Vector3.Lerp(lastAIPos, new Vector3(dir.x, dir.z, 0), AIReaction);
        }

        return Vector3.zero;
    }

    public void InstanceStartAI()
    {
        AIReaction = Random.Range(0.02f, 0.05f);
    }

	IEnumerator MoveStalagUp(bool limitedRotation)
	{
		yield return new WaitForSeconds(stalagWait);

		movedUp = true;

		stalags.Add (this);
		// Destroyed objects compare equal to null in Unity and are pruned before the scans.
		stalags.RemoveAll(item => item == null);
		PlayerEvent_Arm.arms.RemoveAll(item => item == null);

		for (int i = 0; i < stalags.Count; ++i)
		{
			if (stalags[i] != this)
			{
				Vector3 dist = transform.position - stalags[i].transform.position;
				// Squared distance 32 is a radius of about 5.66. The offset points from the other
				// stalagmite toward this one.
				if (dist.sqrMagnitude < 32)
				{
					stalags[i].TakeDamage(dist);
				}
			}
		}

		for (int i = 0; i < PlayerEvent_Arm.arms.Count; ++i)
		{
			Vector3 dist = transform.position - PlayerEvent_Arm.arms[i].transform.position;
			if (dist.sqrMagnitude < 32)
			{
				PlayerEvent_Arm.arms[i].EndChallenge(transform.position);
			}
		}

		if (limitedRotation)
		{
			// Picks an angle 25 to 65 degrees inside one of four quadrants, for example 40 + 90*2
			// = 220.
			transform.localEulerAngles = new Vector3 (0, Random.Range (25f, 65f) + 90 * Random.Range (0, 4), 0);

		}
		else
		{
			// The integer overload gives whole degrees from 0 to 359.
			transform.localEulerAngles = new Vector3 (0, Random.Range (0, 360), 0);
		}

		if (shadow) {
			shadow.transform.localEulerAngles = new Vector3 (270, stalagObj.transform.localEulerAngles.y, 0);
			StartCoroutine("ShadowFade", true);
		}

		stalagObj.SetActive (true);

		crossHairObj.SetActive(false);

		if (!instantUp)
		{
			iTween.MoveFrom(stalagObj, iTween.Hash("y", -10, "time", 0.4f, "easetype", iTween.EaseType.linear));
			iTween.ShakeRotation(stalagObj, iTween.Hash("amount", new Vector3(7, 5, 7), "time", 0.6f));
			CameraScript.cameraScript.StartShake(-0.2f, 0.2f);
		}
		yield return new WaitForSeconds (0.1f);

		// The collider turns on 0.1 s after rising and the push trigger turns off 0.2 s later.
		// Only then does IsUp report true.
		GetComponent<Collider>().enabled = true;
		yield return new WaitForSeconds (0.2f);

		pushTrigger.SetActive (false);

		isUp = true;
		
		yield return new WaitForSeconds (0.8f);		
	}

	IEnumerator ShadowFade(bool set)
	{
		// Fades the shadow alpha between 0 and 0.28 over 0.5 seconds.
		float start = (set) ? 0 : 0.28f;
		float end = (set) ? 0.28f : 0;

		// Copied once, so fade-in and fade-out share one material.
		if (shadowMaterial == null)
			shadowMaterial = new Material (shadow.material);
		
		Color c = shadowMaterial.GetColor("_TintColor");
		shadow.material = shadowMaterial;

		if (set && !instantUp)
			yield return new WaitForSeconds(0.30f);

		float t = 0.0f;
		while (t < 0.5f)
		{
			c.a = Mathf.Lerp(start, end, t / 0.5f);
			shadowMaterial.SetColor("_TintColor", c);

			yield return 0;
			t += Time.deltaTime;
		}

		c.a = end;
		shadowMaterial.SetColor("_TintColor", c);
	}

	public void TakeDamage(Vector3 v)
	{
		if (GameManager.gameManager.roundEnded)
			return;
		
		// The destroyed check prevents a second destruction coroutine.
		if (!destroyed && gameObject.activeInHierarchy)
			StartCoroutine (DestroyStalag (0, v, true));
	}

	IEnumerator DestroyStalag(float wait, Vector3 dir, bool wSound)
	{
		// Set before the wait, so IsUp is false and repeated damage is ignored during the delay.
		destroyed = true;
		isUp = false;
		yield return new WaitForSeconds (wait);

        if(wSound)
            s_StalagBreak.PlaySound(0f, false);

		GetComponent<Collider>().enabled = false;
		staticStalag.SetActive(false);

		if (sandDespawnParticle)
			sandDespawnParticle.SetActive (true);

		Renderer[] renders = ragdollObj.GetComponentsInChildren<Renderer>();
		// One material for all pieces lets Decay fade them together.
		stalagMaterial = new Material(renders[0].material);

		if (offSetTexture)
			stalagMaterial.mainTextureOffset = staticStalag.transform.GetChild (0).GetComponent<Renderer> ().material.mainTextureOffset;
		
		
		for (int i = 0; i < renders.Length; ++i)
		{
			renders[i].material = stalagMaterial;
			renders[i].enabled = true;
			renders[i].gameObject.AddComponent<Rigidbody>();
			renders[i].gameObject.AddComponent<BoxCollider>();
			renders[i].gameObject.GetComponent<BoxCollider>().size = Vector3.one / 3.5f;
			// dir points toward the stalagmite that caused the damage, so the debris flies away
			// from it at a fifth to a tenth of that offset.
			renders[i].gameObject.GetComponent<Rigidbody>().velocity = -dir / Random.Range(5f, 10f);
		}

		if (shadow)
		{
			// Stops the fade-in started by name before fading out.
			StopCoroutine("ShadowFade");
			StartCoroutine(ShadowFade(false));
		}

		yield return new WaitForSeconds (0.75f);

		if (GameManager.gameManager.challengeManager.currentChallenge)
			GameManager.gameManager.challengeManager.currentChallenge.B_DestroyStalag ();

		StartCoroutine (Decay ());
	}

	IEnumerator Decay()
	{
		stalagMaterial.shader = Shader.Find("Priritix/AlphaVertexLitZ");

		Color stalagColor = Color.white;
		float t = 0.0f;
		while (t < 0.5f)
		{
			// Alpha drops from 1 to 0 over 0.5 seconds.
			float alpha = Mathf.Clamp01(1 - (t / 0.5f));
			stalagColor.a = alpha;

			stalagMaterial.color = stalagColor;

			yield return 0;
			t += Time.deltaTime;
		}

		stalagColor.a = 0;
		stalagMaterial.color = stalagColor;

		// Owned stalagmites remove their whole parent container; others remove only themselves.
		if (sender)
			Destroy(transform.parent.gameObject);
		else
			Destroy (gameObject);
	}

	void OnDestroy()
	{
		if (stalags.Contains(this))
		{
			stalags.Remove(this);
		}
	}
}
