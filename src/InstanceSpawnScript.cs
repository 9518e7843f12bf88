/*
 * Creates an event instance, taken from ObjectPool by prefabName when one is set, or otherwise
 * instantiated from prefab at the origin turned by angle about Y. It links the instance to its
 * sender, enables AI when the sender is an AI player, plays the instance's sound and broadcasts
 * Instantiate.
 */
using UnityEngine;

public class InstanceSpawnScript : MonoBehaviour
{
    public GameObject prefab;
    public string prefabName;
    public GameObject prefabIcon;
    public float waitForNextEvent;
    public float coolDown=10;

    public GameObject SpawnInstance(float angle,GameObject sender)
    {
        GameObject instance;

        // Pooled instances do not get the angle rotation here.
        if (prefabName != string.Empty)
        {
            instance = ObjectPool.instance.GetObjectForType(prefabName, false);
        }
        else
            instance = Instantiate(prefab, new Vector3(0f, 0f, 0f), Quaternion.Euler(new Vector3(0f, angle, 0f))) as GameObject;

        instance.GetComponent<GameInstance>().sender = sender;

        // sender may be null or lack a PlayerMove; either case skips AI.
        if (sender && sender.GetComponent<PlayerMove>() && sender.GetComponent<PlayerMove>().IsAI)
        {
            instance.GetComponent<GameInstance>().SetAI();
        }

        if (instance.GetComponent<GameInstance>().sound != null)
            instance.GetComponent<GameInstance>().sound.PlaySound();
        // Sent last, so receivers already see sender and the AI state.
        instance.BroadcastMessage("Instantiate", SendMessageOptions.DontRequireReceiver);

        return instance;
    }
}
