/*
 * Holds beach scene objects for other scripts; ActivateBusAfter waits two seconds in a coroutine,
 * then activates the bus.
 */
using UnityEngine;
using System.Collections;

public class Level_BeachPublic : MonoBehaviour
{
	public GameObject beachBus;
	public GameObject kidInWater;
	public GameObject iceCreamVan;
	
	public void ActivateBusAfter()
	{
		StartCoroutine(ActuvateBus());		
	}

	IEnumerator ActuvateBus()
	{
		yield return new WaitForSeconds(2f);
		beachBus.SetActive(true);
	}
}
