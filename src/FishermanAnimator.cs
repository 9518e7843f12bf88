/*
 * Drives the crate thrower on the oil rig level. Start gives the held crate and the thrown crate
 * pieces one shared material, so one texture swap retextures them all. ThrowACrate runs a
 * coroutine that opens the roof hatch, plays the throw animation, then hands the crate to a
 * tweened flying object. When that object lands, the coroutine asks the level to spawn a box
 * there. FixedUpdate keeps a shadow under the flying crate while the shadow is enabled.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

[RequireComponent(typeof(Animator))]
public class FishermanAnimator : MonoBehaviour {

	protected Animator animator;

	public GameObject boxObj;
	public Level_OilRig oilRig;
	public List<GameObject> boxSides = new List<GameObject>();

	public SoundScript s_Throw;
	public SoundScript s_CrateLand;

	private Material boxMaterial;

	void Start () 
	{
		// Falls back to the game manager's current level when none is assigned; the cast gives
		// null if that level is not an oil rig.
		if (!oilRig)
			oilRig = GameManager.gameManager.currentLevel as Level_OilRig;

		oilRig.throwObj.SetActive(false);
		
		animator = GetComponent<Animator>();

		// One copy of the first piece's material is assigned to every piece, so SetSides changes
		// the texture of all of them at once. This expects at least 25 pieces under the first
		// child and 5 under each side object.
		boxMaterial = new Material(oilRig.throwObj.transform.GetChild(0).GetChild(0).GetComponent<Renderer>().material);
		for (int i = 0; i < 25; i++)
		{
			oilRig.throwObj.transform.GetChild(0).GetChild(i).GetComponent<Renderer>().material = boxMaterial;
			boxObj.transform.GetChild(i).GetComponent<Renderer>().material = boxMaterial;
		}
		for(int side = 0; side < oilRig.throwSides.Count; side++)
		{
			for (int i = 0; i < 5; i++)
			{
				oilRig.throwSides[side].transform.GetChild(i).GetComponent<Renderer>().material = boxMaterial;
				boxSides[side].transform.GetChild(i).GetComponent<Renderer>().material = boxMaterial;
			}
		}
	}

	void FixedUpdate()
	{
		if(oilRig.crateShadow.enabled == true)
		{
			oilRig.crateShadow.transform.position = new Vector3(oilRig.throwObj.transform.position.x, 0.03247011f, oilRig.throwObj.transform.position.z);
			oilRig.crateShadow.transform.eulerAngles = new Vector3(270f, oilRig.throwObj.transform.GetChild(0).eulerAngles.y, 0f);
			// At child height 0 the scale is 1 and at height 30 it is 2; heights below 0 are
			// clamped back to 1.
			float scale = 1+oilRig.throwObj.transform.GetChild(0).position.y/30;
			if(scale < 1)
				scale = 1;
			oilRig.crateShadow.transform.localScale = new Vector3(4.457926f, 4.457926f, 4.457926f)*scale;
			Color color = oilRig.crateShadow.GetComponent<Renderer>().material.GetColor("_TintColor");
			// The shadow fades as the crate rises, e.g. at height 8 alpha is 0.2705 - 0.1 =
			// 0.1705.
			color.a = 0.2705f - oilRig.throwObj.transform.GetChild(0).position.y/80;
			oilRig.crateShadow.GetComponent<Renderer>().material.SetColor("_TintColor", color);
		}
	}
	
	public void ThrowCrates(bool active)
	{
		animator.SetBool("crates", active);
	}

	public void ThrowACrate(bool exploiting, Vector3 position)
	{
		StartCoroutine(ThrowCrate(exploiting, position));
	}

	/// <summary>
	/// Opens the hatch and plays the crate animation without throwing anything.
	/// </summary>
	IEnumerator PeekIE()
	{
		OpenHatch(true);
		ThrowCrates(true);
		yield return new WaitForSeconds(2.8f);
		OpenHatch(false);
		yield return new WaitForSeconds(0.75f);
		ThrowCrates(false);
	}

	/// <summary>
	/// Hides every side on both crates, then shows only the chosen one; boxSides and the level's
	/// throwSides are indexed in parallel.
	/// </summary>
	void SetSides(int side, bool exploiting)
	{
		if (exploiting)
			boxMaterial.mainTexture = oilRig.boxExplosionTexture;
		else
			boxMaterial.mainTexture = oilRig.boxNormalTexture;

		for(int i = 0; i < boxSides.Count; i++)
		{
			boxSides[i].SetActive(false);
			oilRig.throwSides[i].SetActive(false);
		}
		
		boxSides[side].SetActive(true);
		oilRig.throwSides[side].SetActive(true);
	}

	IEnumerator ThrowCrate(bool exploiting, Vector3 position)
	{
		// The integer overload excludes the upper bound, so side is 0 or 1.
		int side = Random.Range(0, 2);
		SetSides(side, exploiting);
		
		Vector3 spawnPosition = position;
		// A zero position means no target was given; a random point within 25 units of the world
		// origin is used instead.
		if (position == Vector3.zero)
			spawnPosition = Random.insideUnitSphere * 25;
		spawnPosition.y = 0;
		Vector3 newForward = transform.position - spawnPosition;
		newForward.y = 0;
		// Turns the thrower toward the landing point on the horizontal plane.
		transform.forward = - newForward;
		
		// Stops tweens left from an earlier throw so they don't fight the new ones.
		iTween.Stop(oilRig.throwObj);
		iTween.Stop(oilRig.throwObj.transform.GetChild(0).gameObject);

		boxObj.transform.localRotation = Quaternion.Euler(new Vector3(90, 0 , 0)) * boxObj.transform.localRotation;
		boxObj.SetActive(true);

		OpenHatch(true);
		yield return new WaitForSeconds(0.5f);
		ThrowCrates(true);

		yield return new WaitForSeconds(2.3f);

		OpenHatch(false);
		yield return new WaitForSeconds(0.75f);
		ThrowCrates(false);

		boxObj.SetActive(false);
		oilRig.throwObj.SetActive(true);
		oilRig.crateShadow.enabled = true;

		// The flying crate starts exactly where the held crate was.
		oilRig.throwObj.transform.position = boxObj.transform.position;
		oilRig.throwObj.transform.GetChild(0).rotation = boxObj.transform.rotation;
		oilRig.throwObj.transform.GetChild(0).localScale = oilRig.throwScale;
		
		oilRig.crateShadow.transform.position = new Vector3(boxObj.transform.position.x, 0, boxObj.transform.position.z);
		float spawnRotation = boxObj.transform.eulerAngles.y + Random.Range(-90f, 90f);
		
		float flyTime = 1;
		float height = 10.5f;

		// Long throws fly longer and higher: at distance 60, flyTime = 1 + 0.5 = 1.5 s and height
		// = 10.5 + 4 = 14.5.
		float distance = Vector3.Distance(spawnPosition, boxObj.transform.position);
		if (distance > 30)
		{
			flyTime += distance/120;
			height += distance/15;
		}
		
		s_Throw.PlaySound(0f);
		
		// The child rises for the first half of the flight while the parent travels the full time;
		// a later tween brings the child back down.
		iTween.MoveTo(oilRig.throwObj.transform.GetChild(0).gameObject, iTween.Hash("y", height, "time", flyTime/2, "easeType", iTween.EaseType.easeOutQuad, "islocal", true));
		iTween.MoveTo(oilRig.throwObj, iTween.Hash("position", spawnPosition, "time", flyTime, "easeType", iTween.EaseType.easeOutSine));
		iTween.ScaleTo(oilRig.throwObj.transform.GetChild(0).gameObject, iTween.Hash("scale", new Vector3(3.91646f, 5.483044f, 3.91646f), "time", 0.9f, "easetype", iTween.EaseType.linear));
		iTween.RotateTo(oilRig.throwObj.transform.GetChild(0).gameObject, new Vector3(0,spawnRotation,0), 1.5f);
		
		yield return new WaitForSeconds(flyTime/2);
		
		iTween.MoveTo(oilRig.throwObj.transform.GetChild(0).gameObject, iTween.Hash("y", 0, "time", flyTime/3, "easeType", iTween.EaseType.easeInQuad, "islocal", true));
		// The landing sound is delayed by flyTime/2 - 0.1 s.
		s_CrateLand.PlaySound(flyTime/2-0.1f);
		
		yield return new WaitForSeconds(flyTime/2);
		
		yield return new WaitForFixedUpdate();
		
		oilRig.crateShadow.enabled = false;
		
		// The box appears 1.75 units above the landing point with the same yaw, side and texture
		// as the thrown crate.
		oilRig.SpawnABox(spawnPosition + new Vector3(0, 1.75f, 0), new Vector3(0,spawnRotation,0), side, exploiting);
		oilRig.throwObj.SetActive(false);
		
		yield return new WaitForSeconds(3);
	}

	/// <summary>
	/// Opening rewinds and plays the 'Default' clip at 1.5x; closing only sets its speed to -1.5
	/// without rewinding.
	/// </summary>
	public void OpenHatch(bool active) 
	{
		if (active)
		{
			oilRig.roofHatch.GetComponent<Animation>()["Default"].speed = 1.5f;
			oilRig.roofHatch.GetComponent<Animation>().Rewind();
			oilRig.roofHatch.GetComponent<Animation>().Play();
		}
		else 
		{
			oilRig.roofHatch.GetComponent<Animation>()["Default"].speed = -1.5f;
		}
	}

	public void Peek()
	{
		StartCoroutine(PeekIE());
	}
}
