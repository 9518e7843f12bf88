/*
 * Translates gameplay events into Animator parameters and layer weights for a player character.
 * Actions on layers 1 and 3 share the FadeOut coroutine. Each starting action stops FadeOut by
 * name and each ending action restarts it, so the last call wins. Short actions pulse a bool or
 * trigger and clear it from a timed coroutine. When hasCustomAnimator is set, many bool writes are
 * skipped, but layer weights still change.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

[RequireComponent( typeof( Animator ) ) ]
public class PlayerAnimator : BaseAnimator
{
	private List<Material> materialList = new List<Material>();
	
	public GameObject player;
	public bool introCharacter;
	public GameObject playerSkeleton;
	/// <summary>
	/// BePushed sets isPunched and pushedOnce together, and StopPunchedAnimation clears both 0.45 s
	/// later; pushedOnce blocks repeat pushes in that window.
	/// </summary>
	bool isPunched;
	public GameObject longHair;
	public GameObject handTrail;
	public GameObject trail;
	public GameObject dodgeLandSmoke;
	
	// for custom player animators
	// skips all logic and leaves setting animator props to custom script
	public bool hasCustomAnimator;
	
	public bool activated = true;
	bool pushedOnce;
	
	// look at
	Transform lookAtTransform;
	float lookAtWeight;
	
	void Start()
	{
		if (animator.layerCount >= 2)
		{
			animator.SetLayerWeight(1, 1f);
		}
		
		// Layers 1 and 2 end this method at weight zero regardless of the branch above.
		animator.SetLayerWeight(1, 0f);
		animator.SetLayerWeight(2, 0f);
		
		animator.SetFloat("stunnedDirection", Random.Range(0f, 1f));
	}
	
	void OnEnable()
	{
		// The int overload returns 0 to 9, so idleVariation is a whole number stored as a float,
		// picked again each time the object is enabled.
		animator.SetFloat("idleVariation", Random.Range(0, 10));
	}
	
	public void DeactivateGameobject()
	{
		gameObject.SetActive(false);
	}
	
	/// <summary>
	/// Gathers each distinct material instance from all child renderers into materialList, skipping
	/// any already present.
	/// </summary>
	void FindMaterials()
	{
		Renderer[] renderers = GetComponentsInChildren<Renderer>();
		foreach (Renderer r in renderers)
		{
			foreach (Material m in r.materials)
			{
				if (!materialList.Contains(m))
				{
					materialList.Add(m);
				}
			}
		}
	}
	
	IEnumerator FadeOut()
	{
		float t = 0f;
		while (t < layerWeightFade)
		{
			// The weight holds at 1 for the first half of layerWeightFade, then falls linearly:
			// with layerWeightFade 1, t 0.25 gives 1 and t 0.75 gives 0.5.
			float alpha = Mathf.Clamp01(2f* (1f - (t/layerWeightFade)));
			animator.SetLayerWeight(1, alpha);
			
			yield return 0;
			t += Time.deltaTime;
		}
		
		animator.SetLayerWeight(1, 0f);
		// Layer 3 is not faded; it is only cut to zero once layer 1 finishes.
		animator.SetLayerWeight(3, 0f);
	}
	
	public void setRun(float speedHoriz, float speedForward)
	{
		animator.SetFloat("speedHoriz", speedHoriz);
		animator.SetFloat("speed", speedForward);
	}
	
	public void Run()
	{
		if (hasCustomAnimator) return;
		
		animator.SetBool("moving", true);
	}
	
	public void Stop()
	{
		if (hasCustomAnimator) return;
		
		animator.SetBool("moving", false);
	}
	
	public void StartThrow()
	{
		// Stopping by name halts only coroutines started by name, which is how FadeOut is started
		// throughout, so a pending fade cannot undo the weight set below.
		StopCoroutine("FadeOut");
		
		// Layer 1 is used while the base layer is in Runs or Idle_Neutral_1, and layer 3 in any
		// other state.
		if (animator.GetCurrentAnimatorStateInfo(0).IsName("Base Layer.Runs") || animator.GetCurrentAnimatorStateInfo(0).IsName("Base Layer.Idle_Neutral_1"))
		{
			animator.SetLayerWeight(1, 1f);
		}
		else
		{
			animator.SetLayerWeight(3, 1f);
		}
		
		// Layer weights are set even with a custom animator; only the thrown bool is left to it.
		if (hasCustomAnimator) return;
		
		animator.SetBool("thrown", true);
	}
	
	public void C_StopThrow()
	{
		StopThrow();
	}
	
	public void StopThrow(bool instant = false)
	{
		StopCoroutine("FadeOut");
		// While dodging, the weights are zeroed at once instead of faded.
		if (instant || animator.GetBool("dodge"))
		{
			animator.SetLayerWeight(1, 0f);
			animator.SetLayerWeight(3, 0f);
		}
		else
		{
			// StartCoroutine fails on an inactive object, so the fade starts only when active in
			// the hierarchy; otherwise the weights are left as they are.
			if (gameObject.activeInHierarchy)
			{
				StartCoroutine("FadeOut");
			}
		}
		
		if (hasCustomAnimator) return;
		
		animator.SetBool("thrown", false);
	}
	
	public void StartThrowing()
	{
		if (handTrail)
		{
			handTrail.GetComponent<TrailRenderer>().enabled = true;
			// HandTrailFade switches the hand trail off again after 0.4 s.
			StartCoroutine("HandTrailFade");
		}
		
		StopCoroutine("FadeOut");
		animator.SetBool("throwing", true);
		
		if (animator.GetCurrentAnimatorStateInfo(0).IsName("Base Layer.Runs") || animator.GetCurrentAnimatorStateInfo(0).IsName("Base Layer.Idle_Neutral_1"))
		{
			animator.SetLayerWeight(1, 1f);
		}
		else
		{
			animator.SetLayerWeight(3, 1f);
		}
	}
	
	IEnumerator HandTrailFade()
	{
		yield return new WaitForSeconds(0.4f);
		handTrail.GetComponent<TrailRenderer>().enabled = false;
	}
	
	public void StopThrowing(bool instant = false)
	{
		StopCoroutine("FadeOut");
		
		if (instant || animator.GetBool("dodge"))
		{
			animator.SetLayerWeight(1, 0f);
			animator.SetLayerWeight(3, 0f);
		}
		else
		{
			StartCoroutine("FadeOut");
		}
		
		if (hasCustomAnimator) return;
		
		animator.SetBool("throwing", false);
	}
	
	public void C_StopThrowing()
	{
		StopThrowing();
	}
	
	public void StartPunch()
	{
		StopCoroutine("FadeOut");
		
		animator.SetLayerWeight(1, 1f);
		animator.SetBool("punching", true);
	}
	
	public void StopPunch()
	{
		StopCoroutine("FadeOut");
		if (!animator.GetBool("dodge"))
		{
			StartCoroutine("FadeOut");
		}
		
		if (hasCustomAnimator) return;
		
		animator.SetBool("punching", false);
	}
	
	public void BePushed()
	{
		if (!pushedOnce)
		{
			if (!isPunched)
			{
				if (!hasCustomAnimator)
				{
					animator.SetBool("punched", true);
				}
			
				animator.SetLayerWeight(2, 1f);
				
				isPunched = true;
				// Restarting the timer makes the punched bool clear 0.2 s after this push, and
				// both flags clear 0.45 s after it.
				StopCoroutine("StopPunchedAnimation");
				StartCoroutine("StopPunchedAnimation");
			}
			
			// The crowd call runs once per push window.
			GymCrowd.StartCrowdStand(5f);
			
			pushedOnce = true;
		}
	}
	
	IEnumerator StopPunchedAnimation()
	{
		// Layer 2 weight is not reset here; StopBePushed does that.
		yield return new WaitForSeconds(0.2f);
		
		animator.SetBool("punched", false);
		
		yield return new WaitForSeconds(0.25f);
		
		isPunched = false;
		pushedOnce = false;
	}
	
	public void StopBePushed()
	{
		if (!hasCustomAnimator)
		{
			animator.SetBool("punched", false);
		}
		animator.SetLayerWeight(2, 0f);
		
		// pushedOnce is left set, so another push stays blocked until StopPunchedAnimation clears
		// it.
		isPunched = false;
	}
	
	public void C_StartDodge()
	{
		StartDodge(0, false);
	}
	
	public int StartDodge(float direction, bool rad)
	{
		// If the base layer is about to enter Runs or Idle_Neutral_1, skipTransition is fired
		// before the dodge.
		if (animator.GetNextAnimatorStateInfo(0).IsName("Base Layer.Runs") || animator.GetNextAnimatorStateInfo(0).IsName("Base Layer.Idle_Neutral_1"))
		{
			animator.SetTrigger("skipTransition");
		}
		
		if (trail)
		{
			trail.SetActive(true);
			StartCoroutine("TrailFade");
		}
		
		// The throw and punch layers are zeroed at once, so the dodge plays without them.
		animator.SetLayerWeight(1, 0f);
		animator.SetLayerWeight(3, 0f);
		
		float d = 1;
		if (rad)
		{
			// Radian input is split into quarters centred on 0, π/2, π and 3π/2, with bounds at
			// π/4, 3π/4, 5π/4 and 7π/4: 0.1 gives 1, 1.57 gives 4, 3.14 gives 3 and 4.71 gives 2.
			// Exact bound values such as π/4 also fall through to 2.
			if ((direction > 5.4977875f) || (direction < 0.7853982f))
			{
				d = 1;
			}
			else
			{
				if ((direction > 0.7853982f) && (direction < 2.3561945f))
				{
					d = 4;
				}
				else
				{
					if ((direction > 2.3561945f) && (direction < 3.926991f))
					{
						d = 3;
					}
					else
					{
						d = 2;
					}
				}
			}
		}
		else
		{
			// Non-radian input is used as the direction code itself; C_StartDodge passes 0.
			d = direction;
		}
		
		if (!hasCustomAnimator)
		{
			animator.SetBool("dodge", true);
			animator.SetFloat("dodgeDirection", d);
		}
		
		// The cast truncates toward zero, so an input of 2.7 returns 2 while the animator receives
		// 2.7.
		return (int)d;
	}
	
	
	IEnumerator TrailFade()
	{
		yield return new WaitForSeconds(0.3f);
		trail.SetActive(false);
	}
	
	public void StopDodge()
	{
		animator.SetBool("dodge", false);
		// Leaving a dodge restores layer 1 fully if still throwing, fades it if thrown, and
		// otherwise clears it; layer 3 is cleared in every case.
		if (animator.GetBool("throwing"))
		{
			animator.SetLayerWeight(1, 1f);
			animator.SetLayerWeight(3, 0f);
		}
		else if (animator.GetBool("thrown"))
		{
			animator.SetLayerWeight(3, 0f);
			StartCoroutine("FadeOut");
		}
		else
		{
			animator.SetLayerWeight(1, 0f);
			animator.SetLayerWeight(3, 0f);
		}
	}
	
	public void InStreaker(bool active)
	{
		if (hasCustomAnimator) return;
		
		animator.SetBool("inStreaker", active);
	}
	
	public void Stunned(bool active)
	{
		if (hasCustomAnimator) return;
		
		animator.SetBool("stunned", active);
		// After this call, fadeOutStun is always the opposite of stunned.
		animator.SetBool("fadeOutStun", !active);
	}
	
	public void FadeOutStun(float stunFadeDuration)
	{
		animator.SetBool("fadeOutStun", true);
		
		// Durations above 0.6 s pick the long fade, and 0.6 or less picks the short one; this runs
		// even with a custom animator.
		if (stunFadeDuration > 0.6f)
		{
			animator.SetBool("shortStunFade", false);
		}
		else
		{
			animator.SetBool("shortStunFade", true);
		}
	}
	
	public void Streaker(bool active)
	{
		if (hasCustomAnimator) return;
		
		animator.SetBool("armsFlailing", active);
	}
	
	public void CrawlingUp(bool active)
	{
		if (hasCustomAnimator) return;
		
		animator.SetBool("crawlingUp", active);
	}
	
	public void ThrowBalloons(bool active)
	{
		if (hasCustomAnimator) return;
		
		animator.SetBool("waterballoon", active);
	}
	
	public void Fishing(bool active)
	{
		if (hasCustomAnimator) return;
		
		animator.SetBool("fishing", active);
	}
	
	public void FishingReel()
	{
		if (!hasCustomAnimator)
		{
			animator.SetBool("fishingReel", true);
		}
		// StopReel clears fishingReel after 0.5 s.
		StartCoroutine("StopReel");
	}
	
	IEnumerator StopReel()
	{
		yield return new WaitForSeconds(0.5f);
		
		if (!hasCustomAnimator)
		{
			animator.SetBool("fishingReel", false);
		}
		
		yield return 0;
	}
	
	public void Frisbee()
	{
		animator.SetTrigger("frisbee");
	}
	
	public void Skeleton(bool active)
	{
		// Turning on sets layer 2 and the skeleton bools at once, while turning off fades layer 2
		// over 0.2 s first. The skeleton's own animator gets layer 2 at full weight in both cases,
		// so playerSkeleton must be assigned.
		if (active)
		{
			animator.SetLayerWeight(2, 1f);
			animator.SetBool("skeleton", active);
			playerSkeleton.GetComponent<Animator>().SetBool("skeleton", active);
		}
		else
		{
			// This coroutine is started from an IEnumerator rather than by name, so of the calls
			// here only StopAllCoroutines halts it.
			StartCoroutine(FadeOutSkeleton());
		}
		
		playerSkeleton.GetComponent<Animator>().SetLayerWeight(2, 1f);
	}
	
	IEnumerator FadeOutSkeleton()
	{
		float t = 0f;
		while (t < 0.2f)
		{
			// The fade is linear: t 0.1 gives weight 0.5.
			float alpha = Mathf.Clamp01(1f - (t/ 0.2f));
			animator.SetLayerWeight(2, alpha);
			yield return 0;
			t += Time.deltaTime;
		}
		
		animator.SetBool("skeleton", false);
		playerSkeleton.GetComponent<Animator>().SetBool("skeleton", false);
	}
	
	public void DodgeLandSmoke()
	{
		if (dodgeLandSmoke)
		{
			dodgeLandSmoke.SetActive(true);
			StartCoroutine("DodgeLandSmokeStop");
		}
	}
	
	IEnumerator DodgeLandSmokeStop()
	{
		yield return new WaitForSeconds(1f);
		dodgeLandSmoke.SetActive(false);
	}
	
	public void SlingshotDirection(float direction)
	{
		animator.SetTrigger("slingshot");
		animator.SetFloat("eventAngle", direction);
	}
	
	public void SlingshotRelease()
	{
		animator.SetTrigger("slingshotRelease");
	}
	
	public void GetUp()
	{
		// Stops every coroutine on this component, pending fades and timed resets included, before
		// zeroing layers 1 to 3.
		StopAllCoroutines();
		
		animator.SetLayerWeight(1, 0f);
		animator.SetLayerWeight(2, 0f);
		animator.SetLayerWeight(3, 0f);
		animator.SetTrigger("getUp");
	}
	
	public void ShotOffOilrig(bool active)
	{
		if (active)
		{
			animator.SetLayerWeight(2, 1f);
			animator.SetBool("shotOffOilrig", active);
		}
		else
		{
			StartCoroutine(FadeOutLayer(2));
			animator.SetBool("shotOffOilrig", active);
		}
	}
	
	void OnDisable()
	{
		// Deactivating the object stops DodgeLandSmokeStop, so the smoke is hidden here instead.
		if (dodgeLandSmoke)
		{
			dodgeLandSmoke.SetActive(false);
		}
	}
	
	public void DevilFireBall()
	{
		animator.SetBool("devilFireBall", true);
		StartCoroutine("StopFireBall");
	}
	
	IEnumerator StopFireBall()
	{
		// devilFireBall is held true for only 0.1 s.
		yield return new WaitForSeconds(0.1f);
		animator.SetBool("devilFireBall", false);
	}
	
	public void IsMutant(bool active)
	{
		animator.SetBool("mutant", active);
	}
	
	public void MutantThrowUp(bool active)
	{
		animator.SetBool("mutantThrowUp", active);
		// Layer 1 is held at full while active and faded by FadeOut when released.
		if (active)
		{
			StopCoroutine("FadeOut");
			animator.SetLayerWeight(1, 1f);
		}
		else
		{
			StartCoroutine("FadeOut");
		}
	}
	
	public void MutantPunch()
	{
		StopCoroutine("FadeOut");
		
		animator.SetLayerWeight(1, 1f);
		animator.SetTrigger("mutantPunch");
		
		// Layer 1 stays at full for 1 s, then fades; MutantSpawnMine does the same after 0.8 s.
		StartCoroutine("MutantPunchStop");
	}
	
	IEnumerator MutantPunchStop()
	{
		yield return new WaitForSeconds(1f);
		StartCoroutine("FadeOut");
	}
	
	public void MutantHit(bool active)
	{
		animator.SetBool("mutantHit", active);
		
		if (active)
		{
			// Layer 2 is set through the base-class helper rather than through animator; a false
			// call leaves the weight unchanged.
			SetLayerWeight(2, 1);
		}
	}
	
	public void MutantHover(bool active)
	{
		animator.SetBool("mutantHover", active);
		
		// Layer 2 is not raised when hovering starts; only stopping fades it.
		if (!active)
		{
			StartCoroutine(FadeOutLayer(2));
		}
	}
	
	public void MutantFissure()
	{
		animator.SetTrigger("mutantFissure");
	}
	
	public void MutantStunHit()
	{
		animator.SetTrigger("mutantStunHit");
	}
	
	public void MutantSpawnMine()
	{
		animator.SetTrigger("mutantSpawnMine");
		
		StopCoroutine("FadeOut");
		animator.SetLayerWeight(1, 1f);
		StartCoroutine("MutantSpawnMineFadeOut");
	}
	
	IEnumerator MutantSpawnMineFadeOut()
	{
		yield return new WaitForSeconds(0.8f);
		StartCoroutine("FadeOut");
	}
	
	public void AnimatorLookAtTransform(Transform t)
	{
		lookAtTransform = t;
	}
	
	public void AnimatorLookAtWeight(float weight)
	{
		lookAtWeight = weight;
	}
	
	/// <summary>
	/// Unity calls this for each IK-enabled layer, and the head aims 8 units above the target.
	/// Nothing is set while no transform is given, so lookAtWeight alone has no effect.
	/// </summary>
	void OnAnimatorIK(int layerIndex)
	{
		if (lookAtTransform)
		{
			animator.SetLookAtPosition(lookAtTransform.position + new Vector3(0f, 8f, 0f));
			animator.SetLookAtWeight(lookAtWeight);
		}
	}
}
