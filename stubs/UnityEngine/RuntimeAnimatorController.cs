// Stands in for UnityEngine.RuntimeAnimatorController: an animator controller asset, known by name only.
namespace UnityEngine
{
	public class RuntimeAnimatorController : Object
	{
		internal RuntimeAnimatorController() { name = ""; }
	}
}
