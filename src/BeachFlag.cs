using UnityEngine;

/// <summary>
/// The lifeguard's warning flag, raised while a tidal wave comes and lowered after it.
/// </summary>
[RequireComponent(typeof(Animator))]
public class BeachFlag : MonoBehaviour {

	protected Animator animator;
	private bool up;

	void Awake () {
		animator = GetComponent<Animator>();
	}

	/// <summary>
	/// Raises the flag when it is down, lowers it when it is up.
	/// </summary>
	public void Switch () {
		up = !up;
		animator.SetBool("up", up);
	}
}
