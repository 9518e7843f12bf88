/*
 * Animates background scenery. It sets the whale's swim and path speeds and holds the rock and
 * splash animations frozen at speed zero until a coroutine plays them. It also loops the three
 * roof rock animations with random gaps, turns every light projector each physics step, and fires
 * a projector pulse each time the whale-entry object crosses y = -8. Projectors are pooled: Splash
 * borrows the first one in lightProjectors and appends it back when done, while rotateLights keeps
 * them all.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class BGAnimations : MonoBehaviour {

	public GameObject	whale;
	public GameObject	whaleEnterLava;
	public GameObject	whalePath;
	public GameObject	whaleLavaSplashAnim;
	public GameObject	whaleLavaSplash;
	
	/// <summary>
	/// True while the whale-entry object counts as below y = -8; FixedUpdate flips it at each
	/// crossing so one crossing gives one splash, and an object starting above -8 fires on the
	/// first step.
	/// </summary>
	bool	playOnce;
	
	public GameObject	rocks01;
	public GameObject	rocks02;
	public GameObject	rocks03;
	
	public List<GameObject> lightProjectors = new List<GameObject>();
	List<GameObject> rotateLights = new List<GameObject>();
	
	void Start () {
		
		whale.GetComponent<Animation>()["Swim"].speed = .35f;
		whalePath.GetComponent<Animation>()["Default"].speed = .25f;
		whaleLavaSplash.SetActive(false);
		whaleLavaSplashAnim.GetComponent<Animation>()["Default"].speed = 0.0f;
		playOnce = true;
		
		rocks01.GetComponent<Animation>()["Default"].speed = 0.0f;
		rocks02.GetComponent<Animation>()["Default"].speed = 0.0f;
		rocks03.GetComponent<Animation>()["Default"].speed = 0.0f;
		
		StartCoroutine("RoofRocks");
		
		// Copied so rotation still reaches projectors that Splash has taken out of the pool.
		for (int f=0; f < lightProjectors.Count; f++) {
			rotateLights.Add(lightProjectors[f]);
		}
		
	}
	
	void FixedUpdate () {
		
		if (whaleEnterLava.transform.position.y > -8.0f && playOnce) {
			playOnce = false;
			StartCoroutine(Splash(whaleEnterLava.transform.position + (whaleEnterLava.transform.right * 4.0f)));
		}
		else if (whaleEnterLava.transform.position.y < -8.0f && !playOnce) {
			playOnce = true;
			StartCoroutine(Splash(whaleEnterLava.transform.position + (whaleEnterLava.transform.right * 8.0f)));
		}
		
		for (int f=0; f < rotateLights.Count; f++) {
			// 0.5 degrees per fixed step, which at a 0.02 s step is 25 degrees per second.
			rotateLights[f].transform.localEulerAngles += new Vector3(0.0f, 0.5f, 0.0f);
		}
		
	}
	
	IEnumerator LavaSplash () {
		whaleLavaSplash.transform.position = new Vector3(whaleEnterLava.transform.position.x, whaleLavaSplash.transform.position.y, whaleEnterLava.transform.position.z) + whaleEnterLava.transform.right;
		whaleLavaSplash.transform.eulerAngles = new Vector3(0.0f, whalePath.transform.eulerAngles.y, 0.0f);
		whaleLavaSplash.SetActive(true);
		whaleLavaSplashAnim.GetComponent<Animation>()["Default"].speed = 0.6f;
		whaleLavaSplashAnim.GetComponent<Animation>().Play();
		yield return new WaitForSeconds(1.2f);
		whaleLavaSplash.SetActive(false);
		yield return new WaitForSeconds(0.1f);
		whaleLavaSplash.transform.position = new Vector3(whaleEnterLava.transform.position.x, -1.0f, whaleEnterLava.transform.position.z) + whaleEnterLava.transform.right * 4.0f;
		whaleLavaSplash.transform.eulerAngles = new Vector3(0.0f, whalePath.transform.eulerAngles.y, 0.0f);
		whaleLavaSplash.SetActive(true);
		whaleLavaSplashAnim.GetComponent<Animation>()["Default"].speed = 0.6f;
		whaleLavaSplashAnim.GetComponent<Animation>().Play();
		yield return new WaitForSeconds(1.2f);
		whaleLavaSplash.SetActive(false);
	}

	IEnumerator Splash (Vector3 position) {
		// With the pool empty the crossing gets no pulse.
		if (lightProjectors.Count > 0) {
			GameObject lightProjector = lightProjectors[0];
			lightProjectors.Remove(lightProjector);
			
			position.y = 0.0f;
			lightProjector.SetActive(true);
			lightProjector.transform.position = new Vector3(position.x, position.y + 1.0f, position.z);
			// One random value serves as both tween time and wait, so the projector hides as it
			// reaches local y 5.5.
			float randomWait = Random.Range(1.5f, 2.0f);
			iTween.MoveTo(lightProjector, iTween.Hash("y", 5.5f, "time", randomWait, "islocal", true, "easetype", iTween.EaseType.easeOutQuad));
			yield return new WaitForSeconds(randomWait);
			lightProjector.SetActive(false);
			lightProjectors.Add(lightProjector);
		}
		else {
			yield return 0;
		}
	}
	
	/// <summary>
	/// One cycle lasts 24 to 34 seconds, then the coroutine restarts itself.
	/// </summary>
	IEnumerator RoofRocks () {
		
		rocks01.GetComponent<Animation>()["Default"].speed = 0.5f;
		rocks01.GetComponent<Animation>().Play();
		
		yield return new WaitForSeconds(Random.Range(8.0f, 12.0f));
		
		rocks02.GetComponent<Animation>()["Default"].speed = 0.75f;
		rocks02.GetComponent<Animation>().Play();
		
		yield return new WaitForSeconds(Random.Range(10.0f, 14.0f));
		
		rocks03.GetComponent<Animation>()["Default"].speed = 0.85f;
		rocks03.GetComponent<Animation>().Play();
		
		yield return new WaitForSeconds(Random.Range(6.0f, 8.0f));
		
		StartCoroutine("RoofRocks");
	}


}
