// Stands in for UnityEngine.Projector: keeps its material and size (nothing is projected).
namespace UnityEngine
{
	public class Projector : Behaviour
	{
		public Material material { get; set; }
		public float orthographicSize { get; set; } = 2f;
	}
}
