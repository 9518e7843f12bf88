/*
 * When a trigger contact has a PlayerEvent_Swan component, the hook passes that object to
 * fishingrod.HookObj. Contact with a Floor-tagged object plays the landing sound when one is
 * assigned.
 */
using UnityEngine;

public class FishingHookScript : MonoBehaviour
{
    public PlayerEvent_Fishingrod fishingrod;

    public SoundScript s_HookLand;

    void OnTriggerEnter(Collider other)
    {
        if (other.gameObject.GetComponent<PlayerEvent_Swan>())
        {
            fishingrod.HookObj(other.gameObject);
        }
    }

    void OnCollisionEnter(Collision col)
    {
        if (col.gameObject.tag == "Floor")
        {
            if (s_HookLand != null)
                s_HookLand.PlaySound();
        }
    }
}
