/*
 * Keeps a flat shadow under a target. Each physics step it moves to the target's x and z just
 * above the ground, faces downward, and grows as the target rises.
 */
using UnityEngine;

public class ShadowFollow : MonoBehaviour {
	
	public Transform target;
	private Vector3 scale;
	private bool setScale;
	
	// Use this for initialization
	void Start () {
		SetScale();
	}
	
	void FixedUpdate () {
		UpdateShadow();
	}
	
	private void SetScale()
	{
		// The guard captures the original scale only once, even if UpdateShadow is called before
		// Start.
		if(setScale)
			return;

		scale = transform.localScale;
		setScale = true;
	}
	
	public void UpdateShadow()
	{
		SetScale();
		if(target){
			transform.position = new Vector3(target.position.x, 0.01f, target.position.z);
			transform.eulerAngles = new Vector3(270, transform.eulerAngles.y, 0);
			// At a height of 25 the shadow is 1.5 times its captured scale; at a height of 0 it is
			// unchanged.
			transform.localScale = scale*(1 + target.position.y/50f);
		}
	}
}
