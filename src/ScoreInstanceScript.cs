/*
 * Drives a two-digit score display built from two animated digit models; each digit is shown by
 * setting one texture from materials on three named child boxes. ScoreUp raises score and either
 * steps the display at once or queues the step in addCount while the ones animation is still
 * playing, and Update then applies one queued step each time that animation has finished.
 * ForceScore sets both digits directly with no animation. ResetScore plays the reversed FastSpeed
 * clip on any non-zero digit, zeroes everything and restores the positions saved in Start and
 * SetColorBox.
 */
using UnityEngine;
using System.Collections.Generic;

public class ScoreInstanceScript : MonoBehaviour {
	public GameObject colorBox;
	
	public List<Texture2D> materials = new List<Texture2D>();
	
	public Animation ones;	
	public Animation tens;
	
	public int onesScore = 0;
	public int tensScore = 0;
	public int addCount = 0;
	public int score = 0;
	
	private Vector3 scorePosition;
	private Vector3 colorBoxPosition;

	// Use this for initialization
	void Start () {
		scorePosition = transform.localPosition;
		// A speed of -1 with time set to the clip length makes FastSpeed play backwards from its
		// end whenever ResetScore starts it.
		ones.GetComponent<Animation>()["FastSpeed"].speed = -1f;
		ones.GetComponent<Animation>()["FastSpeed"].time = ones.GetComponent<Animation>()["FastSpeed"].length;
		tens.GetComponent<Animation>()["FastSpeed"].speed = -1f;
		tens.GetComponent<Animation>()["FastSpeed"].time = tens.GetComponent<Animation>()["FastSpeed"].length;
	}
	
	// Update is called once per frame
	void Update () {
		if (addCount > 0 && !ones.isPlaying) {
			ChangeGraphic();
			addCount--;
		}
	}
	
	public void SetColorBox (GameObject box) {
		colorBox = box;
		colorBoxPosition = box.transform.localPosition;
	}
	
	public void ScoreUp () {
		score++;
		if (!ones.isPlaying) {
			ChangeGraphic();
		} else {
			addCount++;
		}
	}
	
	/// <summary>
	/// Counts up one at a time with a carry into the tens digit, e.g. 23 ends as tensScore 2 and
	/// onesScore 3; only these two digits are shown, so materials needs an entry for each digit
	/// value used.
	/// </summary>
	public void ForceScore (int newScore) {
		onesScore = 0;
		tensScore = 0;
		score = newScore;
		for (int i = 0; i < score; i++) {
			onesScore++;
			if (onesScore > 9) {
				onesScore = 0;
				tensScore++;
			}

		}
		UpdateMaterial(tensScore, tens);
		UpdateMaterial(onesScore, ones);
	}
	
	public void ResetScore () {
		score = 0;
		addCount = 0;
		if (onesScore > 0) {
			ones.Play("FastSpeed");
		}
		if (tensScore > 0) {
			tens.Play("FastSpeed");
		}
		onesScore = 0;
		tensScore = 0;
		UpdateMaterial(tensScore, tens);
		UpdateMaterial(onesScore, ones);
		if (colorBox) {
			transform.localPosition = scorePosition;
			colorBox.transform.localPosition = colorBoxPosition;
		}
	}
	
	/// <summary>
	/// Shows the current digit and then increments it, so onesScore can sit at 10 between calls;
	/// the next call wraps it to 0. When the ones digit is 9, the tens digit animates and advances
	/// too, e.g. 19 plays both digits and leaves tens at 2.
	/// </summary>
	void ChangeGraphic () {
		if (onesScore > 9) {
			onesScore = 0;
		}
		if (onesScore == 9) {
			UpdateMaterial (tensScore, tens);
			tens.Play("NormalSpeed");
			tensScore++;
		}
		UpdateMaterial(onesScore, ones);

		ones.Play("NormalSpeed");
		onesScore++;
	}
	
	void UpdateMaterial (int index, Animation obj) {
		obj.transform.FindChild("Box002").gameObject.GetComponent<Renderer>().material.SetTexture("_MainTex", materials[index]);
		obj.transform.FindChild("Box014").gameObject.GetComponent<Renderer>().material.SetTexture("_MainTex", materials[index]);
		obj.transform.FindChild("Box018").gameObject.GetComponent<Renderer>().material.SetTexture("_MainTex", materials[index]);
	}
}
