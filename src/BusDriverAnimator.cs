using UnityEngine;

/// <summary>
/// The bus driver of the roundabout cutscenes.
/// </summary>
[RequireComponent(typeof(Animator))]
public class BusDriverAnimator : MonoBehaviour {

	protected Animator animator;

	void Awake () {
		animator = GetComponent<Animator>();
	}

	/// <summary>
	/// Opens (true) or closes the driver's window.
	/// </summary>
	public void Window (bool open) {
		animator.SetBool("window", open);
	}
}
