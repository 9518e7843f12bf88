/*
 * Plays water hoses from a pool of hose objects. StartWaterHose picks the first idle hose and runs
 * StartHose, which morphs blend shapes 0→1→2→3 in steps of fromTime while the texture tiling
 * stretches. The hose then holds, shoots 60 units forward with LeanTween, and has its shapes,
 * position and visibility reset before it is marked idle again. hoseActive follows hoses by index
 * and is filled in Start.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Ships : MonoBehaviour 
{

	public List<GameObject> hoses = new List<GameObject>();
	List<bool> hoseActive = new List<bool>();

	float fromTime = 0.33f;

	void Start ()
	{
		for (int i = 0; i < hoses.Count; i++) 
		{
			hoses[i].GetComponent<Renderer>().material.SetTextureScale("_MainTex", new Vector2(2,0.1f));
			hoseActive.Add(false);
		}
	}

	public void StartWaterHose()
	{
		for (int i = 0; i < hoses.Count; i++)
		{
			// When every hose is busy, nothing happens.
			if (!hoseActive[i]) 
			{
				StartCoroutine (StartHose (i));
				return;
			}
		}
	}


	IEnumerator StartHose(int hose)
	{
		Vector3 startPos = hoses [hose].transform.localPosition;
		
		Material mat = hoses [hose].GetComponent<Renderer> ().material;
		mat.SetTextureScale("_MainTex", new Vector2(2,0.1f));

		hoseActive [hose] = true;

		hoses[hose].SetActive(true);
		hoses [hose].GetComponent<SkinnedMeshRenderer> ().enabled = true;
		StartCoroutine (ChangeTextureTiling (hose));
		// Each stage cross-fades: one shape falls from 100 to 0 while the next rises from 0 to 100
		// over fromTime (0.33 s).
		StartCoroutine (From100To0 (hose, 0));
		StartCoroutine (From0To100 (hose, 1));

		yield return new WaitForSeconds(fromTime);
		StartCoroutine (From100To0 (hose, 1));
		StartCoroutine (From0To100 (hose, 2));
		
		yield return new WaitForSeconds(fromTime);
		StartCoroutine (From100To0 (hose, 2));
		StartCoroutine (From0To100 (hose, 3));

		yield return new WaitForSeconds(3.5f);
		LeanTween.move (hoses [hose], hoses [hose].transform.position + hoses [hose].transform.parent.forward * 60f, 0.6f).setEase (LeanTweenType.easeOutExpo);

		yield return new WaitForSeconds (0.6f);

		// Puts shape 0 back at full and the rest at zero, so the next use starts from the first
		// shape.
		for (int i = 0; i < 4; i++) 
		{
			if(i == 0)
				hoses[hose].GetComponent<SkinnedMeshRenderer>().SetBlendShapeWeight(i, 100);
			else
				hoses[hose].GetComponent<SkinnedMeshRenderer>().SetBlendShapeWeight(i, 0);
		}

		hoses[hose].GetComponent<SkinnedMeshRenderer>().enabled = false;
		// Moves back to the stored local position while the renderer is hidden.
		LeanTween.moveLocal (hoses [hose], startPos, 0.1f).setEase (LeanTweenType.easeOutExpo);
		yield return new WaitForSeconds (0.15f);

		hoses[hose].SetActive(false);
		hoseActive [hose] = false;

	}


	IEnumerator From100To0(int hose, int blend)
	{
		SkinnedMeshRenderer sk = hoses[hose].GetComponent<SkinnedMeshRenderer> ();
		
		float timer = fromTime;
		while (timer >= 0f) 
		{
			// Weight is timer / fromTime × 100, e.g. 50 at 0.165 s; the loop ends once timer drops
			// below 0.
			sk.SetBlendShapeWeight(blend, timer * 100f * 1 / fromTime);
			yield return 0;
			timer -= Time.deltaTime * Time.timeScale;
		}
	}
	
	IEnumerator ChangeTextureTiling(int hose)
	{
		Material mat = hoses [hose].GetComponent<Renderer> ().material;

		yield return new WaitForSeconds (0.2f);
		
		float timer = 0f;
		while (timer <= fromTime * 2f) 
		{
			// After a 0.2 s delay, vertical tiling rises from 0 to 4 over twice fromTime, e.g. 2
			// at 0.33 s.
			mat.SetTextureScale("_MainTex", new Vector2(2,timer * 1 / (fromTime * 2f) * 4f));
			yield return 0;
			timer += Time.deltaTime * Time.timeScale;
		}
		mat.SetTextureScale("_MainTex", new Vector2(2,4));

	}

	IEnumerator From0To100(int hose, int blend)
	{
		SkinnedMeshRenderer sk = hoses[hose].GetComponent<SkinnedMeshRenderer> ();
		
		float timer = 0f;
		while (timer <= fromTime) 
		{
			sk.SetBlendShapeWeight(blend, timer * 100f * 1 / fromTime);
			yield return 0;
			timer += Time.deltaTime * Time.timeScale;
		}
	}

}
