/*
 * Links an event behaviour to its GameInstance and its PlayerEventAI.
 */
using UnityEngine;

public class PlayerEvent : MonoBehaviour
{
    public GameInstance gameInstance;
    public PlayerEventAI playerEventAI;
}
