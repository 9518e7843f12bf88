/*
 * Passes the catch and stop flags to the Animator on this object, which is fetched once in Start
 * and cached.
 */
using UnityEngine;

[RequireComponent(typeof(Animator))]
public class ArmAnimator : MonoBehaviour
{
    protected Animator _animator;

    void Start () {
        _animator = GetComponent<Animator>();
    }

    public void Catch (bool active) {
        _animator.SetBool("catch", active);
    }

    public void Stop (bool active) {
    
        _animator.SetBool("stop", active);
    }
}
