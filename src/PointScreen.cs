/*
 * Plain data component holding a position, a score script and a list of player objects.
 */
using UnityEngine;
using System.Collections.Generic;

public class PointScreen : MonoBehaviour 
{
    public Vector3 position;
    public ScoreInstanceScript score;
    public List<GameObject> players = new List<GameObject>();
}
