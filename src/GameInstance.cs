/*
 * Holds the state a spawned event instance shares: its sender, its sounds and whether AI controls
 * it. InstanceSpawnScript sets sender and, for AI senders, calls SetAI, which picks a target and
 * broadcasts InstanceStartAI. UpdatePlayerVisuals copies the sender's character colouring onto
 * other visuals.
 */
using UnityEngine;
using System.Collections.Generic;

public class GameInstance : MonoBehaviour
{
    public GameObject sender;
    public string hitText;
    public SoundScript sound;
    public SoundScript s_hitByBall;
    public List<AudioClip> hitSounds = new List<AudioClip>();
    public bool ended = false;

    public bool AI = false;
    public GameObject AItarget;

    public void UpdatePlayerVisuals(PlayerVisuals visuals)
    {
        PlayerVisuals senderVisual = sender.GetComponent<PlayerMove>().animatorObj.GetComponent<PlayerVisuals>();
        PlayerPublic.Character character = senderVisual.character;
        // A team index is passed only in team mode; otherwise -1 is passed.
        visuals.UpdateColor(character, GameManager.gameManager.teamMode ? sender.GetComponent<PlayerMove>().playerTeam : -1);
    }

    /// <summary>
    /// Target order is forceTarget first, then an opponent found by the sender's AIscript, then the
    /// sender itself. Without forceTarget, sender must have a PlayerMove.
    /// </summary>
    public void SetAI(GameObject forceTarget=null)
    {
        if (forceTarget)
        {
            AItarget = forceTarget;
        }
        else
        {
            PlayerMove opponent = sender.GetComponent<PlayerMove>().AIscript.FindOpponent();
            if (opponent)
            {
                AItarget = opponent.gameObject;
            }
            else
            {
                AItarget = sender;
            }
        }

        AI = true;
        // Broadcast only after AI and AItarget are set, so receivers on this object and its
        // children can read them.
        gameObject.BroadcastMessage("InstanceStartAI", SendMessageOptions.DontRequireReceiver);
    }

    public void SetAIOff()
    {
        AI = false;
    }
}
