/*
 * Provides static entry points for scripted cutscene effects: depth-of-field focus and blur ramps,
 * material alpha fades, facial expressions, camera shake and handheld-style camera pans. Each
 * timed effect runs as a coroutine on the instance that Awake stores in storyFunctions, and when
 * that instance is missing the starters skip their work, some of them with a warning. The
 * depth-of-field setters act directly on the DepthOfFieldScatter of CameraScript's crossfade
 * camera. Camera shake and camera pans share fields: CameraShakeCoroutine writes shakeVector, two
 * endless drift coroutines update cameraHandheldPos and cameraHandheldRot, and CamPanCoroutine
 * combines all three each frame while cameraSetPosition is true.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class StoryFunctions : MonoBehaviour {
	/// <summary>
	/// Holds the most recent instance whose Awake ran. The static methods start their coroutines on
	/// it, so those coroutines end if its GameObject is deactivated or destroyed.
	/// </summary>
	public static StoryFunctions storyFunctions;
	void Awake() {
		storyFunctions = this;
	}

	public static void SetDepthOfFieldTargetFrom(Transform from, Transform to, float time, float wait) {
		if (storyFunctions)
			storyFunctions.StartCoroutine(storyFunctions.LerpBetweenTargets(from, to, time, wait));
	}
	/// <summary>
	/// After waiting wait seconds, this slides a temporary GameObject from from's position to to's
	/// over time seconds and keeps the focus target on it, so focus glides instead of jumping. Both
	/// positions are read every frame, so endpoints that move are followed. If from is null, the
	/// slide is skipped and focus jumps straight to to. At the end, focus is handed to to itself
	/// and the temporary object is destroyed.
	/// </summary>
	IEnumerator LerpBetweenTargets(Transform from, Transform to, float time, float wait) {
		yield return new WaitForSeconds(wait);
		Transform tempTransform = new GameObject().transform;
		if (from) {
			tempTransform.position = from.position;
			SetDepthOfFieldTarget(tempTransform);

			float currentTime = 0;
			// The loop yields before adding deltaTime, so the first frame uses fraction 0. For
			// example, with time 0.5 and 0.1 s frames, the fractions are 0, 0.2, 0.4, 0.6 and 0.8,
			// and then the target is set to to exactly.
			while (currentTime < time) {
				// If either endpoint has been destroyed during the slide, the temporary object
				// stays where it is until the time runs out.
				if (from && to) {
					tempTransform.position = Vector3.Lerp(from.position, to.position, currentTime / time);
				}
				yield return 0;
				currentTime += Time.deltaTime;
			}
		}
		SetDepthOfFieldTarget(to);
		Destroy(tempTransform.gameObject);
	}

	public static void SetDepthOfFieldBlurFrom(float from, float to, float time, float wait) {
		if (storyFunctions)
			storyFunctions.StartCoroutine(storyFunctions.LerpBetweenBlur(from, to, time, wait));
	}
	/// <summary>
	/// Sets the blur to from at once, then lerps it by elapsed/time each frame and finishes exactly
	/// at to. With time 0 the loop is skipped and the blur is set to from and then to within the
	/// same frame.
	/// </summary>
	IEnumerator LerpBetweenBlur(float from, float to, float time, float wait) {
		yield return new WaitForSeconds(wait);

		SetDepthOfFieldBlur(from);

		float currentTime = 0;
		while (currentTime < time) {
			SetDepthOfFieldBlur(Mathf.Lerp(from, to, currentTime / time));
			yield return 0;
			currentTime += Time.deltaTime;
		}

		SetDepthOfFieldBlur(to);
	}

	/// <summary>
	/// This setter and the two below it look up DepthOfFieldScatter on the crossfade camera on
	/// every call and do not cache it.
	/// </summary>
	public static void SetDepthOfFieldActive(bool set) {
		CameraScript.cameraScript.crossfadeCamera.GetComponent<DepthOfFieldScatter>().enabled = set;
	}
	public static void SetDepthOfFieldTarget(Transform target) {
		CameraScript.cameraScript.crossfadeCamera.GetComponent<DepthOfFieldScatter>().DOFTarget(target);
	}
	public static void SetDepthOfFieldBlur(float blur) {
		CameraScript.cameraScript.crossfadeCamera.GetComponent<DepthOfFieldScatter>().DOFBlur(blur);
	}

	public static void FadeObjectTo(GameObject obj, float from, float to, float time) {
		if (storyFunctions)
			storyFunctions.StartCoroutine(storyFunctions.FadeObjectToIEnumerator(obj, from, to, time));
		else
			Debug.LogWarning("Cannot face obj " + obj.name);
	}
	/// <summary>
	/// Works on the renderer's per-object material instance. It sets alpha to from, steps alpha
	/// toward to, and ends exactly at to. The RGB channels stay as they were read at the start.
	/// </summary>
	IEnumerator FadeObjectToIEnumerator(GameObject obj, float from, float to, float fadeTime) {
		Color c = obj.GetComponent<Renderer>().material.color;
		c.a = from;
		obj.GetComponent<Renderer>().material.color = c;
		
		float t = 0f;
		while (t < fadeTime) {
			t += Time.deltaTime;
			c.a = Mathf.Lerp(from, to, t / fadeTime);
			obj.GetComponent<Renderer>().material.color = c;
			yield return 0;
			t += Time.deltaTime;
		}
		c.a = to;
		obj.GetComponent<Renderer>().material.color = c;
	}

	/// <summary>
	/// A positive changeTime is stored as the animator's face override speed before the expression
	/// is set. Zero or a negative value uses the three-argument overload with 0 and true instead.
	/// </summary>
	public static void SetExpression(BaseAnimator animator, BaseAnimator.FacialExpressions expression, float changeTime) {
		if (changeTime > 0) {
			animator.changeFaceOverrideSpeed = changeTime;
			animator.SetFacialExpression(expression);
		} else
			animator.SetFacialExpression(expression, 0, true);
	}


	/// <summary>
	/// Offset that CamPanCoroutine adds to the camera position. It is zero whenever no shake is
	/// running.
	/// </summary>
	Vector3 shakeVector = new Vector3(0, 0, 0);
	public static void CameraShake(float wait, float shakeTime, float amount) {
		if (storyFunctions)
			storyFunctions.StartCoroutine(storyFunctions.CameraShakeCoroutine(wait, shakeTime, amount));
		else
			Debug.LogWarning("Cannot camera shake");
	}
	IEnumerator CameraShakeCoroutine(float wait, float shakeTime, float amount) {
		yield return new WaitForSeconds(wait);

		float currentTime = 0;
		while (currentTime < shakeTime) {
			// A new random offset is picked every frame, with each axis in [-amount, amount]. For
			// example, amount 0.2 moves the camera up to 0.2 units per axis.
			shakeVector = new Vector3(Random.Range(-1f, 1f), Random.Range(-1f, 1f), Random.Range(-1f, 1f)) * amount;
			yield return 0;
			currentTime += Time.deltaTime;
		}
		// Reset so that a pan still running after the shake gets no leftover offset.
		shakeVector = Vector3.zero;
	}

	/// <summary>
	/// Lets SetCameraFollow pause a pan's camera placement without stopping the pan's timer. Every
	/// new pan sets it back to true.
	/// </summary>
	bool cameraSetPosition = true;
	Vector3 cameraHandheldPos;
	Quaternion cameraHandheldRot;
	public static void SetCameraFollow(bool set) {
		storyFunctions.cameraSetPosition = set;
	}

	/// <summary>
	/// Arguments are packed into one object array because the string overload of StartCoroutine
	/// passes a single value. Starting the coroutine by name is what allows StopCamPan to stop it
	/// by name.
	/// </summary>
	public static void CamPan(GameObject cam, GameObject target, float timer, float positionShake, float rotationShake) {
		object[] parms = new object[] { cam, target, timer, positionShake, rotationShake };
		if (storyFunctions)
			storyFunctions.StartCoroutine("CamPanCoroutine", parms);
		else
			Debug.LogWarning("Cannot camera pan");
	}

	public static void StopCamPan() {
		if (storyFunctions)
			storyFunctions.StopCoroutine("CamPanCoroutine");
	}

	/// <summary>
	/// For timer seconds, each frame places cam at target's position plus the handheld drift scaled
	/// by positionShake plus shakeVector. It also sets cam's rotation to target's rotation followed
	/// by the handheld rotation. When the time is up, the two drift coroutines are stopped.
	/// </summary>
	IEnumerator CamPanCoroutine(object[] parms) {
		GameObject cam = (GameObject)parms[0];
		GameObject target = (GameObject)parms[1];
		float timer = (float)parms[2];
		float positionShake = (float)parms[3];
		float rotationShake = (float)parms[4];

		cameraSetPosition = true;
		// Both drift coroutines are started by name so they can be stopped by name at the end.
		// Rotation gets rotationShake up front, while the position drift is scaled in the loop
		// here.
		StartCoroutine("HandHeldChangePos");
		StartCoroutine("HandHeldChangeRot", rotationShake);
		
		float currentTime = 0;
		while (currentTime < timer) {
			// When the target has been destroyed, or following is paused, the camera is left where
			// it is.
			if (cameraSetPosition && target) {
				cam.transform.position = target.transform.position + cameraHandheldPos * positionShake + shakeVector;
				cam.transform.rotation = target.transform.rotation * cameraHandheldRot;
			}
			yield return 0;
			currentTime += Time.deltaTime;
		}

		StopCoroutine("HandHeldChangePos");
		StopCoroutine("HandHeldChangeRot");
	}

	/// <summary>
	/// Runs until stopped. Every 0.5 to 1 second it picks a random point in the unit cube and eases
	/// cameraHandheldPos toward it by a factor of deltaTime*0.5. At 60 fps that is about 0.8% of
	/// the remaining distance per frame, so the point is rarely reached before the next one is
	/// chosen.
	/// </summary>
	IEnumerator HandHeldChangePos() {
		Vector3 newHandheldPos = Vector3.zero;
		while (true) {
			float timer = Random.Range(0.5f, 1f);
			newHandheldPos = new Vector3(Random.Range(-1f, 1f), Random.Range(-1f, 1f), Random.Range(-1f, 1f));

			float currentTime = 0;
			while (currentTime < timer) {
				cameraHandheldPos = Vector3.Lerp(cameraHandheldPos, newHandheldPos, Time.deltaTime * 0.5f);

				yield return 0;
				currentTime += Time.deltaTime;
			}
		}
	}

	/// <summary>
	/// Works like the position drift, but the target is Euler angles of up to ±rotationShake
	/// degrees on each axis, eased with Quaternion.Lerp.
	/// </summary>
	IEnumerator HandHeldChangeRot(float rotationShake) {
		Quaternion newHandheldRot = Quaternion.identity;
		while (true) {
			float timer = Random.Range(0.5f, 1f);
			newHandheldRot = Quaternion.Euler(new Vector3(Random.Range(-1f, 1f), Random.Range(-1f, 1f), Random.Range(-1f, 1f)) * rotationShake);

			float currentTime = 0;
			while (currentTime < timer) {
				cameraHandheldRot = Quaternion.Lerp(cameraHandheldRot, newHandheldRot, Time.deltaTime * 0.5f);

				yield return 0;
				currentTime += Time.deltaTime;
			}
		}
	}
}
