/*
 * Describes a hazard to AI players. Instances register in the static playerEvents list while
 * enabled and are classified by type for weight (GetInfluence) and for whether to dodge
 * (DodgeFrom). FixedUpdate tracks each physics step's movement in velocityAI.
 */
using UnityEngine;
using System.Collections.Generic;

public class PlayerEventAI : MonoBehaviour
{
    /// <summary>
    /// Membership follows OnEnable and OnDisable, and the Contains checks prevent duplicate
    /// entries.
    /// </summary>
    public static List<PlayerEventAI> playerEvents = new List<PlayerEventAI>();
    public enum PlayerEventType { Kill, Stun, StunAndKill, Push, Slow }
    public PlayerEventType playerEventType;

    /// <summary>
    /// An offset from the transform, shown as a sphere when the object is selected in AI debug
    /// mode; it defaults to 5 units up.
    /// </summary>
    public Vector3 positionAI = new Vector3(0, 5, 0);
    public Vector3 velocityAI = Vector3.zero;
    public bool killedByBall = false;

    public Vector3 lastPosition;
    public PathAvoid pathAvoid;

    void OnDrawGizmosSelected()
    {
        if (GameManager.gameManager && GameManager.gameManager.AIdebugMode)
        {
            Gizmos.DrawSphere(transform.position + positionAI, 0.5f);
        }
    }

    /// <summary>
    /// Kill, Stun and StunAndKill weigh 2; Push and Slow weigh 1.
    /// </summary>
    public float GetInfluence()
    {
        switch (playerEventType)
        {
            case PlayerEventType.Kill:
                return 2;
            case PlayerEventType.Stun:
                return 2;
            case PlayerEventType.StunAndKill:
                return 2;
            default:
                return 1;
        }
    }

    /// <summary>
    /// Push is dodged only when the current level has dangerous edges; Slow is never dodged.
    /// </summary>
    public bool DodgeFrom()
    {
        switch (playerEventType)
        {
            case PlayerEventType.Kill:
                return true;
            case PlayerEventType.Stun:
                return true;
            case PlayerEventType.StunAndKill:
                return true;
            case PlayerEventType.Push:
                if (GameManager.gameManager.currentLevel.dangerousEdges)
                    return true;
                return false;
            case PlayerEventType.Slow:
                return false;
            default:
                return true;
        }
    }

    void Start ()
    {
        // Seeding lastPosition means the first FixedUpdate measures from the spawn point.
        lastPosition = transform.position;
	}
	
	void FixedUpdate ()
    {
        // Last position minus current position per physics step, so it points against the motion:
        // a move from x=2 to x=3 gives -1.
        velocityAI = lastPosition - transform.position;
        velocityAI.y = 0;
        lastPosition = transform.position;
    }

    void OnEnable()
    {
        if (!playerEvents.Contains(this))
            playerEvents.Add(this);
    }

    void OnDisable()
    {
        if (playerEvents.Contains(this))
            playerEvents.Remove(this);
    }
}
