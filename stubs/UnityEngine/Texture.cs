// Stands in for UnityEngine.Texture: the base of texture assets (no pixels are kept; nothing is drawn).
namespace UnityEngine
{
	public class Texture : Object
	{
		internal Texture() { name = ""; }
	}
}
