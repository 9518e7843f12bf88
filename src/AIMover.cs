/*
 * Moves the character toward moveToPos, at 0.4 stick strength when walk is set. Once within 1 unit
 * it stops and eases its facing toward the target's forward.
 */
using UnityEngine;

public class AIMover : AIExtension {

    public float baseSpeed;

    int randomPush;

    public Transform moveToPos;

    public bool walk = true;

    public override void StartExtension()
    {
        base.StartExtension();
    }

    public override void FixedUpdateExtension()
    {
        base.FixedUpdateExtension();
        Vector3 diff = moveToPos.position - transform.position;
        float distance = diff.sqrMagnitude;
        if (distance > 1f)
        {
            diff.Normalize();
            aiScript.leftStick = new Vector2(diff.x, diff.z) * (walk ? 0.4f : 1.0f);
        }
        else
        {
            if (Vector3.Angle(moveToPos.forward, transform.forward) > 5f)
            {
                // Lerping 15% each step until the facing is within 5 degrees avoids an instant
                // snap.
                transform.forward = Vector3.Lerp(transform.forward, moveToPos.forward, 0.15f);
            }
            aiScript.leftStick = Vector2.zero;
        }
    }
}
