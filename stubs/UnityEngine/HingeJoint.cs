// Stands in for UnityEngine.HingeJoint: a hinge joint (the stand-in physics does not join bodies).
namespace UnityEngine
{
	public class HingeJoint : Joint
	{
	}
}
