/*
 * Drives a face rig: mouth blend shape 0, blowing shape 1, an eyebrow shape, four eyelid rotations
 * and the eyes' laser decal, plus bools and triggers on the parent's Animator. Shape 0 has three
 * modes that share autoMouth and talking: FixedUpdate follows the parent's z rotation, NewTalk
 * follows an AudioSource's spectrum, and otherwise MouthOpen fades over 0.3 s. Coroutines started
 * by name are ended by name in Laugh, SetTalk, MouthOpen, MouthBlowing and EyelidShake.
 */
using UnityEngine;
using System.Collections;

public class FinalBossFaceAnimator : MonoBehaviour {

	protected Animator animator;
	public GameObject leftEye;
	public GameObject rightEye;
	public GameObject eyelidLT, eyelidLB, eyelidRT, eyelidRB;
	public SkinnedMeshRenderer eyeBrows;
	public SkinnedMeshRenderer faceSkinned;
	public Texture2D eyesDecal;
	
	/// <summary>
	/// autoMouth lets FixedUpdate steer the mouth and makes MouthOpen write at once; talking marks
	/// NewTalk as owner of the mouth, blocking FixedUpdate and FadeMouthOpen writes.
	/// </summary>
	bool autoMouth;
	bool talking;
	/// <summary>
	/// Extra opening added to the audio level in NewTalk, reset to 0 three seconds after
	/// SetMinTalk.
	/// </summary>
	float minTalk;
	/// <summary>
	/// Smoothed auto-mode opening, kept within 0 to 100.
	/// </summary>
	float lastMouth;
	
	void Awake () {
		animator = transform.parent.GetComponent<Animator>();
		autoMouth = true;
	}
	
	/// <summary>
	/// Turning the laugh off stops MouthLaugh and hands the mouth back to auto mode; turning it on
	/// lets MouthLaugh clear autoMouth.
	/// </summary>
	public void Laugh (bool active) {
		animator.SetBool("laugh", active);
		if (active) {
			StartCoroutine("MouthLaugh");
		}
		else {
			StopCoroutine("MouthLaugh");
			autoMouth = true;
		}
	}
	
	public void SetTalk (AudioSource a) {
		// Stopping by name first means a new clip replaces any talk already running.
		StopCoroutine("NewTalk");
		StartCoroutine("NewTalk", a);
	}
	
	public void SetMinTalk (float set) {
		minTalk = set;
		StartCoroutine(ResetMinTalk());
	}
	
	IEnumerator ResetMinTalk () {
		yield return new WaitForSeconds(3.0f);
		minTalk = 0.0f;
	}
	
	IEnumerator NewTalk (AudioSource audioSource) {
		talking = true;
		autoMouth = false;
		float[] data = new float[64];
		float data2 = 0;
		audioSource.GetOutputData(data, 0);
		
		foreach (float s in data) {
			data2 += Mathf.Abs(s);
		}
		data2 = data2/64;
		
		float elapsed = 0.0f;
		
		// Runs until the clip stops, but for at least one second of unpaused time.
		while (audioSource.isPlaying || (elapsed < 1.0f)) {
			data2 = 0;
			audioSource.GetSpectrumData(data, 0, FFTWindow.BlackmanHarris);
			foreach (float s in data) {
				data2 += Mathf.Abs(s);
			}
			// Example: a spectrum sum of 0.01 averages 0.00015625, and times 13000 that is about
			// 2.03. With minTalk 0 the target weight is about 97.97, nearly closed, and each frame
			// moves 20% of the way there.
			data2 = data2/64 * 13000 + minTalk;
			data2 = 100f - data2;
			
			faceSkinned.SetBlendShapeWeight(0, Mathf.Lerp(faceSkinned.GetBlendShapeWeight(0), data2, 0.2f));
			yield return 0;
			elapsed += Time.deltaTime;
			// While paused, the loop waits without adding time, so the one-second minimum resumes
			// afterwards.
			while (MenuManager.menuManager.pauseMenu.pauseEnabled) {
				yield return 0;
			}
		}
		autoMouth = true;
		talking = false;
	}
	
	void FixedUpdate () {
		if (autoMouth && !talking) {
			// localEulerAngles.z lies in 0 to 360: a 10 degree tilt targets 60, while a small
			// negative tilt reads near 360 and clamps to 100.
			float target = transform.parent.localEulerAngles.z * 6;
			lastMouth = Mathf.Clamp(Mathf.Lerp(lastMouth, target, 0.1f), 0.0f, 100.0f);
			MouthOpen(lastMouth);
			
		}
	}
	
	/// <summary>
	/// Repeats every 0.03 s by restarting itself by name, so Laugh(false) stopping MouthLaugh ends
	/// the chain.
	/// </summary>
	IEnumerator MouthLaugh () {
		autoMouth = false;
		
		if (!talking) {
			MouthOpen(transform.parent.localEulerAngles.z * 13);
		}
		yield return new WaitForSeconds(0.03f);
		StartCoroutine("MouthLaugh");
	}

	/// <summary>
	/// amount is the opening, stored as 100 minus it; auto and talking modes apply it at once,
	/// otherwise a 0.3 s fade replaces any running fade.
	/// </summary>
	public void MouthOpen (float amount) {
		if (autoMouth) {
			faceSkinned.SetBlendShapeWeight(0, 100f-amount);	
		}
		else if (talking) {
			faceSkinned.SetBlendShapeWeight(0, 100f - amount);
		}
		else {
			StopCoroutine("FadeMouthOpen");
			StartCoroutine("FadeMouthOpen", (100f-amount));
		}
		
	}

	/// <summary>
	/// Fades from the current weight; frames spent talking write nothing but still use up the 0.3
	/// s.
	/// </summary>
	IEnumerator FadeMouthOpen (float to) {
		float from = faceSkinned.GetBlendShapeWeight(0);
		float elapsed = 0.0f;
		while (elapsed < 0.3f) {
			if (!talking) {faceSkinned.SetBlendShapeWeight(0, Mathf.Lerp(from, to, elapsed/0.3f));}
			yield return 0;
			elapsed += Time.deltaTime;
		}
	}

	public void MouthBlowing (float amount) {
		StopCoroutine("FadeMouthBlowing");
		StartCoroutine("FadeMouthBlowing", amount);
	}

	IEnumerator FadeMouthBlowing (float to) {
		float from = faceSkinned.GetBlendShapeWeight(1);
		float elapsed = 0.0f;
		while (elapsed < 0.3f) {
			faceSkinned.SetBlendShapeWeight(1, Mathf.Lerp(from, to, elapsed/0.3f));
			yield return 0;
			elapsed += Time.deltaTime;
		}
	}

	public void CloseEyeLB (float amount) {
		eyelidLB.transform.localEulerAngles = new Vector3(Mathf.Clamp(amount, 0.0f, 45.0f), 340.0f, 0.0f);
	}

	public void EyelidShake (bool set) {
		if (set) {
			StartCoroutine("EyelidShaking");
		}
		else {
			StopCoroutine("EyelidShaking");
		}
	}
	
	/// <summary>
	/// Runs until EyelidShake(false). Every 0.05 to 0.1 s it picks new targets within 20 degrees of
	/// 45 for the lower lids and 315 for the upper lids, easing toward them by deltaTime times 16
	/// per frame.
	/// </summary>
	IEnumerator EyelidShaking () {
		float eyelidOffsetB = 45.0f;
		float eyelidOffsetT = 315.0f;
		while (1==1) {
			float shakeTime = Random.Range(0.05f, 0.1f);
			float randomOffsetLB = Random.Range(-20.0f, 20.0f);
			float randomOffsetRB = Random.Range(-20.0f, 20.0f);
			float randomOffsetLT = Random.Range(-20.0f, 20.0f);
			float randomOffsetRT = Random.Range(-20.0f, 20.0f);
			float elapsed = 0.0f;
			while (elapsed < shakeTime) {
				eyelidLB.transform.localEulerAngles = new Vector3(Mathf.Lerp(eyelidLB.transform.localEulerAngles.x, eyelidOffsetB + randomOffsetLB, (Time.deltaTime * 16.0f)), 340.0f, 0.0f);
				eyelidRB.transform.localEulerAngles = new Vector3(Mathf.Lerp(eyelidRB.transform.localEulerAngles.x, eyelidOffsetB + randomOffsetRB, (Time.deltaTime * 16.0f)), 20.0f, 0.0f);
				eyelidLT.transform.localEulerAngles = new Vector3(Mathf.Lerp(eyelidLT.transform.localEulerAngles.x, eyelidOffsetT + randomOffsetLT, (Time.deltaTime * 16.0f)), 340.0f, 0.0f);
				eyelidRT.transform.localEulerAngles = new Vector3(Mathf.Lerp(eyelidRT.transform.localEulerAngles.x, eyelidOffsetT + randomOffsetRT, (Time.deltaTime * 16.0f)), 20.0f, 0.0f);
				yield return 0;
				elapsed += Time.deltaTime;
			}
		}
	}
	
	
	
	public void EyeLaser(bool active = true) {
		if (active) {
			StartCoroutine(FadeLaserTexture(true));
			animator.SetBool("laser", true);
		}
		else {
			StartCoroutine(FadeLaserTexture(false));
			animator.SetBool("laser", false);
		}
		EyelidShake(active);
	}
	
	/// <summary>
	/// Ramps _DecalAmount between 0 and 1 over 0.3 s on each eye's own material instance, then
	/// writes the exact end value; OffsetTexture is enabled before a fade-in and disabled only
	/// after a fade-out.
	/// </summary>
	IEnumerator FadeLaserTexture (bool fadeIn) {
		Material lMaterial = leftEye.GetComponent<Renderer>().material;
		Material rMaterial = rightEye.GetComponent<Renderer>().material;
		float alpha = 0.0f;
		if (fadeIn) {
			leftEye.GetComponent<OffsetTexture>().enabled = true;
			rightEye.GetComponent<OffsetTexture>().enabled = true;
			float elapsed = 0.0f;
			while (elapsed < 0.3f) {
				alpha = elapsed/0.3f;
				lMaterial.SetFloat("_DecalAmount", alpha);
				rMaterial.SetFloat("_DecalAmount", alpha);
				yield return 0;
				elapsed += Time.deltaTime;
			}
			alpha = 1.0f;
			lMaterial.SetFloat("_DecalAmount", alpha);
			rMaterial.SetFloat("_DecalAmount", alpha);
		}
		else {
			float elapsed = 0.0f;
			while (elapsed < 0.3f) {
				alpha = 1.0f - elapsed/0.3f;
				lMaterial.SetFloat("_DecalAmount", alpha);
				rMaterial.SetFloat("_DecalAmount", alpha);
				yield return 0;
				elapsed += Time.deltaTime;
			}
			
			alpha = 0.0f;
			lMaterial.SetFloat("_DecalAmount", alpha);
			rMaterial.SetFloat("_DecalAmount", alpha);
			leftEye.GetComponent<OffsetTexture>().enabled = false;
			rightEye.GetComponent<OffsetTexture>().enabled = false;
		}
	}
	
	public void BlowAFireball() {
		StartCoroutine(HandleBlowAFireball());
	}
	
	/// <summary>
	/// Timeline: blow for 1.5 s, then stop blowing. After 0.1 s the mouth fades to an opening of 5,
	/// and after 0.4 s more auto mode returns, two seconds in all.
	/// </summary>
	IEnumerator HandleBlowAFireball () {
		autoMouth = false;
		MouthOpen(100f);
		MouthBlowing(100f);
		eyeBrows.SetBlendShapeWeight(0, 100f);
		animator.SetBool("blow", true);
		
		yield return new WaitForSeconds(1.5f);
		MouthBlowing(0f);
		eyeBrows.SetBlendShapeWeight(0, 0f);
		animator.SetBool("blow", false);
		
		yield return new WaitForSeconds(0.1f);
		MouthOpen(5f);
		yield return new WaitForSeconds(0.4f);
		autoMouth = true;
	}
	
	
	/// <summary>
	/// Held version of the blow. When turned on, autoMouth is cleared before MouthOpen so the mouth
	/// fades open; when turned off, it is set first so MouthOpen(0) closes the mouth at once.
	/// </summary>
	public void Fireballs(bool active = true) {
		if (active) {
			autoMouth = false;
			MouthOpen(100f);
			MouthBlowing(100f);
			eyeBrows.SetBlendShapeWeight(0, 100f);
			animator.SetBool("blow", true);
		}
		else {
			autoMouth = true;
			MouthBlowing(0f);
			MouthOpen(0f);
			eyeBrows.SetBlendShapeWeight(0, 0f);
			animator.SetBool("blow", false);
		}
		EyelidShake(active);
	}
	
	/// <summary>
	/// When on, the eyes close partway and the right eye pulses in z between 1 and 1.1. When off,
	/// they reopen, the pulse stops and eases back to 1 over 0.4 s, and auto mode returns after 0.8
	/// s.
	/// </summary>
	public void VulnerableEyes(bool active) {
		if (active) {
			autoMouth = false;
			StartCoroutine("CloseEyes", true);
			iTween.ScaleTo(rightEye, iTween.Hash("scale", new Vector3(1, 1, 1.1f), "time", 0.6f, "islocal", true, "easetype", iTween.EaseType.spring, "looptype", iTween.LoopType.pingPong));
		}
		else {
			StartCoroutine(EnableAutoMouthAfter(0.8f));
			
			StartCoroutine("CloseEyes", false);
			iTween.Stop(rightEye);
			iTween.ScaleTo(rightEye, iTween.Hash("scale", new Vector3(1, 1, 1), "time", 0.4f, "islocal", true, "easetype", iTween.EaseType.linear));
		}
		animator.SetBool("look", active);
	}
	
	public void ValnerableEyesHit(bool finalHit = false) {
		iTween.Stop(rightEye);
		if (finalHit) {
			animator.SetTrigger("finalHit");
		}
		else {
			animator.SetTrigger("hit");
		}
		StartCoroutine(EyesHit());
	}
	
	/// <summary>
	/// The right eye squashes to 0.7, bounces to 1.05 at 0.16 s and settles at 1 at 0.27 s, while
	/// the lids move to 42 below and 302 above over 0.3 s. After 0.2 s, look is cleared and the
	/// lids go to 3 below and 2 above; 2 s later CloseEyes(false) reopens them.
	/// </summary>
	IEnumerator EyesHit () {
		float lb = 42f;
		float rb = 31;
		float lt = 302;
		float eyelidLBstart = eyelidLB.transform.localEulerAngles.x;
		float eyelidRBstart = eyelidRB.transform.localEulerAngles.x;
		float eyelidLTstart = eyelidLT.transform.localEulerAngles.x;
		float eyelidRTstart = eyelidRT.transform.localEulerAngles.x;
		iTween.ScaleTo(rightEye, iTween.Hash("scale", new Vector3(0.7f, 0.7f, 0.7f), "time", 0.1f, "islocal", true, "easetype", iTween.EaseType.spring));
		iTween.ScaleTo(rightEye, iTween.Hash("scale", Vector3.one * 1.05f, "time", 0.15f, "islocal", true, "easetype", iTween.EaseType.spring, "delay", 0.16f));
		iTween.ScaleTo(rightEye, iTween.Hash("scale", Vector3.one * 1.00f, "time", 0.2f, "islocal", true, "easetype", iTween.EaseType.spring, "delay", 0.27f));
		
		{
		float elapsed = 0.0f;
		while (elapsed < 0.3f) {
			eyelidLB.transform.localEulerAngles = new Vector3(Mathf.LerpAngle(eyelidLBstart, lb, elapsed/0.3f), 340.0f, 0.0f);
			eyelidRB.transform.localEulerAngles = new Vector3(Mathf.LerpAngle(eyelidRBstart, lb, elapsed/0.3f), 20.0f, 0.0f);
			eyelidLT.transform.localEulerAngles = new Vector3(Mathf.LerpAngle(eyelidLTstart, lt, elapsed/0.3f), 340.0f, 0.0f);
			eyelidRT.transform.localEulerAngles = new Vector3(Mathf.LerpAngle(eyelidRTstart, lt, elapsed/0.3f), 20.0f, 0.0f);
			yield return 0;
			elapsed += Time.deltaTime;
		}
		}
		yield return new WaitForSeconds(0.2f);
		
		animator.SetBool("look", false);
		
		eyelidLBstart = eyelidLB.transform.localEulerAngles.x;
		eyelidRBstart = eyelidRB.transform.localEulerAngles.x;
		eyelidLTstart = eyelidLT.transform.localEulerAngles.x;
		eyelidRTstart = eyelidRT.transform.localEulerAngles.x;
		// LerpAngle takes the short way: from 315 to 2 it turns 47 degrees through 360 rather than
		// 313 back.
		lb = 3f;
		rb = 2f;
		
		{
		float elapsed = 0.0f;
		while (elapsed < 0.3f) {
			eyelidLB.transform.localEulerAngles = new Vector3(Mathf.LerpAngle(eyelidLBstart, lb, elapsed/0.3f), 340.0f, 0.0f);
			eyelidRB.transform.localEulerAngles = new Vector3(Mathf.LerpAngle(eyelidRBstart, lb, elapsed/0.3f), 20.0f, 0.0f);
			eyelidLT.transform.localEulerAngles = new Vector3(Mathf.LerpAngle(eyelidLTstart, rb, elapsed/0.3f), 340.0f, 0.0f);
			eyelidRT.transform.localEulerAngles = new Vector3(Mathf.LerpAngle(eyelidRTstart, rb, elapsed/0.3f), 20.0f, 0.0f);
			yield return 0;
			elapsed += Time.deltaTime;
		}
		}
		yield return new WaitForSeconds(2f);
		StartCoroutine(CloseEyes(false));
	}
	
	/// <summary>
	/// Eases all four lids over 0.5 s either to closed angles (305 above, 344 and 31 below) or to
	/// open rest angles (315 above, 45 below).
	/// </summary>
	IEnumerator CloseEyes (bool close) {
		float lt = close ? 305 : 315;
		float lb = close ? 344 : 45;
		float rt = close ? 305 : 315;
		float rb = close ? 31 : 45;

		float eyelidLBstart = eyelidLB.transform.localEulerAngles.x;
		float eyelidRBstart = eyelidRB.transform.localEulerAngles.x;
		float eyelidLTstart = eyelidLT.transform.localEulerAngles.x;
		float eyelidRTstart = eyelidRT.transform.localEulerAngles.x;
		
		float elapsed = 0.0f;
		while (elapsed < 0.5f) {
			eyelidLB.transform.localEulerAngles = new Vector3(Mathf.LerpAngle(eyelidLBstart, lb, elapsed/0.5f), 340.0f, 0.0f);
			eyelidRB.transform.localEulerAngles = new Vector3(Mathf.LerpAngle(eyelidRBstart, rb, elapsed/0.5f), 20.0f, 0.0f);
			eyelidLT.transform.localEulerAngles = new Vector3(Mathf.LerpAngle(eyelidLTstart, lt, elapsed/0.5f), 340.0f, 0.0f);
			eyelidRT.transform.localEulerAngles = new Vector3(Mathf.LerpAngle(eyelidRTstart, rt, elapsed/0.5f), 20.0f, 0.0f);
			yield return 0;
			elapsed += Time.deltaTime;
		}
	}
	
	IEnumerator EnableAutoMouthAfter(float time) {
		yield return new WaitForSeconds(time);
		
		autoMouth = true;
	}
}
