/*
 * Turns a glasses object into a falling physics body that fades out and then destroys itself.
 * StartDecay enables its box collider, adds a Rigidbody with the given velocity and starts Decay,
 * which switches every material to an alpha shader, waits 3.5 seconds and then fades the glasses
 * out over five seconds.
 */
using UnityEngine;
using System.Collections;

public class GlassesScript : MonoBehaviour
{
	public Renderer glassesRenderer;
	
	//Make the Glasses flow down and destroy them
	public void StartDecay(Vector3 velocity){
		GetComponent<BoxCollider>().enabled = true;
		gameObject.AddComponent<Rigidbody>();
		GetComponent<Rigidbody>().velocity = velocity;
		StartCoroutine("Decay");
	}
	
	//Decaying
	IEnumerator Decay(){
		
		for(int i = 0; i < glassesRenderer.materials.Length; i++){
			glassesRenderer.materials[i].shader = Shader.Find("Priritix/AlphaVertexLitZ");
			glassesRenderer.materials[i].color = Color.white;
		}
		yield return new WaitForSeconds(3.5f);
		float fadein = 5.0f;
		for(float t = 0; t < fadein; t += Time.deltaTime){
			// Alpha stays at 1 for the first half of the fade, then falls linearly: at t = 2.5,
			// 2*(1-0.5) = 1; at t = 3.75 it is 0.5.
			float alpha = Mathf.Clamp01(2*(1-t/fadein));
			Color glassesColor = Color.white;
			
			glassesColor.a = alpha;
			
			for(int i = 0; i < glassesRenderer.materials.Length; i++){
				glassesRenderer.materials[i].color = glassesColor;
			}
			
			yield return 0;
		}
		
		Destroy(gameObject);
	}
}
