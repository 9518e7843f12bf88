// Stands in for UnityEngine.CharacterJoint: a ragdoll joint (the stand-in physics does not join bodies).
namespace UnityEngine
{
	public class CharacterJoint : Joint
	{
	}
}
