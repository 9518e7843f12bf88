/*
 * A free-fly camera that the O key turns on and off. While it is on, W/S, A/D and Q/E move it a
 * tenth of a unit per frame along its own axes, and dragging with the left mouse button turns it.
 * Separately, each physics step turns it 2.5 percent of the way toward any set target.
 */
using UnityEngine;

public class MovieScript : MonoBehaviour {

	public Transform target;
    public bool camerabool = false;

	float mouseX,mouseY;


	void Update () {

		if(Input.GetKeyDown(KeyCode.O)){
			camerabool=!camerabool;
		}


		if(camerabool){
			if(Input.GetKey(KeyCode.W)){
				transform.position+=transform.forward/10;
			}
			if(Input.GetKey(KeyCode.S)){
				transform.position-=transform.forward/10;
			}
			if(Input.GetKey(KeyCode.A)){
				transform.position-=transform.right/10;
			}
			if(Input.GetKey(KeyCode.D)){
				transform.position+=transform.right/10;
			}
			if(Input.GetKey(KeyCode.Q)){
				transform.position-=transform.up/10;
			}
			if(Input.GetKey(KeyCode.E)){
				transform.position+=transform.up/10;
			}

			if(Input.GetMouseButton(0)){
				transform.eulerAngles -= new Vector3(0,(mouseX-Input.mousePosition.x)/100,0);
				transform.eulerAngles -= new Vector3((mouseY-Input.mousePosition.y)/100,0,0);
			}
		}

		// Recorded every frame, even while off, so the first drag measures movement since the
		// previous frame.
		mouseX = Input.mousePosition.x;
		mouseY = Input.mousePosition.y;
	}
	void FixedUpdate() {
		if(target){
			Quaternion rotation = Quaternion.LookRotation(target.position - transform.position);
			transform.rotation = Quaternion.Slerp(transform.rotation, rotation, 0.025f);
		}
	}
}
