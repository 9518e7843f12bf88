/*
 * Trigger that, when removeSlippery is set, starts Remove on Slippery objects tagged "Slow" whose
 * name equals removeName. When ignite is set, it lights the first Slippery it touches once and
 * then clears the flag.
 */
using UnityEngine;

public class SlipperyManipulator : MonoBehaviour {
	public bool removeSlippery;
	public bool ignite;
	
	public string removeName = "Oil";
	
	void OnTriggerEnter (Collider other) {
		if (removeSlippery) {
			if (other.gameObject.tag == "Slow" && other.gameObject.GetComponent<Slippery>()) {
				if (other.gameObject.name == removeName){
					other.gameObject.GetComponent<Slippery>().StartCoroutine(other.gameObject.GetComponent<Slippery>().Remove());	
				}
			}
		}
		if (ignite) {
			if (other.gameObject.GetComponent<Slippery>()) {
				other.gameObject.GetComponent<Slippery>().Ignite(null);
				ignite = false;
			}
		}
	}
}
