/*
 * Base for per-character AI add-ons: Start caches the sibling PlayerMove and its AIscript, then
 * runs StartExtension, and each physics step calls FixedUpdateExtension.
 */
using UnityEngine;

public class AIExtension : MonoBehaviour {

    public AIScript aiScript;

    public PlayerMove playerMove;

    private void Start()
    {
        playerMove = GetComponent<PlayerMove>();
        aiScript = playerMove.AIscript;
        StartExtension();
    }

    public virtual void StartExtension() { }

    public virtual void FixedUpdateExtension() { }

    private void FixedUpdate()
    {
        FixedUpdateExtension();
    }
}
