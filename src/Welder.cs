/*
 * Loops a welding cycle. Torch plays the weld animation for a second and then flickers the light
 * and sound. StopTorch, started alongside it, ends the flicker after 9 s, turns everything off and
 * restarts Torch 9 s later.
 */
using UnityEngine;
using System.Collections;

[RequireComponent(typeof(Animator))]
public class Welder : MonoBehaviour {

	protected Animator animator;
	public GameObject weldLight;
	
	private bool welding;

	public SoundScript s_Welding;

	void Start () 
	{
		animator = GetComponent<Animator>();
		StartCoroutine("Torch");
	}
	
	// Update is called once per frame
	void Update () 
	{
		
	}

	IEnumerator Torch()
	{
		animator.SetBool("weld", true);
		welding = true;
		
		yield return new WaitForSeconds(1);
		
		StartCoroutine("StopTorch");
		
		animator.SetBool("weld", false);
		
		while (welding)
		{
			// Waits between 0 and 1.1 s, since the integer range gives 0 to 55.
			yield return new WaitForSeconds(Random.Range(0,56)/50f);
			if (weldLight.activeInHierarchy)
			{
				weldLight.SetActive(false);
				s_Welding.StopSound();
			}
			else
			{
				weldLight.SetActive(true);
				// Starts the sound only if it isn't already playing, so the clip isn't restarted
				// on every flicker.
				if (!s_Welding.GetComponent<AudioSource>().isPlaying)
				{
					s_Welding.PlaySound(0);
				}
			}
		}
	}
	
	IEnumerator StopTorch()
	{
		yield return new WaitForSeconds(9);
		welding = false;
		yield return new WaitForSeconds(1);
		weldLight.SetActive(false);
		s_Welding.StopSound();
		yield return new WaitForSeconds(9);
		StartCoroutine("Torch");
	}
}
