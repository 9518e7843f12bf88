/*
 * Keeps the main camera at a fixed base position plus a fading shake offset and a small, smoothed
 * drift toward the average ground position of the active players. A static reference set in Awake
 * lets other code reach it. Start records the base pose, gathers the scene's cameras for the
 * split-screen layout and then deactivates the object. FocusOnTarget hands control to a look-at
 * coroutine and an iTween field-of-view zoom, and ResetCameraPosition stops both and restores the
 * base pose.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class CameraScript : MonoBehaviour {
	private const float defShakeAmount = 5f;

	/// <summary>
	/// Assigned in Awake, so it points at whichever instance woke most recently.
	/// </summary>
	public static CameraScript cameraScript;
	public float shakeTime = 0.3f;
	public float shakeAmount = 5;
	public Vector3 cameraPosition;
	public Vector3 cameraRotation;

	private Vector3 shakeVector;
	private float shakeStart;
	private bool shake = false;
	private Vector3 lastPosition = new Vector3();
	private Vector3 windFactor = new Vector3(0, 0, 0);
	public bool slerp = true;

	public GameManager playermanager;
	public Camera TextCamera;

	Hashtable ht;

	public CrossFadeProExample crossfade;
	public Camera crossfadeCamera;

	public Camera dualCamera;
	public Camera dualTextCamera;
	private List<Camera> cameras = new List<Camera>();
	public Camera mainCamera;
	public Camera mouseCamera;
	private bool mainCameraOverlays = true;
	private bool dialogCameraActive;

	public GameObject blurEffect;

	public bool debugCamera;
	public bool dualCameraOn;

	private Vector3 storyPos;
	private Vector3 storyOffset;
	void Awake(){
		cameraScript = this;
	}

	public void SetCameraStoryOffset(bool set, bool fast = false){
		if (fast) {
			cameraPosition = set ? storyOffset : storyPos;
		} else {
			StartCoroutine(CameraStoryOffsetEnumerator(set));
		}
	}

	IEnumerator CameraStoryOffsetEnumerator(bool set){
		// The raised story position is set here, so it only exists once this coroutine has run.
		storyOffset = new Vector3 (0, 82.3f, -74.1f);

		Vector3 start = set ? storyPos : storyOffset;
		Vector3 end = set ? storyOffset : storyPos;
		
		
		float f = 0;
		// Moves linearly over two seconds of scaled time; after 1 s the camera is halfway between
		// start and end.
		while (f < 2) {
			cameraPosition = Vector3.Lerp(start, end, f / 2);
			yield return 0;
			f += Time.deltaTime;
		}
	}

	public void SetCameraFieldOfView(float newFov){
		mainCamera.fieldOfView = newFov;
		mouseCamera.fieldOfView = newFov;
		// Also published as a global shader value, so shaders see the same field of view as the
		// cameras.
		Shader.SetGlobalFloat("_CAMERA_FOV", newFov);
	}

	void Start () {
		playermanager = GameManager.gameManager;
		// Zoom used by FocusOnTarget: goes from 34.1 to 20 over 2 s, calling UpdateFieldOfView on
		// this object each step.
		ht = iTween.Hash("from", 34.1f, "to", 20f, "time", 2f, "onupdate", "UpdateFieldOfView", "easetype", iTween.EaseType.easeOutExpo);
		cameraPosition = transform.position;
		storyPos = cameraPosition;
		cameraRotation = transform.eulerAngles;
		// The true flag includes inactive cameras, so cameras enabled later still get the
		// split-screen layout.
		Camera[] foundcameras = GameManager.gameManager.transform.parent.gameObject.GetComponentsInChildren<Camera>(true);
		for (int i = 0; i < foundcameras.Length; i++) {
			cameras.Add(foundcameras[i]);
		}
		cameras.Add(GetComponent<Camera>());
		cameras.Add(crossfadeCamera);

		SetCameraFieldOfView(34.1f);
		gameObject.SetActive(false);
	}

	public void ToggleDualCamera () {
		dualCameraOn = !dualCameraOn;
		dualCamera.gameObject.SetActive(dualCameraOn);
		// Doubles the window width when turning on and halves it when turning off, so calls must
		// alternate to return to the original size.
		if(dualCameraOn)
			Screen.SetResolution(Screen.width * 2, Screen.height, Screen.fullScreen);
		else
			Screen.SetResolution(Screen.width / 2, Screen.height, Screen.fullScreen);

		for (int i = 0; i < cameras.Count; i++) {
			if (cameras[i] != dualCamera) {
				if (dualCameraOn) {
					if (mainCameraOverlays)
						cameras[i].rect = new Rect (0.5f, 0, 0.5f, 1);
					else
						cameras[i].rect = new Rect (0, 0, 0.5f, 1);
				}
				else
					cameras[i].rect = new Rect(0, 0, 1, 1);
			}
		}

		if (dualCameraOn && !mainCameraOverlays)
			GetComponent<Camera>().rect = new Rect(0.5f, 0, 0.5f, 1);


	}

	public void UpdateFieldOfView(float val){
		SetCameraFieldOfView(val);
	}

	public void SetDialogCamera(bool set, bool quick = false){
		crossfade.ChangeCamera(set);
		dialogCameraActive = set;
	}

	void FixedUpdate () {
		if (shake) {
			// The random offset is scaled by the shake time left, so it fades to zero; with
			// shakeTime 0.3 and 0.1 s elapsed, the factor is 0.2.
			shakeVector = new Vector3 (Random.Range (-shakeAmount, shakeAmount),
				                    Random.Range (-shakeAmount, shakeAmount), 0) *
				(shakeStart + shakeTime - Time.unscaledTime);

			if (Time.unscaledTime > shakeStart + shakeTime) {
				shake = false;
				shakeVector = Vector3.zero;
			}
		}

		Vector3 avgPos = new Vector3 ();
		// Starts at 1, so the world origin counts as one extra sample, which also avoids dividing
		// by zero; players at x=4 and x=8 average to 12/3 = 4.
		int playersFound = 1;
		for (int i = 0; i < playermanager.Characters.Count; i++) {
			if (playermanager.Characters[i]) {
				PlayerMove character = playermanager.Characters [i];
				if (character.playerMoveEnabled && !character.ragdoll && !character.specialPlayer) {
					avgPos += playermanager.Characters [i].transform.position;
					playersFound++;
				}
			}
		}
		avgPos.y = 0;
		avgPos /= playersFound;
		if (slerp) {
			// Moves 3% of the way toward the target each fixed step, smoothing out sudden player
			// movement.
			avgPos = Vector3.Slerp (lastPosition, avgPos + windFactor, 0.03f);
		} else {
			avgPos = Vector3.zero;
		}
		lastPosition = avgPos;
		// Only an eighth of the smoothed offset is applied, so the camera drifts only slightly.
		transform.position = cameraPosition + shakeVector + avgPos / 8;
	}

	public void StartWindMove (float length) {
		StartCoroutine (WindMove (length));
	}

	IEnumerator WindMove (float length) {
		// Ramps the wind offset up over 1 s, jitters it by ±0.4 around the wind direction (times
		// 10) for length−2 seconds, then ramps it down over 1 s.
		for (int i = 0; i < 10; i++) {
			windFactor = playermanager.windFactor * i;
			yield return new WaitForSeconds(0.1f);
		}
		for (int i = 0; i < (length - 2) * 10; i++) {
			windFactor = new Vector3(Random.Range(playermanager.windFactor.x - 0.4f, playermanager.windFactor.x + 0.4f), 0,
				Random.Range(playermanager.windFactor.z - 0.4f, playermanager.windFactor.z + 0.4f)) * 10;
			yield return new WaitForSeconds(0.1f);
		}
		for (int i = 0; i < 10; i++) {
			windFactor = playermanager.windFactor * (10 - i);
			yield return new WaitForSeconds(0.1f);
		}
		
	}

	public void StartShake (float minus = 0, float shakeAmt = 5f) {
		shakeAmount = shakeAmt;
		// Shifting the start back by minus shortens the shake and makes it begin weaker.
		shakeStart = Time.unscaledTime - minus;
		shake = true;
		if (dualCameraOn) {
			iTween.ShakePosition(dualCamera.gameObject, new Vector3(2f, 2f, 2f), shakeTime - minus);
		}
	}

	public void FocusOnTarget (PlayerMove target) {
		StartCoroutine ("CameraLookAt", target.ragdollSpline);
		iTween.ValueTo(gameObject, ht);
		this.enabled = false;
		lastPosition = (cameraPosition + lastPosition) / 2;
	}

	IEnumerator CameraLookAt (Transform target) {
		float f = 0;
		// Runs for 4.5 s of unscaled time; the turn rate grows from 2 to 9 times deltaTime as f
		// rises.
		while (f < 4.5f) {
			if (target) {
				Quaternion rotation = Quaternion.LookRotation (target.position - transform.position);
				transform.rotation = Quaternion.Slerp (transform.rotation, rotation, Time.deltaTime * Mathf.Clamp (f, 1, 5) * 2);

			}
			yield return 0;
			f += Time.unscaledDeltaTime;
		}
	}

	public void ResetCameraPosition () {
		// Stopped by name, which matches the string-based StartCoroutine in FocusOnTarget.
		StopCoroutine ("CameraLookAt");
		iTween.Stop(gameObject);
		SetCameraFieldOfView(34.1f);
		transform.position = cameraPosition;
		lastPosition = Vector3.zero;
		shakeVector = Vector3.zero;
		windFactor = Vector3.zero;
		shake = false;
		transform.eulerAngles = cameraRotation;
		this.enabled = true;
	}

	void OnDisable(){
		RemoveAllTextInstances();
	}

	void OnEnabble(){
		RemoveAllTextInstances();
	}

	public void RemoveAllTextInstances(){
		TextInstance[] textInstances = TextCamera.GetComponentsInChildren<TextInstance>(true);
		for (int i = 0; i < textInstances.Length; i++) {
			// Each floating text under the text camera goes back to the shared pool rather than
			// being destroyed.
			ObjectPool.instance.PoolObject(textInstances[i].gameObject);
		}
	}
}
