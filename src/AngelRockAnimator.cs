using UnityEngine;

/// <summary>
/// Animation controller for the rock
/// </summary>
[RequireComponent(typeof(Animator))]
public class AngelRockAnimator : MonoBehaviour
{
    protected Animator animator;
	
	/// <summary>
	/// animator is assigned here, so outro must not run before Start.
	/// </summary>
	void Start () {
        animator = GetComponent<Animator>();
	}

    public void outro ()
    {
        animator.SetBool("outro", true);
    }
}
