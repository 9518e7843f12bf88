// Stands in for UnityEngine.Joint: the base of joints (the stand-in physics does not join bodies).
namespace UnityEngine
{
	public class Joint : Component
	{
	}
}
