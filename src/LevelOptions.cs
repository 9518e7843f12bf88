/*
 * Holds inspector-assigned spawn instances and a hazard list that reuses Level's hazard entry
 * type.
 */
using UnityEngine;
using System.Collections.Generic;

public class LevelOptions : MonoBehaviour
{
	//Level Instances
	public List<GameObject> spawnInstances;

	//Level Hazards
	public List<Level.LevelHazard> levelHazards = new List<Level.LevelHazard>();
}
