/*
 * Plays a timed intro from one coroutine started in Start. After a one-second wait it fades in a
 * text mesh, then shows the figure, swing and frame renderers and fires the animator trigger and
 * sound. Next it fades the swing parts out while fading a frame sprite in, and swaps the mesh
 * frame for a sprite frame object. It then fades in a name sprite and, after 1.5 seconds, fades
 * frame, name and text out together. Each fade steps once per frame by Time.deltaTime. Each fade
 * ends with an explicit final value, because the loop stops before t reaches its duration.
 */
using UnityEngine;
using System.Collections;

[RequireComponent(typeof(Animator))]
public class NorriRexEffects : MonoBehaviour
{
	
	protected Animator animator;
	
	public GameObject body;
	public GameObject face;
	public GameObject head;
	public GameObject hair;
	
	public GameObject swingRopeL;
	public GameObject swingRopeR;
	public GameObject swingSeat;
	public GameObject frame;
	
	public GameObject norriRexFrame;
	public GameObject norriRexName;
	
	private Color norriRexSwingColor;
	
	public tk2dSprite norriRexFrameSprite;
	public tk2dSprite norriRexNameSprite;
	
	public tk2dTextMesh textMesh;
	
	public Material swingRopeLColor;
	public Color textColor;
	
	public float startDelay = 1.0f;
	
	float fadein = 0.5f;
	float fadein1 = 0.1f;
	float fadein2 = 0.3f;
	
	private void Start()
	{
		animator = GetComponent<Animator>();
		
		StartCoroutine(StartAnimation());
		
		// This runs after StartCoroutine returns. That is early enough because the coroutine
		// yields at its first wait before it reads this color.
		norriRexSwingColor = Color.white;
		norriRexSwingColor.a = 1;
	}

	IEnumerator StartAnimation()
	{	
		yield return new WaitForSeconds(1.0f);

		//Text fade in
		// Prozentverlauf des Ganzen
		float alpha = 0.0f;
		Color color = Color.white;
		for(float t = 0; t < fadein; t += Time.deltaTime){
			alpha = Mathf.Clamp01(t/fadein);
			//Färben
		    color.a = alpha;
		    // Only textColor reaches the text mesh. Just its alpha is overwritten, so the RGB set
		    // in the inspector is kept.
		    textColor.a = alpha;
		    textMesh.color = textColor;
			yield return 0;
		}
		//Fertig fade in
		color.a = 1.0f;
		textColor.a = 1.0f;
	    textMesh.color = textColor;
		
		
		//Fig show
		
		body.GetComponent<SkinnedMeshRenderer>().enabled = true;
		face.GetComponent<SkinnedMeshRenderer>().enabled = true;
		head.GetComponent<SkinnedMeshRenderer>().enabled = true;
		hair.GetComponent<MeshRenderer>().enabled = true;
		swingRopeL.GetComponent<SkinnedMeshRenderer>().enabled = true;
		swingRopeR.GetComponent<SkinnedMeshRenderer>().enabled = true;
		swingSeat.GetComponent<MeshRenderer>().enabled = true;
		frame.GetComponent<MeshRenderer>().enabled = true;
		
		//Sound
		animator.SetTrigger("start");
		GetComponent<AudioSource>().PlayDelayed(0.28f);
		
		yield return new WaitForSeconds(0.7f);
		
		//Swing
		Color color1 = Color.white;
		
		for(float t = 0; t < fadein1; t += Time.deltaTime){
			float alpha1 = Mathf.Clamp01(t/fadein1);
			//Färben
		    color1.a = alpha1;
			
			// The swing parts fade out while the frame sprite fades in, both over the same 0.1
			// seconds, so one hands over to the other.
			norriRexSwingColor.a = 1.0f - alpha1;
			// Reading material gives each renderer its own material instance, so this color
			// affects only these renderers.
			swingRopeL.GetComponent<SkinnedMeshRenderer>().material.color = norriRexSwingColor;
			swingRopeR.GetComponent<SkinnedMeshRenderer>().material.color = norriRexSwingColor;
			swingSeat.GetComponent<MeshRenderer>().material.color = norriRexSwingColor;
			norriRexFrameSprite.color = color1;
			
			yield return 0;
		}
		//Fertig fade in
		color1.a = 1.0f;
		norriRexFrameSprite.color = color1;
		
		norriRexSwingColor.a = 0.0f;
		swingRopeL.GetComponent<SkinnedMeshRenderer>().material.color = norriRexSwingColor;
		swingRopeR.GetComponent<SkinnedMeshRenderer>().material.color = norriRexSwingColor;
		swingSeat.GetComponent<MeshRenderer>().material.color = norriRexSwingColor;
		
		//Frame
		yield return new WaitForSeconds(0.1f);
		
		// The mesh frame is hidden as the norriRexFrame object is activated, so only one frame
		// shows at a time.
		frame.GetComponent<MeshRenderer>().enabled = false;
		norriRexFrame.SetActive(true);
		
		yield return new WaitForSeconds(0.5f);
		
		//Text
		Color color2 = Color.white;
		
		for(float t = 0; t < fadein2; t += Time.deltaTime){
			float alpha2 = Mathf.Clamp01(t/fadein2);
			//Färben
		    color2.a = alpha2;
			
			norriRexNameSprite.color = color2;
			
			yield return 0;
		}
		//Fertig fade in
		color2.a = 1.0f;
		norriRexNameSprite.color = color2;
		
		yield return new WaitForSeconds(1.5f);
		
		//Hide
		Color color3 = Color.white;
		// The 0.5-second fadein duration is reused here to fade out the frame, the name and the
		// text together.
		for(float t = 0; t < fadein; t += Time.deltaTime){
			float alpha3 = Mathf.Clamp01(t/fadein);
			//Färben
		    color3.a = 1.0f-alpha3;
			
			norriRexFrameSprite.color = color3;
			norriRexNameSprite.color = color3;
			textColor.a = 1.0f-alpha3;
		    textMesh.color = textColor;
			yield return 0;
		}
		//Fertig fade out
		color3.a = 0.0f;
		norriRexFrameSprite.color = color3;
		norriRexNameSprite.color = color3;
		textColor.a = 0.0f;
	    textMesh.color = textColor;
	}
}
