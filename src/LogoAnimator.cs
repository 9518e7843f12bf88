/*
 * Runs a logo intro. PlayPriritixAnimation starts a coroutine that clears the particles and hides
 * every letter, the explosion, the ball and the rainbow. After 1.5 s it sets the Animator's
 * "Start" bool, and one frame later it shows the ball and rainbow. FirstLetters, SecondLetters and
 * ShowExclamation reveal the letters in groups; ShowExclamation also turns the lhc character into
 * a ragdoll and throws it. FadeInBlack ramps the fadeIn object's alpha.
 */
using UnityEngine;
using System.Collections;

[RequireComponent(typeof(Animator))]
public class LogoAnimator : MonoBehaviour {
	
	/// <summary>
	/// Assigned in Start and first read in StartAnimation after its 1.5 s wait.
	/// </summary>
	protected Animator animator;
	
	public GameObject letterS;
	public GameObject letterT;
	public GameObject letterI;
	public GameObject letterK;
	public GameObject letterB;
	public GameObject letterO;
	public GameObject letterL;
	public GameObject letterD;
	public GameObject letterExcl;
	public GameObject letterDot;
	public GameObject explosion;
	public GameObject explosionParticles;
	public GameObject ball;
	public GameObject rainbow;
	public GameObject hitCharacter;
	public GameObject hitCharacterRagdollRoot;
	public GameObject hitCharacterRagdoll;
	public GameObject hitCharacterRagdollHead;
	public GameObject hitCharacterGlasses;

	public LogoHitCharacter lhc;
	
	public GameObject fadeIn;


	void Start() {
		animator = GetComponent<Animator>();
	}
	
	
	public void PlayPriritixAnimation(LogoHitCharacter newCharacter = null)
	{
		// A null argument keeps the lhc already assigned.
		if(newCharacter) lhc = newCharacter;
		// The coroutine is started by name, so StopCoroutine("StartAnimation") can stop it.
		StartCoroutine("StartAnimation");
	}
	
	IEnumerator StartAnimation()
	{
		// Clearing removes particles left over from an earlier run.
		explosionParticles.GetComponent<ParticleSystem>().Clear();
		DisableAll();
		yield return new WaitForSeconds(1.5f);
		if(lhc) MenuManager.menuManager.s_HitPlayer.PlaySound(0f, false);
		animator.SetBool("Start", true);
		// Yielding 0 waits one frame, so the ball and rainbow appear the frame after "Start" is
		// set.
		yield return 0;
		ball.SetActive(true);
		rainbow.SetActive(true);
	}
	
	
	/// <summary>
	/// fadeIn and the lhc character objects are not reset here.
	/// </summary>
	void DisableAll()
	{
		letterS.SetActive(false);
		letterT.SetActive(false);
		letterI.SetActive(false);
		letterK.SetActive(false);
		letterB.SetActive(false);
		letterO.SetActive(false);
		letterL.SetActive(false);
		letterD.SetActive(false);
		letterExcl.SetActive(false);
		letterDot.SetActive(false);
		explosion.SetActive(false);
		ball.SetActive(false);
		rainbow.SetActive(false);
	}
	
	
	public void FirstLetters()
	{
		letterS.SetActive(true);
		letterT.SetActive(true);
		letterI.SetActive(true);
	}
	
	
	public void SecondLetters()
	{
		letterK.SetActive(true);
		letterB.SetActive(true);
		letterO.SetActive(true);
	}
	
	
	public void ShowExclamation()
	{
		letterL.SetActive(true);
		letterD.SetActive(true);
		letterExcl.SetActive(true);
		letterDot.SetActive(true);
		
		explosion.SetActive(true);
		
		// Without a character, only the letters and the explosion appear.
		if(lhc)
		{
			lhc.yoyo.gameObject.SetActive(false);
			lhc.hitCharacter.SetActive(false);
			
			lhc.hitCharacterRagdollRoot.SetActive(true);
			// Turning isKinematic off hands the ragdoll over to physics.
			lhc.hitCharacterRagdoll.GetComponent<Rigidbody>().isKinematic = false;
			
			lhc.hitCharacterGlasses.SetActive(true);
			lhc.hitCharacterGlasses.GetComponent<Rigidbody>().isKinematic = false;
			// Each axis is scaled by a random 0.8–1.2, so the upward push falls between 184 and
			// 276.
			lhc.hitCharacterGlasses.GetComponent<Rigidbody>().AddForce(Vector3.right*50.0f*Random.Range(0.8f, 1.2f)
			                                                           + Vector3.up*230.0f*Random.Range(0.8f, 1.2f)
			                                                           + Vector3.forward*50.0f*Random.Range(0.8f, 1.2f));
			// Raising the cap stops the angular velocity set next from being clamped.
			lhc.hitCharacterGlasses.GetComponent<Rigidbody>().maxAngularVelocity = 9999999.0f;
			lhc.hitCharacterGlasses.GetComponent<Rigidbody>().angularVelocity = new Vector3(5.0f*Random.Range(0.8f, 1.2f), 10.0f*Random.Range(0.8f, 1.2f), 5.0f);
			
			lhc.hitCharacterRagdollHead.GetComponent<Rigidbody>().AddForce(Vector3.right*1000.0f*Random.Range(0.8f, 1.2f)
			                                                               + Vector3.up*3000.0f*Random.Range(0.8f, 1.2f));
			
			explosionParticles.GetComponent<ParticleSystem>().Emit(100);
		}
	}
	
	
	public IEnumerator FadeInBlack()
	{
		yield return new WaitForSeconds(1.0f);
		explosionParticles.GetComponent<ParticleSystem>().enableEmission = false;
		float fadeTime = 0.7f;
		Color c1 = Color.white;
		// The fade steps by frame time and stops before f reaches 0.7, so the last alpha written
		// stays just under 1.
		for(float f = 0.0f; f < fadeTime; f += Time.deltaTime) 
		{
			float alpha = Mathf.Clamp(f/fadeTime, 0.0f, 1.0f);
			c1.a = alpha;
			fadeIn.GetComponent<Renderer>().material.color = c1;
			yield return 0;
		}
	}
	
}
