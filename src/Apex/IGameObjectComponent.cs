/*
 * Lets an implementer expose the Unity GameObject it is attached to.
 */
using UnityEngine;

namespace Apex
{
    public interface IGameObjectComponent
    {
        GameObject gameObject { get; }
    }
}
