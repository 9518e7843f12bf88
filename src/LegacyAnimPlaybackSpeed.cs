/*
 * Sets the playback speed of one named clip on the legacy Animation component once, at startup.
 */
using UnityEngine;

public class LegacyAnimPlaybackSpeed : MonoBehaviour {

	public float playbackSpeed;
	public string animationClip;
	
	// Use this for initialization
	void Start () {
		GetComponent<Animation>()[animationClip].speed = playbackSpeed;
	}
}
