/*
 * Holds inspector references to the gym door transform and crowd object.
 */
using UnityEngine;

public class Level_GymPublic : MonoBehaviour
{
    public Transform DOF_door;
    public GameObject gymCrowd;
}
