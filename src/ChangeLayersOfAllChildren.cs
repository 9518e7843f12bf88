using UnityEngine;

/// <summary>
/// Puts an object and everything under it on one layer.
/// </summary>
public class ChangeLayersOfAllChildren {

	public static void ChangeLayersRecursively (GameObject obj, int layer) {
		obj.layer = layer;
		foreach (Transform child in obj.transform) {
			ChangeLayersRecursively(child.gameObject, layer);
		}
	}
}
