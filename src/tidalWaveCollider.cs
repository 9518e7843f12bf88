/*
 * Passes this object's position to the parent Crab's PushCrab when a Crab-tagged collider enters
 * the trigger.
 */
using UnityEngine;

public class TidalWaveCollider : MonoBehaviour
{
    void OnTriggerEnter(Collider other)
    {
        if (other.gameObject.CompareTag("Crab"))
        {
            other.transform.parent.GetComponent<Crab>().PushCrab(transform.position);
        }
    }
}
