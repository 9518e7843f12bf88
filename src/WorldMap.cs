using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class WorldMap : MonoBehaviour
{
	/// <summary>
	/// Whenever the map is activated the camera will start moving
	/// and its field of view is reset.
	/// </summary>
	void OnEnable ()
	{
		//Move the camera to wherever it must be
		StartCameraMovement ();

		//Set to 36 FOV
		worldMapCamera.GetChild (0).GetComponent<Camera> ().fieldOfView = 36;
	}

	/// <summary>
	/// Your other gui tools will call this function to change the camera
	/// position and the level preview at the same time.
	/// </summary>
	/// <param name="levelIndex">Level index.</param>
	public void MoveCameraTo (int levelIndex, int chapterInt, bool fast = false)
	{
		if (fast) {
			LeanTween.cancel (worldMapCamera.gameObject);
			worldMapCamera.transform.position = levelPositions [levelIndex].position;
			worldMapCamera.transform.rotation = levelPositions [levelIndex].rotation;
			focalPoint.transform.position = levelGameObjects [chapterInt].transform.position;
			currentLevelIndex = levelIndex;
		} else {
			// A second call to the same level does nothing, so a tween that is already running is
			// not restarted.
			if (levelIndex == currentLevelIndex) {
				return;
			}

			float delayAmount = 0;
			float tweenTime = 1;

			LeanTween.cancel (worldMapCamera.gameObject);
			LeanTween.cancel (focalPoint.gameObject);

			//If it was on the first index to the last, move the camera to the ice island then to the new level
			if (currentLevelIndex == 0 && levelIndex == 4) {
				LeanTween.move (worldMapCamera.gameObject, levelPositions [3].position, 0.5f).setEase (LeanTweenType.linear);
				LeanTween.rotate (worldMapCamera.gameObject, levelPositions [3].eulerAngles, 0.5f).setEase (LeanTweenType.linear);
				delayAmount = 0.5f;
				tweenTime = 1;
			} else if (currentLevelIndex == 4 && levelIndex == 0) {
				LeanTween.move (worldMapCamera.gameObject, levelPositions [3].position, 0.3f).setEase (LeanTweenType.linear);
				LeanTween.rotate (worldMapCamera.gameObject, levelPositions [3].eulerAngles, 0.3f).setEase (LeanTweenType.linear);
				delayAmount = 0.3f;
				tweenTime = 1;
			}
					
			LeanTween.move (worldMapCamera.gameObject, levelPositions [levelIndex].position, tweenTime).setEase (LeanTweenType.easeOutQuart).setDelay (delayAmount);
			LeanTween.rotate (worldMapCamera.gameObject, levelPositions [levelIndex].eulerAngles, tweenTime).setEase (LeanTweenType.easeOutQuart).setDelay (delayAmount);
			
			LeanTween.move (focalPoint.gameObject, levelGameObjects [chapterInt].transform.position, tweenTime).setEase (LeanTweenType.easeOutQuart).setDelay (delayAmount);

			currentLevelIndex = levelIndex;
		}
	}

	/// <summary>
	/// Shows the graphics of a new level, or the question mark if it
	/// hasnt been played, either instantly or animated.
	/// </summary>
	/// <param name="newIndex">New index.</param>
	public void ChangeLevelGraphics (int newIndex, bool snap = false)
	{
		StopCoroutine ("ChangeLevelGraphicsIenumerator");

		// If the question mark is showing, the call still goes through even when the index is
		// unchanged, so the question mark can be swapped for the level.
		if (currentGameIndex == newIndex && !questionMarkActive) {
			//Needs to be done in case the question mark is visible, but not not any level
			//is showing.
			return;
		}

		if (snap) {

			questionMarkActive = false;
				
			//If the user has not played the selected level
			if (!MenuManager.menuManager.gameProgression.slots [GameManager.gameManager.currentGameProgression].played [newIndex]) {
				//Set that true so we know later on.
				questionMarkActive = true;
			}

			//If there is a current index, then shrink that level and stop any animation
			if (currentGameIndex != -1) {
				// An index of -1 means no level has been shown yet, and there is nothing to hide.
				LeanTween.cancel (levelGameObjects [currentGameIndex]);
				levelGameObjects [currentGameIndex].SetActive (false);
				levelGameObjects [currentGameIndex].transform.localScale = Vector3.one * 0.2f;
								
			}


			currentGameIndex = newIndex;

			if (questionMarkActive) {
				//If the question mark is true then perform the animation
				LeanTween.cancel (questionMark);
				questionMark.SetActive (true);
				// The question mark goes to the camera's current level position, so MoveCameraTo
				// has to run first to put it in the right place.
				questionMark.transform.position = levelQuestionMarksPositions [currentLevelIndex].position;
				questionMark.transform.eulerAngles = levelQuestionMarksPositions [currentLevelIndex].eulerAngles;
				questionMark.transform.localScale = Vector3.one;
			} else {
				//Otherwise increase the scale of the level to make it visible
				LeanTween.cancel (levelGameObjects [currentGameIndex]);
				levelGameObjects [currentGameIndex].SetActive (true);
				levelGameObjects [currentGameIndex].transform.localScale = Vector3.one;

				//Hide the question mark
				questionMark.transform.localScale = Vector3.zero;
			}
		} else {
			StartCoroutine ("ChangeLevelGraphicsIenumerator", newIndex);
		}
	}

	/// <summary>
	/// Plays the animation of closing one level and showing another using
	/// an enumiter.
	/// </summary>
	/// <returns>The level graphics ienumerator.</returns>
	/// <param name="newIndex">New index.</param>
	IEnumerator ChangeLevelGraphicsIenumerator (int newIndex)
	{
		//Store the index and close
		int oldIndex = currentGameIndex;
		
		//Determine whether the player has played the level, if they havent then show the
		//question mark. If they have, then show the level icon
		questionMarkActive = false;
		//If the user has not played the selected level
		if (!MenuManager.menuManager.gameProgression.slots [GameManager.gameManager.currentGameProgression].played [newIndex]) {
			//Set that true so we know later on.
			questionMarkActive = true;
		}
		
		// If oldIndex is -1 here, indexing the list throws, so the first change of level graphics
		// has to go through the snap path.
		LeanTween.cancel (levelGameObjects [oldIndex]);
		LeanTween.cancel (levelGameObjects [newIndex]);
		
		// Shrinks to 0.2 instead of 0, the same resting scale the snap path uses; objects are
		// hidden after the wait below.
		LeanTween.scale (levelGameObjects [currentGameIndex], Vector3.one * 0.2f, 0.1f).setEase (LeanTweenType.easeInQuad);
		
		currentGameIndex = newIndex;
		
		if (questionMarkActive) {
			//If the question mark is true then perform the animation
			LeanTween.cancel (questionMark);
			questionMark.SetActive (true);
			questionMark.transform.localScale = new Vector3 (0.1f, 0.1f, 0.1f);
			questionMark.transform.position = levelQuestionMarksPositions [currentLevelIndex].position;
			questionMark.transform.eulerAngles = levelQuestionMarksPositions [currentLevelIndex].eulerAngles;
			LeanTween.scale (questionMark, Vector3.one, 0.15f).setEase (LeanTweenType.easeOutQuad);
		} else {
			//Otherwise increase the scale of the level to make it visible
			LeanTween.cancel (levelGameObjects [currentGameIndex]);
			levelGameObjects [currentGameIndex].SetActive (true);
			LeanTween.scale (levelGameObjects [currentGameIndex], Vector3.one, 0.15f).setEase (LeanTweenType.easeOutQuad);
			
			//Hide the question mark
			LeanTween.scale (questionMark, Vector3.zero, 0.15f).setEase (LeanTweenType.easeOutQuad);
		}
		
		// Matches the 0.1-second shrink, so old levels are turned off only after they have
		// finished scaling down.
		yield return new WaitForSeconds (0.1f);
		
		for (int i = 0; i < levelGameObjects.Count; i++) {
			if (i != newIndex) {
				levelGameObjects [i].SetActive (false);
			}
		}

	}

	/// <summary>
	/// Sets position and rotation to that specified for the menu start.
	/// </summary>
	public void SetToMenuStart ()
	{
		int pos = Random.Range (0, menuStartPositions.Count);
		LeanTween.cancel (worldMapCamera.gameObject);
		worldMapCamera.transform.position = menuStartPositions [pos].position;
		worldMapCamera.transform.rotation = menuStartPositions [pos].rotation;

	}

	/// <summary>
	/// Sets to level camera fast.
	/// </summary>
	public void SetToLevelCamera (int level)
	{
		LeanTween.cancel (worldMapCamera.gameObject);
		worldMapCamera.transform.position = levelPositions [level].position;
		worldMapCamera.transform.rotation = levelPositions [level].rotation;

	}

	void Start ()
	{
		//Add the clouds in
		for (int i = 0; i < cloudParent.childCount; i++)
			clouds.Add (cloudParent.GetChild (i));

		//Set a random speed for each
		for (int i = 0; i < clouds.Count; i++)
			cloudSpeed.Add (Random.Range (0.0025f, 0.004f));


		//Disable all level gameobjects once the next frame is called.
		StartCoroutine (DisableFirstFrame ());
	}

	IEnumerator DisableFirstFrame ()
	{
		// Waits one frame, so other components can still read the level objects during their first
		// frame before they are hidden.
		yield return 0;

		for (int i = 0; i < levelGameObjects.Count; i++)
			levelGameObjects [i].SetActive (false);
	}

	void FixedUpdate ()
	{
		//Move the clouds
		for (int i = 0; i < clouds.Count; i++) {
			// Clouds drift along +x and +z, yet the wrap checks test negative limits, so they only
			// wrap when the parent's axes point the other way.
			clouds [i].position += new Vector3 (1, 0, 0.5f) * cloudSpeed [i];

			//If the local x position is less than, then it will be off side
			//move it to the other side
			if (clouds [i].localPosition.x < -6.0f) {
				clouds [i].localPosition += new Vector3 (12.0f, 0, 0);
			}

			//If the local z position is less than, then it will be off side
			//move it to the other side
			if (clouds [i].localPosition.z < -5.25f)
				clouds [i].localPosition += new Vector3 (0, 0, 9.0f);

		}
	}

	/// <summary>
	/// Used to call the iemumerator for camera pop.
	/// </summary>
	public void StartCameraPop ()
	{
		StopCoroutine ("CameraPop");
		StartCoroutine ("CameraPop");
	}

	/// <summary>
	/// IEnumerator for camera pop.
	/// </summary>
	IEnumerator CameraPop ()
	{
		Camera c = worldMapCamera.GetChild (0).GetComponent<Camera> ();

		float startFOV = c.fieldOfView;

		//Shrink the camera to 33
		for (float f = 0; f < 0.1f; f += Time.deltaTime) {
			c.fieldOfView = Mathf.Lerp (startFOV, 33, f / 0.1f);
			yield return 0;
		}

		//Increase the camera to 36
		for (float f = 0; f < 0.1f; f += Time.deltaTime) {
			c.fieldOfView = Mathf.Lerp (33, 36, f / 0.1f);
			yield return 0;
		
		}
	}

	/// <summary>
	/// Used to call the iemumerator for camera movement.
	/// </summary>
	public void StartCameraMovement ()
	{
		// Stopping first keeps a single wobble loop running when OnEnable fires again.
		StopCoroutine ("CameraMovement");
		StartCoroutine ("CameraMovement");
	}

	/// <summary>
	/// IEnumerator for camera movement.
	/// </summary>
	IEnumerator CameraMovement ()
	{
		Vector3 newHandheldPos = Vector3.zero;
		Transform cameraTransform = worldMapCamera.GetChild (0);

		while (true) {
			float timer = Random.Range (1.0f, 3.0f);
			newHandheldPos = new Vector3 (Random.Range (-1.0f, 1.0f), Random.Range (-1.0f, 1.0f), Random.Range (-1.0f, 1.0f)) * 0.08f;

			for (float f = 0; f < timer; f += Time.deltaTime) {
				// Lerps by a small fraction each frame, so the camera eases toward a random offset
				// of up to 0.08 per axis and never quite reaches it before a new target is picked.
				cameraTransform.localPosition = Vector3.Lerp (cameraTransform.localPosition, newHandheldPos, Time.deltaTime * 0.25f);
				yield return 0;
			}
		}
	}

	/// <summary>
	/// The world map camera.
	/// </summary>
	public Transform worldMapCamera;

	/// <summary>
	/// The clouds will be instantiated in this transforms child position
	/// </summary>
	public Transform cloudParent;

	/// <summary>
	/// Delete cloud parent.
	/// </summary>
	public GameObject deleteCloud;

	/// <summary>
	/// The sky, hides the island from most angles.
	/// </summary>
	public GameObject sky;

	/// <summary>
	/// The boat.
	/// </summary>
	public GameObject boat;

	/// <summary>
	/// The start flag.
	/// </summary>
	public Transform startFlag;

	/// <summary>
	/// The question mark.
	/// </summary>
	public GameObject questionMark;

	/// <summary>
	/// The focal point.
	/// </summary>
	public Transform focalPoint;

	/// <summary>
	/// A list of positions that the camera is able to use
	/// when changing levels.
	/// </summary>
	public List<Transform> levelPositions = new List<Transform>();

	/// <summary>
	/// A list of question marks that will be shown when the user hasnt
	/// played a level
	/// </summary>
	public List<Transform> levelQuestionMarksPositions = new List<Transform> ();

	/// <summary>
	/// A list of level prefabs that the user will be able to move between
	/// </summary>
	public List<GameObject> levelGameObjects = new List<GameObject>();

	/// <summary>
	/// A list of positions that the sprites for the gusts can use when they dont have
	/// a gameobject.
	/// </summary>
	public List<Transform> characterPositions = new List<Transform>();

	/// <summary>
	/// A list of Camera positions that the boat will use/
	/// </summary>
	public List<Transform> menuStartPositions = new List<Transform>();

	/// <summary>
	/// A readonly list of clouds that are spawned.
	/// </summary>
	List<Transform> clouds = new List<Transform> ();

	/// <summary>
	/// A readonly list of cloud speeds that are stored.
	/// </summary>
	List<float> cloudSpeed = new List<float> ();

	/// <summary>
	/// The current level index, used to prevent the camera from constantly
	/// showing the same level.
	/// </summary>
	int currentLevelIndex;

	/// <summary>
	/// The current game index.
	/// </summary>
	int currentGameIndex = -1;

	/// <summary>
	/// Is the question mark currently active.
	/// </summary>
	bool questionMarkActive = false;
}
