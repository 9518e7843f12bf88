/*
 * A thrown balloon bomb that lobs to a point near a target and splashes there. Instantiate colours
 * the balloon and starts ThrowBomb. ThrowBomb moves the root along the ground in two linear halves
 * while the core child rises and then falls. iTween calls CleanUp when the second half ends;
 * CleanUp spawns a slippery patch and a hit effect, then destroys the bomb. Meanwhile FixedUpdate
 * keeps a ground shadow under the bomb.
 */
using UnityEngine;
using System.Collections;

public class Bomb : MonoBehaviour
{
	public GameObject core;
	public Transform targetPosition;
	public Renderer balloonGraphics;
	public Transform bombShadow;

	private float lobHeight = 20.0f;
	public float lobTime = 1.0f;

	public void Instantiate(Transform targetPos, Color balloonColor)
	{
		targetPosition = targetPos;
		balloonGraphics.transform.parent.localEulerAngles = new Vector3(Random.Range(0, 360), Random.Range(0, 360), Random.Range(0, 360));
		balloonGraphics.material.color = balloonColor;
		StartCoroutine(ThrowBomb());
	}

	IEnumerator ThrowBomb()
	{
		// One random offset, up to 2 units on x and z, is used for both halves, so the midpoint
		// and the landing point agree.
		Vector3 random = new Vector3(Random.Range(-2.0f, 2.0f), 0, Random.Range(-2.0f, 2.0f));
		Vector3 destination = (transform.position + targetPosition.position + random) / 2.0f;

		iTween.MoveBy(core, iTween.Hash("y", lobHeight, "time", lobTime / 2.0f, "easeType", iTween.EaseType.easeOutQuad));
		iTween.MoveTo(gameObject, iTween.Hash("position", destination, "time", lobTime / 2.0f, "easeType", iTween.EaseType.linear));
		yield return new WaitForSeconds(lobTime / 2.0f);

		destination = targetPosition.position + random;
		iTween.MoveBy(core, iTween.Hash("y", -lobHeight, "time", lobTime / 2.0f, "easeType", iTween.EaseType.easeInCubic));
		iTween.MoveTo(gameObject, iTween.Hash("position", destination, "time", lobTime / 2.0f, "easeType", iTween.EaseType.linear, "onComplete", "CleanUp"));
        
    }

	void CleanUp()
	{
		SpawnSplash();
		Destroy(gameObject);
	}

	void FixedUpdate()
	{
		bombShadow.position = new Vector3(transform.position.x, 0.1f, transform.position.z);
		bombShadow.eulerAngles = new Vector3(270, 180, 0);
		bombShadow.localScale = new Vector3(1.644172f, 1.644172f, 1.644172f) * (1.0f + transform.position.y / 50.0f);
		Color shadowColor = bombShadow.GetComponent<Renderer>().material.GetColor("_Color");
		// The shadow fades as the core rises: with the core at y 20, alpha is 0.5 - 0.4 = 0.1.
		shadowColor.a = 0.5f - core.transform.position.y / 50.0f;
		if (core.transform.position.y < -1)
		{
			shadowColor.a = 0.0f;
		}
		bombShadow.GetComponent<Renderer>().material.SetColor("_Color", shadowColor);
	}

	void SpawnSplash()
	{
		GameObject slippery = ObjectPool.instance.GetObjectForType("Slippery", false);

		slippery.transform.position = transform.position;
		slippery.transform.eulerAngles += new Vector3(0f, Random.Range(0, 360), 0f);
		// Random.Range(80, 120) on ints gives 80 to 119, so the value passed is 0.80 to 1.19.
		slippery.GetComponent<Slippery>().Instantiate((float)Random.Range(80, 120) / 100.0f);
		slippery.GetComponent<Slippery>().StartCoroutine(slippery.GetComponent<Slippery>().FadeOut(Random.Range(5.0f, 7.0f)));

		GameObject hitObj = ObjectPool.instance.GetObjectForType("BalloonHit", false);
		hitObj.GetComponent<BallHitScript>().graphics.material.color = balloonGraphics.material.color;
		hitObj.transform.position = transform.position;
	}
}
