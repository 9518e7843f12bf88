/*
 * Holds inspector references to oil rig scene objects, oceans and rain.
 */
using UnityEngine;

public class Level_OilRigPublic : MonoBehaviour
{
	public GameObject whaleSkeleton;
	public GameObject oilrigFence;

	public GameObject ocean;
	public GameObject oceanNight;

	public GameObject rainParticle;
}
