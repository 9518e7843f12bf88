/*
 * Forwards a push to whichever of Box or BeachBall sits on the same object, checking Box first;
 * with neither present it does nothing.
 */
using UnityEngine;

public class PushableObj : MonoBehaviour
{
    public float thresholdMultiply = 1f;

    public void Push(Vector3 playerPosition, Vector3 playerForward)
    {
        if (GetComponent<Box>())
        {
            GetComponent<Box>().Push(playerPosition, playerForward, 1f);
        }
        else if (GetComponent<BeachBall>())
        {
            GetComponent<BeachBall>().Push(playerPosition, playerForward, true);
        }
    }
}
