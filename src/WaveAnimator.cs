using UnityEngine;

/// <summary>
/// The tidal wave's graphics; StartWave plays the wave rolling in.
/// </summary>
[RequireComponent(typeof(Animator))]
public class WaveAnimator : MonoBehaviour {

	protected Animator animator;

	void Awake () {
		animator = GetComponent<Animator>();
	}

	public void StartWave () {
		animator.SetTrigger("wave");
	}
}
