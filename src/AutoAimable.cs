/*
 * Auto-aim target contract: a settable aim direction and speed, a read-only movement direction, an
 * existence flag, and object handles.
 */
using UnityEngine;

public interface AutoAimable
{
    Vector3 autoAimDirection { get; set; }
    float autoAimSpeed { get; set; }
    Vector3 speedDirection { get; }
    bool exists { get; }
    PlayerMove playerMove { get; }
    GameObject gameObject { get; }
    Transform transform { get; }
}
