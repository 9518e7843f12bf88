/*
 * Spawns pooled blood decals flat at height 0.1 with a random yaw of 0 to 359 degrees and a scale
 * between 0.4 and 0.7, and shows one of three localized help texts at a position. The help strings
 * are added in Start, so SpawnHelpText before Start would index an empty list.
 */
using UnityEngine;
using System.Collections.Generic;

public class BloodManager : MonoBehaviour {
	private List<string> helpStrings = new List<string>();
	void Start () {
		helpStrings.Add(LanguageManager.languageManager.l.help1);
		helpStrings.Add(LanguageManager.languageManager.l.help2);
		helpStrings.Add(LanguageManager.languageManager.l.help3);
	}
	
	public void SpawnBlood (Vector3 position) {
		GameObject blood = ObjectPool.instance.GetObjectForType ("BloodInstance", false);
		blood.transform.position = new Vector3 (position.x, 0.1f, position.z);
		blood.transform.eulerAngles = new Vector3 (0, Random.Range (0, 360), 0);
		blood.transform.localScale = Vector3.one * Random.Range (0.4f, 0.7f);
	}

	public void SpawnHelpText(Vector3 position) {
		GameManager.gameManager.textmanager.SpawnSmallText(position, helpStrings[Random.Range(0, helpStrings.Count)]);
	}
}
