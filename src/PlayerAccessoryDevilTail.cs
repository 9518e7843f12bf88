/*
 * Keeps a physics tail trailing its anchor, thisTransform. Each physics step pushes the rigidbody
 * opposite to the anchor's movement since the previous step, and after a large jump it snaps every
 * node onto the anchor. Once this object passes x 1900, it turns itself off and strips the chain's
 * joints and rigidbodies.
 */
using UnityEngine;

public class PlayerAccessoryDevilTail : PlayerAccessory
{
	public Transform thisTransform;
	public Rigidbody _rigidbody;
	private Vector3 parentPosLastFrame;
	private bool disabled;
	public float craziness = 100f;
	public float maxForce = 40f;
	
	void Awake()
	{
		parentPosLastFrame = thisTransform.position;
	}
	
	void FixedUpdate()
	{
		if (!disabled)
		{
			if (transform.position.x > 1900)
			{
				DisableTail();
			}
			
			// teleport the tail if the character moves fast
			if ((thisTransform.position - parentPosLastFrame).sqrMagnitude > 1000)
			{
				ResetTail();
			}
			else
			{
				// The force is the reverse of the anchor's step times craziness, capped at
				// maxForce: a 0.1-unit step gives 10, and a 1-unit step gives 100, clamped to 40.
				_rigidbody.AddForce(Vector3.ClampMagnitude(((parentPosLastFrame - thisTransform.position)*craziness), maxForce));
			}
			
			// This runs every step, including after a reset, so the next step measures movement
			// from the current position.
			parentPosLastFrame = thisTransform.position;
		}
	}
	
	void ResetTail()
	{
		Transform[] cs = GetComponentsInChildren<Transform>();
		for (int i = 0; i < cs.Length; i++)
		{
			cs[i].position = thisTransform.position;
		}
	}
	
	void DisableTail()
	{
		disabled = true;
		gameObject.SetActive(false);
		// The walk covers five nodes, starting from child 1 and descending through each first
		// child, so the hierarchy must be at least that deep.
		Transform child = transform.GetChild(1);
		for (int i = 0; i < 5; i++)
		{
			if (child.GetComponent<CharacterJoint>())
			{
				Destroy(child.GetComponent<CharacterJoint>());
			}
			if (child.GetComponent<Rigidbody>())
			{
				Destroy(child.GetComponent<Rigidbody>());
			}
			
			if (i < 4)
			{
				child = child.GetChild(0);
			}
		}
	}
}
