// Stands in for UnityEngine.ConstantForce: a force the stand-in physics adds to its object's Rigidbody every step.
namespace UnityEngine
{
	public class ConstantForce : Behaviour
	{
		public Vector3 force { get; set; }
	}
}
