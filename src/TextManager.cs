/*
 * Spawns floating text from the "TextInstance" and "TextInstanceSmall" object pools, and each
 * method returns early when the game's text setting is off. Regular and small text use the main
 * camera pair. When the dual camera is on, they also get a second copy for the dual camera pair,
 * placed on layer 28. Tip text gets only the main-camera copy.
 */
using UnityEngine;


public class TextManager : MonoBehaviour {


	private Camera textCamera;
	private Camera mainCamera;

	public void SpawnText(Vector3 position, string text, bool rotateText = true) {
		if(!GameManager.gameManager.textOn) {
			return;
		}

		// If the main text camera is inactive, no text spawns, not even the dual-camera copy.
		if(!CameraScript.cameraScript.TextCamera.gameObject.activeInHierarchy) {
			return;
		}

		if(!mainCamera) {
			mainCamera = CameraScript.cameraScript.mainCamera;
		}
		if(!textCamera) {
			textCamera = CameraScript.cameraScript.TextCamera;
		}

		// A null string becomes the literal "NULL", so the null shows on screen instead of being
		// passed to InstantiateText.
		if(text == null) {
			text = "NULL";
		}

		GameObject newText = ObjectPool.instance.GetObjectForType("TextInstance", false);
		newText.GetComponent<TextInstance>().InstantiateText(text, Color.white, 1f, false, true, 0f, false, CameraScript.cameraScript.mainCamera, CameraScript.cameraScript.TextCamera, position, rotateText);
		if(CameraScript.cameraScript.dualCameraOn) {
			newText = ObjectPool.instance.GetObjectForType("TextInstance", false);
			newText.GetComponent<TextInstance>().InstantiateText (text, Color.white, 1f, false, true, 0f, false, CameraScript.cameraScript.dualCamera, CameraScript.cameraScript.dualTextCamera, position, rotateText);
			newText.GetComponent<TextInstance>().SetLayer(28);
		}
	}

	/// <summary>
	/// Follows the same path as SpawnText, but uses the small pool and size 0.75, and rotation is
	/// always on.
	/// </summary>
	public void SpawnSmallText(Vector3 position, string text) {
		if(!GameManager.gameManager.textOn) {
			return;
		}

		if(!CameraScript.cameraScript.TextCamera.gameObject.activeInHierarchy) {
			return;
		}
		
		if(text == null) {
			text = "NULL";
		}

		GameObject newText = ObjectPool.instance.GetObjectForType("TextInstanceSmall", false);
		newText.GetComponent<TextInstance>().InstantiateText(text, Color.white, 0.75f, false, true, 0f, false, CameraScript.cameraScript.mainCamera, CameraScript.cameraScript.TextCamera, position, true);

		if(CameraScript.cameraScript.dualCameraOn) {
			newText = ObjectPool.instance.GetObjectForType("TextInstanceSmall", false);
			newText.GetComponent<TextInstance>().InstantiateText (text, Color.white, 0.75f, false, true, 0f, false, CameraScript.cameraScript.dualCamera, CameraScript.cameraScript.dualTextCamera, position, true);
			newText.GetComponent<TextInstance>().SetLayer(28);
		}
	}
	
	/// <summary>
	/// This method skips the text-camera check and never spawns a dual-camera copy.
	/// </summary>
	public void SpawnTipText(Vector3 position, string text) {
		if(!GameManager.gameManager.textOn) {
			return;
		}
		
		if(text == null) {
			text = "NULL";
		}

		GameObject newText = ObjectPool.instance.GetObjectForType("TextInstance", false);
		// Fixed scale is set on the pooled object before InstantiateText, which here gets size
		// 0.5, 3f and true where the others pass 0f and false, with rotation off.
		newText.transform.localScale = new Vector3(0.2769526f, 0.2769526f, 0.2769526f);
		newText.GetComponent<TextInstance>().InstantiateText(text, Color.white, 0.5f, false, true, 3f, true, CameraScript.cameraScript.mainCamera, CameraScript.cameraScript.TextCamera, position, false);
	}
}
