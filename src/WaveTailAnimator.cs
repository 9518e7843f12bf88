using UnityEngine;

/// <summary>
/// The foam tail behind the tidal wave; StartWave plays it with the wave front.
/// </summary>
[RequireComponent(typeof(Animator))]
public class WaveTailAnimator : MonoBehaviour {

	protected Animator animator;

	void Awake () {
		animator = GetComponent<Animator>();
	}

	public void StartWave () {
		animator.SetTrigger("wave");
	}
}
