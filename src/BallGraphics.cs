/*
 * Keeps a static registry of pickup components that are live, adding them on start or enable and
 * removing them on disable. Picking one up can destroy its parent object and broadcasts
 * "DisablePickup". Each frame a shadow is kept at ground height under the object.
 */
using UnityEngine;
using System.Collections.Generic;

public class BallGraphics : MonoBehaviour {

	public string ballGraphics;
	public bool fakeBall;
	/// <summary>
	/// Shared by all instances; both Start and OnEnable add to it, so Contains prevents duplicates.
	/// </summary>
	public static List<BallGraphics> pickups = new List<BallGraphics>();
	public GameObject broadcastObj;
	public Transform shadow;

	public void Start () {
		if (!pickups.Contains(this)){
			pickups.Add(this);
		}
	}

	public void OnEnable(){
		if (!pickups.Contains(this)){
			pickups.Add(this);
		}
	}

	public void OnDisable(){
		
		if (pickups.Contains(this)){
			pickups.Remove(this);
		}
	}

	public BallGraphics PickUp(){

		if(destroyOnPickup){
			if (pickups.Contains(this)){
				pickups.Remove(this);
			}
			Destroy(transform.parent.gameObject);

		}	
		if(broadcastObj){
			broadcastObj.BroadcastMessage("DisablePickup",this);
		}
		return this;
	}

	void Update(){

		if(shadow){
			shadow.position = new Vector3(transform.position.x, 0.25f, transform.position.z);
			shadow.eulerAngles = new Vector3(270,180,0);
			// The shadow grows with height: at y = 50 the factor is 1 + 50/50 = 2, doubling its
			// size.
			shadow.localScale = new Vector3(2.885725f,2.885725f,2.885725f) * scale * (1+(transform.position.y /50));
		}


	}

	public bool destroyOnPickup = true;
	public float scale = 1f;

}
