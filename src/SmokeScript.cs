/*
 * Draws a rising smoke trail with a LineRenderer on non-player characters. Every updateSpeed
 * seconds the stored points shift one slot back, the head gets a new random drift, and the trail
 * grows by one point until it holds twenty. Every frame the trailing points drift along their own
 * directions while the head stays pinned to the transform. A sudden jump of the emitter restarts
 * the trail, and the texture scrolls with the shift so the stepping is hidden.
 */
using UnityEngine;

public class SmokeScript : MonoBehaviour {
	private LineRenderer line;
	private int currentNumberOfPoints = 2;
	private int numberOfPoints = 20;
	public float updateSpeed = 0.25f;
	public float riseSpeed = 0.25f;
	public float spread = 0.2f;
	private Transform tr;
	private Vector3[] positions;
	private Vector3[] directions;
	private int i;
	private float timeSinceUpdate;
	private Material lineMaterial;
	private float lineSegment;
	private float resetThreshold = 2f;
	private bool allPointsAdded = false;
	private Vector3 tempVec;
	/// <summary>
	/// -1 never matches a real scale, so the first interval always calls UpdateScale.
	/// </summary>
	private float lastLosx = -1;
	
	// Use this for initialization
	void Start () {
		line = GetComponent<LineRenderer>();
		// Smoke runs only under a BaseAnimator that is not a PlayerAnimator; otherwise the line is
		// cleared and the object switched off.
		if(GetComponentInParent<BaseAnimator>() == null || GetComponentInParent<BaseAnimator>() is PlayerAnimator){
			line.SetVertexCount(0);
			gameObject.SetActive(false);
			return;
		}
		tr = transform;
		lineMaterial = line.material;
		lineSegment = 1f/numberOfPoints;
		positions = new Vector3[numberOfPoints];
		directions = new Vector3[numberOfPoints];
		line.SetVertexCount(currentNumberOfPoints);
		for(i = 0; i < currentNumberOfPoints; i++){
			tempVec = GetSmokeVec();
			directions[i] = tempVec;
			positions[i] = tr.position;
			line.SetPosition(i, positions[i]);
		}
	}
	
	// Update is called once per frame
	void Update () {
		timeSinceUpdate += Time.deltaTime;
		if(timeSinceUpdate > updateSpeed){
			// Subtracting instead of zeroing keeps the leftover time, so the intervals do not
			// drift.
			timeSinceUpdate -= updateSpeed;
			if(lastLosx != tr.lossyScale.x){
				UpdateScale();
			}
			if(!allPointsAdded){
				currentNumberOfPoints += 1;
				line.SetVertexCount(currentNumberOfPoints);
				tempVec = GetSmokeVec();
				directions[0] = tempVec;
				positions[0] = tr.position;
				line.SetPosition(0, positions[0]);
			}
			if(!allPointsAdded && currentNumberOfPoints == numberOfPoints){
				allPointsAdded = true;
			}
			// Shift each point and direction one slot towards the tail; slot 0 is refilled right
			// after.
			for(i = currentNumberOfPoints - 1; i > 0; i --){
				tempVec = positions[i-1];
				positions[i] = tempVec;
				tempVec = directions[i-1];
				directions[i] = tempVec;
			}
			tempVec = GetSmokeVec();
			directions[0] = tempVec;
		}
		for(i = 1; i < currentNumberOfPoints; i ++){
			tempVec = positions[i];
			tempVec += directions[i]*Time.deltaTime;
			positions[i] = tempVec;
			line.SetPosition(i, positions[i]);
		}
		// SqrMagnitude is compared, so the threshold is a squared distance: 2 means a jump of
		// about 1.41 units.
		if(Vector3.SqrMagnitude(positions[0] - tr.position) > resetThreshold){
			ResetSmoke();
		}
		positions[0] = tr.position;
		line.SetPosition(0, tr.position);
		if(allPointsAdded){
			// The offset moves from 0 to 1/20 across each interval, one segment's length, matching
			// the point shift.
			lineMaterial.SetTextureOffset("_MainTex", new Vector2(lineSegment * (timeSinceUpdate/updateSpeed), 0f));
		}
	}
	
	private void ResetSmoke(){
		allPointsAdded = false;
		line.SetVertexCount(1);
		currentNumberOfPoints = 1;
	}
	
	private void UpdateScale(){
		lastLosx = tr.lossyScale.x;
		updateSpeed = .1f;
		// Everything follows the world x scale: at scale 1 this gives rise .0625, spread .01,
		// widths .00625 to .0625 and a reset threshold of .025.
		riseSpeed = lastLosx/16f;
		spread = lastLosx/100f;
		line.SetWidth(lastLosx/160f, lastLosx/16f);
		resetThreshold = lastLosx/40f;
	}
	
	private Vector3 GetSmokeVec(){
		// y is never negative, so after normalising the drift leans upward even before riseSpeed
		// is added.
		Vector3 pos = new Vector3(Random.Range(-1.0f, 1.0f), Random.Range(0.0f, 1.0f), Random.Range(-1.0f, 1.0f));
		pos.Normalize();
		pos *= spread;
		pos.y += riseSpeed;
		return pos;
	}
	
}
