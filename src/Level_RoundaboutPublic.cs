/*
 * Holds inspector references to the roundabout's tree field and sign.
 */
using UnityEngine;

public class Level_RoundaboutPublic : MonoBehaviour
{
    public GameObject treeField;
    public GameObject sign;
}
