/*
 * Gives hit feedback when a fast Ball or, if enabled, a Player collides with this object: a sound,
 * a rewound animation and a burst of 40 particles. Each effect is skipped when its reference is
 * unassigned.
 */
using UnityEngine;

public class BallWallInteractionScript : MonoBehaviour {
	public bool ballCollision = true;
	public bool playerCollision = false;

	public SoundScript s_Hit;
	public Animation hitAnimation;
	public ParticleSystem _particleSystem;

	private void Interact()
	{
		if (s_Hit)
			s_Hit.PlaySound(0f);
			
		if (hitAnimation){
			hitAnimation.Rewind();
			hitAnimation.Play();
		}
		if (_particleSystem)
			_particleSystem.Emit(40);
	}

	void OnCollisionEnter(Collision other)
	{
		if (ballCollision) 
		{
			if (other.gameObject.CompareTag ("Ball")) 
			{
				// Balls slower than 35 units per second are ignored.
				if (other.gameObject.GetComponent<Rigidbody> ().velocity.magnitude > 35f) 
				{
					Interact();
				}
			}
		}
		if (playerCollision) 
		{
			if (other.gameObject.CompareTag ("Player")) 
			{
				Interact();
			}
		}
	}
}
