/*
 * Spawns a crack prefab at each of this object's child points in order, 0.9 s apart. Each is
 * flattened to y = 0, parented to parentTransform and played at four times speed; spawning stops
 * at the first inactive child.
 */
using UnityEngine;
using System.Collections;

public class FissureCracks : MonoBehaviour{
	public Transform parentTransform;
	public GameObject crackPrefab;
	
	void Start() {
		StartCoroutine (SpawnCracks ());
	}
	
	IEnumerator SpawnCracks() {
		//0 frame wait for the game to get accurate results when using gameobject.activeinhierarchy
		yield return 0;
		Transform childCrackSpawns = transform;
		// Needs 12 children unless an inactive one comes first.
		for (int i = 0; i<12; i++) {
				if (childCrackSpawns.GetChild (i).gameObject.activeInHierarchy) {
					GameObject spawn = (GameObject)Instantiate (crackPrefab, childCrackSpawns.GetChild (i).position, Quaternion.identity);
					spawn.GetComponent<Animation> () ["StalagFissureCracks"].speed = 4;
					spawn.transform.parent = parentTransform;
					spawn.transform.position = new Vector3 (childCrackSpawns.GetChild (i).position.x, 0, childCrackSpawns.GetChild (i).position.z);
					spawn.SetActive (true);
					yield return new WaitForSeconds (0.9f);
				} 
				else {
					break;
				}
		}
	}
}
