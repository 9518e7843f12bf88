/*
 * Plays an impact sound when a Player-tagged collider enters this trigger, and StopFissure cuts a
 * fissure's chain of segments short.
 */
using UnityEngine;

public class FireBall : MonoBehaviour
{
    public ParticleSystem fire;
    public bool big;
    public SoundScript impactSound;
    public GameObject fissure;

    void OnTriggerEnter(Collider other)
    {
        if (other.gameObject.CompareTag("Player"))
        {
            if (impactSound!=null)
                impactSound.PlaySound();
        }
    }

    /// <summary>
    /// Scans the fissure's first 12 children in order; the first one with a local y above -0.2
    /// becomes spawnIndex. Every child more than one past it is hidden: if child 4 is the first,
    /// children 6 to 11 are hidden. GetChild fails if there are fewer than 12 children.
    /// </summary>
    public void StopFissure()
    {
        if (!fissure)
            return;

        Transform fs = fissure.transform;

        bool foundIndex = false;
        int spawnIndex = -1;

        for (int i = 0; i < 12; i++)
        {
            if (!foundIndex)
            {
                if (fs.GetChild(i).localPosition.y > -0.2f)
                {
                    foundIndex = true;
                    spawnIndex = i;
                }
            }

            if (foundIndex && i > spawnIndex + 1)
            {
                fs.GetChild(i).gameObject.SetActive(false);
            }
        }
    }
}
