/*
 * Animates one lightning strike. Start records the rest local positions of the bolt's child
 * transforms, skipping the three named pieces, and then hides the bolt. Once strikeWait seconds
 * have passed, FixedUpdate plays the strike sound, shows the bolt and drops it into place. It then
 * re-jitters the bones and the light every updateLigthning seconds. After strikeTime more seconds
 * it raises the bolt out and destroys the parent object.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class StoryLightning : MonoBehaviour {
	public GameObject ligthningObj;
	public Light ligthningLight;
	public SoundScript s_strike;
	/// <summary>
	/// Parallel to bones. Index i holds bone i's rest position, and every jitter is added to that
	/// rest position, so the offsets never accumulate.
	/// </summary>
	public List<Vector3> orgPos = new List<Vector3>();
	public List<Transform> bones = new List<Transform>();

	float spawnTime;
	bool ligthningEnable;

	float updateLigthning = 0.05f;
	/// <summary>
	/// Starting at -10 makes the first jitter check pass at once.
	/// </summary>
	float lastUpdateLigthning = -10;
	/// <summary>
	/// Jitter amplitude: x and z move within ±0.15 and y within ±0.075 of the rest position.
	/// </summary>
	float frequency = 0.15f;
	float strikeWait = 0.5f;
	float strikeTime = 0.75f;

	// Use this for initialization
	void Start () {
		Transform[] allChildren = ligthningObj.GetComponentsInChildren<Transform>();
		foreach (Transform child in allChildren) {
			if (child.name == "lightning" || child.name == "Bone001" || child.name == "Effect")
				continue;
			
			orgPos.Add(child.localPosition);
			bones.Add(child);
		}
		ligthningObj.SetActive(false);
		Instantiate();
	}

	void Instantiate() {
		spawnTime = Time.time;
	}
	void FixedUpdate() {
		if(Time.time > spawnTime + strikeWait) {
			if (!ligthningEnable) {
				s_strike.PlaySound(0, false);
				ligthningEnable = true;
		        ligthningObj.SetActive(true);
				StartCoroutine("MoveIn");
			}

			if (Time.time > lastUpdateLigthning + updateLigthning) {
				ChangeLightning();				
			}

			// moving is true during MoveIn's 0.3 s and stays true once MoveOut starts, so MoveOut
			// is started only once. With the defaults it begins about 1.25 s after spawn, and the
			// parent is destroyed about 1 s after that.
			if (Time.time > spawnTime + strikeWait + strikeTime && !moving) {
				StartCoroutine("MoveOut");
			}
		}
	}

	bool moving;
	IEnumerator MoveIn() {
		if (GameManager.gameManager.currentLevel is Level_OilRig)
			(GameManager.gameManager.currentLevel as Level_OilRig).ShowLightning(this.transform.position);

		moving = true;
		// The bolt slides down from local y 20 to where it was placed, over 0.3 s.
		iTween.MoveFrom(ligthningObj, iTween.Hash("y", 20, "time", 0.3f, "islocal", true));
		yield return new WaitForSeconds(0.3f);
		moving = false;
	}

	IEnumerator MoveOut() {
		moving = true;
		iTween.MoveTo(ligthningObj, iTween.Hash("y", 50, "time", 0.5f, "islocal", true));
		yield return new WaitForSeconds(1);
		Destroy(transform.parent.gameObject);
	}

	void ChangeLightning() {
		for (int i = 0; i < bones.Count; i++) {
			bones[i].transform.localPosition = orgPos[i] + new Vector3(Random.Range(-frequency, frequency), Random.Range(-frequency/2, frequency/2), Random.Range(-frequency, frequency));
		}

		lastUpdateLigthning = Time.time;

		// Each jitter also gives the light a random intensity between 0.5 and 1.2 and a random
		// green channel between 0.65 and 1.
		ligthningLight.intensity = Random.Range(0.5f, 1.2f);
		Color c = ligthningLight.color;
		c.g = Random.Range(0.65f, 1f);
		ligthningLight.color = c;
	}
}
