using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Bystander driven by the path animation on NPCPaths; trigger names "Ribs", "Bench", "RefChair"
/// and "DoorTrigger" pick its actions, and the animator bools set for them only last one frame
/// because LateUpdate clears them.
/// </summary>
[RequireComponent(typeof(Animator))]
public class GymNPCAnimator : MonoBehaviour
{
	protected Animator animator;
	public List<Transform> pathTargets = new List<Transform>();
	private List<Transform> nextTargets = new List<Transform>();
	public GymEnvironment environment;		// Reference to the GymEnvironment, used to reset the NPC when no new target can be found
	private bool walking;
	private Transform target;
	private Transform prevTarget;
	public GameObject NPCPaths;
	public float playBackSpeed;
	public float defaultLookDistance;

	private bool RibsInactive;
	public float RibsInterval = 50f;
	public Transform ribs;

	public int sitChance = 30;	// is the chance of every NPC sitting on the bench in percent, set to 30 as default value

	private bool refereeInactive;
	public float refereeInterval = 30f;

	public Transform shadow;
	public Texture refTexture;
	private Texture normalTexture;

	// Use this for initialization
	void Start ()
	{
		// The texture is cached before any path is chosen so a referee texture applied later can
		// be swapped back to the normal shirt.
		if (transform.FindChild ("guysBody")) {		// get the main material texture of one of the npc's that are in the 3d model
			normalTexture = transform.FindChild ("guysBody").GetComponent<Renderer> ().material.mainTexture;
		} else if (transform.FindChild ("HumanBody")) {
			normalTexture = transform.FindChild ("HumanBody").GetComponent<Renderer> ().material.mainTexture;
		}
		
		animator = GetComponent<Animator> ();
		// SelectNewPath waits for the end of the frame, so the first target is only set after
		// Start has returned.
		FindNewPath ();
		walking = true;
	}

	public void FindNewPath ()
	{
		StartCoroutine (SelectNewPath (defaultLookDistance));
	}

	void FixedUpdate ()
	{
		// Shadow offset and angle are fixed world values, so the shadow keeps the same direction
		// whatever way the NPC faces.
		shadow.position = new Vector3 (transform.position.x - 0.8690778f, 0.01f, transform.position.z + 0.8448279f);
		shadow.eulerAngles = new Vector3 (270, 136.267f, 0);

		if (transform.FindChild ("guysBody")) {
			// Only "guysBody" models get scaled shadows; the shadow grows by 2% per unit of
			// height, e.g. 1.1 times at y = 5.
			shadow.localScale = new Vector3 (3.180592f, 3.180592f, 3.180592f) * (1 + transform.position.y / 50);
		}

		AnimatorStateInfo info = animator.GetCurrentAnimatorStateInfo (0);		// get animation state of animator
		// Steering only runs in the Walk state with a target, so a seated, ribs or referee NPC is
		// never turned or snapped to the ground.
		if (info.nameHash == Animator.StringToHash ("Base Layer.Walk") && target != null && walking) {
			float distance = Vector3.Distance (target.position, transform.position);
			if (distance > 0.2f) {
				// Looking at a point at height 5 tilts the body, which is why the next lines
				// flatten the rotation to yaw only.
				transform.LookAt (new Vector3 (target.position.x, 5, target.position.z));		// always look at the target we're heading towards
			}
			if (transform.position.y > 0.1f) {
				transform.position = new Vector3 (transform.position.x, 0, transform.position.z);	// keep the NPC on the ground
			}
			transform.eulerAngles = new Vector3 (0, transform.eulerAngles.y, 0);
			animator.SetFloat ("distanceTarget", distance);		// distanceTarget in animator controller checks how fast NPC is walking, also doesn't transition when standing still (NPC is usually too close to target point, which is often less than 2 meters)
		}

		// Resuming walking also restores the path speed that Ribs, Bench and Referee set to 0.
		if (animator.GetNextAnimatorStateInfo (0).IsName ("Base Layer.Walk")) {
			NPCPaths.GetComponent<Animation> () ["FullPath"].speed = playBackSpeed;
			walking = true;
		}
		
		// The path is treated as ended one second before its length, so the reset fires before the
		// clip stops at its end.
		if (NPCPaths.GetComponent<Animation> () ["FullPath"].time > NPCPaths.GetComponent<Animation> () ["FullPath"].length - 1) {		// reset path if NPC has reached the final destination
			NPCPaths.GetComponent<Animation> () ["FullPath"].time = 0;
			StartCoroutine (SelectNewPath (defaultLookDistance));
			// RunOnce only waits and changes nothing, so it does not delay the new path.
			StartCoroutine (RunOnce (8));
		}
	}
	
	void LateUpdate ()
	{
		// These bools work as one-frame pulses; a transition that reads them must happen in the
		// frame they were set.
		animator.SetBool ("ribs", false);
		animator.SetBool ("bench", false);
		animator.SetBool ("referee", false);
	}

	IEnumerator SelectNewPath (float distance)		// when walking to the end of the animation, find a new random target
	{
		NPCPaths.GetComponent<Animation> () ["FullPath"].speed = playBackSpeed;
		nextTargets.Clear ();

		yield return new WaitForEndOfFrame ();

		foreach (Transform pathTarget in pathTargets) {			// search for a new random path from those that are nearby
			if (Vector3.Distance (transform.position, pathTarget.position) < distance) {
				nextTargets.Add (pathTarget);
			}
		}
			
		if (nextTargets.Count > 0) {
			// prevTarget is removed so the same point is not picked twice in a row; if it was the
			// only candidate the list becomes empty and the NPC is handed to the environment.
			nextTargets.Remove (prevTarget);
			if (nextTargets.Count == 0) {
				environment.ResetNPC (gameObject);
				yield break;
			}
			int selectNewTargetPoint = UnityEngine.Random.Range (0, nextTargets.Count);
			target = nextTargets [selectNewTargetPoint];		// new target
			prevTarget = target;

			// The texture follows the target name, so a referee swaps to refTexture while walking
			// to the chair and back on the next target.
			if ( target.name == "RefChair01Target" || target.name == "RefChair02Target") {      // referees have different texture then the others
				if (transform.FindChild ("guysBody")) { 
					transform.FindChild ("guysBody").GetComponent<Renderer> ().material.mainTexture = refTexture;
				} else if ( transform.FindChild("HumanBody")) {
					transform.FindChild ("HumanBody").GetComponent<Renderer> ().material.mainTexture = refTexture;
				}
			} else {
				if (transform.FindChild ("guysBody")) {						// regular npc's have normal shirts
					transform.FindChild ("guysBody").GetComponent<Renderer> ().material.mainTexture = normalTexture;
				} else if (transform.FindChild ("HumanBody")) {
					transform.FindChild ("HumanBody").GetComponent<Renderer> ().material.mainTexture = normalTexture;
				}
			}
				
		} else {
			// With no point within distance, the NPC is handed to the environment instead of being
			// left without a target.
			environment.ResetNPC (gameObject);			// this happens when the NPC cannot find a new random target within the look distance
		}
	}

	IEnumerator RunOnce (float timeout)			// wait...
	{
		yield return new WaitForSeconds (timeout);
	}
	
	void OnTriggerEnter (Collider other)
	{
		if (other.gameObject.name == "Ribs") {
			walking = false;
			Ribs (other);
		} else if (other.gameObject.name == "Bench") {
			walking = false;
			Bench (other);
		} else if (other.gameObject.name == "RefChair") {
			walking = false;
			Referee (other);
		} else if (other.gameObject.name == "DoorTrigger" && other.gameObject.transform.parent.GetComponent<GymEnvironment> ()) {
			other.gameObject.transform.parent.GetComponent<GymEnvironment> ().OpenDoor ();
		}
	}

	void Ribs (Collider other)
	{
		// While RibsInactive is set, every "Ribs" trigger just resumes walking.
		if (animator != null && RibsInactive == false) {
			if (NPCPaths.GetComponent < Animation > () != null) {
				NPCPaths.GetComponent<Animation> () ["FullPath"].speed = 0;
			}
			if (animator.GetCurrentAnimatorStateInfo (0).nameHash == Animator.StringToHash ("Base Layer.Walk")) {
				StartCoroutine (MoveAndRotateToRibs (other));
			}
		} else {
			walking = true;
		}
	}

	IEnumerator MoveAndRotateToRibs (Collider other)
	{
		animator.SetFloat ("distanceTarget", 1);
		// The collider is turned off so the same NPC or another one does not trigger the ribs
		// again during the action.
		other.GetComponent <Collider> ().enabled = false;	// disable ribs collider
		
		iTween.MoveTo (gameObject, ribs.position, 0.5f);
		// Faces a point 10 units past the ribs along z, so the final facing is about +z whatever
		// side the NPC came from.
		iTween.RotateTo (gameObject, Quaternion.LookRotation (new Vector3 (ribs.position.x, ribs.position.y, ribs.position.z + 10) - transform.position).eulerAngles, 0.5f);
		yield return new WaitForSeconds (0.5f);
		animator.SetBool ("ribs", true);
		StartCoroutine (ReEnableRibsCollider (other));

		// MatchStart and MatchEnd are read from animator curves as normalized times of the clip
		// being matched.
		animator.MatchTarget (ribs.position, ribs.rotation, AvatarTarget.Root, new MatchTargetWeightMask (new Vector3 (1, 1, 1), 1), animator.GetFloat ("MatchStart"), animator.GetFloat ("MatchEnd"));

		yield return new WaitForSeconds (1.5f);
	}

	IEnumerator ReEnableRibsCollider (Collider other)
	{
		// Only one re-enable timer runs at a time; a second call returns at once without turning
		// the collider back on.
		if (!RibsInactive) {
			RibsInactive = true;
			yield return new WaitForSeconds (RibsInterval);
			other.GetComponent <Collider> ().enabled = true;	// enable ribs collider again
			RibsInactive = false;
		}
	}

	void Bench (Collider other)
	{
		// With sitChance 30, Range(0, 100) gives 0 to 99, so values 0 to 29 sit, which is 30%.
		if (animator != null && UnityEngine.Random.Range (0, 100) < sitChance) {    // guy has a chance to sit on bench, otherwise NPC will walk through collider and continue to walk
			if (NPCPaths.GetComponent < Animation > () != null) {
				NPCPaths.GetComponent<Animation> () ["FullPath"].speed = 0;
			}
			if (animator.GetCurrentAnimatorStateInfo (0).nameHash == Animator.StringToHash ("Base Layer.Walk")) {   // if NPC is just walking, so not currently another action is happening
				animator.SetBool ("bench", true);
				other.GetComponent <Collider> ().enabled = false;	// disable the bench collider
				// The bench object needs a child named "BenchTarget", or the next line throws.
				Transform tempBenchRef = other.transform.FindChild ("BenchTarget");
				transform.position = tempBenchRef.position;		// set position and rotation to snap to bench animation
				transform.LookAt (new Vector3 (tempBenchRef.position.x + 10, tempBenchRef.position.y, tempBenchRef.position.z));		// compensation for funky angles
				
				// Root is matched one unit above the bench target so the seat height lines up with
				// the sitting clip.
				animator.MatchTarget (new Vector3 (tempBenchRef.position.x, tempBenchRef.position.y + 1, tempBenchRef.position.z), tempBenchRef.rotation, AvatarTarget.Root, new MatchTargetWeightMask (new Vector3 (1, 1, 1), 1), animator.GetFloat ("MatchStart"), animator.GetFloat ("MatchEnd"));
			}
		} else {
			walking = true;
		}
	}

	void Referee (Collider other)
	{
		if (animator != null && refereeInactive == false) {
			if (NPCPaths.GetComponent < Animation > () != null) {
				NPCPaths.GetComponent<Animation> () ["FullPath"].speed = 0;
			}
			if (animator.GetCurrentAnimatorStateInfo (0).nameHash == Animator.StringToHash ("Base Layer.Walk")) {
				StartCoroutine (MoveAndRotateToReferee (other));
			}
		} else {
			walking = true;
		}
	}

	IEnumerator MoveAndRotateToReferee (Collider other)
	{
		animator.SetFloat ("distanceTarget", 0);
		other.GetComponent <Collider> ().enabled = false;	// disable the collider

		// Fixed world position of the referee chair; every referee goes to this same spot.
		iTween.MoveTo (gameObject, iTween.Hash ("position", new Vector3 (28f, 0, 0.94f), "time", 0.5f));
		// Looking from the origin toward the NPC turns its back on the center.
		iTween.RotateTo (gameObject, Quaternion.LookRotation (transform.position - new Vector3 (0, 0, 0)).eulerAngles, 0.5f);	// look to center always
		yield return new WaitForSeconds (0.5f);

		animator.SetBool ("referee", true);
		// One frame is waited so the referee state has started before the pose is forced.
		yield return new WaitForEndOfFrame ();

		transform.eulerAngles = Quaternion.LookRotation (transform.position - new Vector3 (0, 0, 0)).eulerAngles;	// look to center always
		// Position is set again after the tween because the final spot shifts with the rotation.
		transform.localPosition = new Vector3 (27.5f, 0, 0.94f);	// this is not so nice, but values differ from 26.98 - 27.5 with the different rotations
		StartCoroutine (ReEnableRefereeCollider (other));
	}

	IEnumerator ReEnableRefereeCollider (Collider other)
	{
		if (!refereeInactive) {
			refereeInactive = true;
			yield return new WaitForSeconds (refereeInterval);
			other.GetComponent <Collider> ().enabled = true;	// enable the collider gain
			refereeInactive = false;
		}

	}

}
