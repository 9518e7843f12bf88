// Stands in for UnityEngine.Light: keeps its colour and intensity (nothing is lit).
namespace UnityEngine
{
	public class Light : Behaviour
	{
		public Color color { get; set; } = Color.white;
		public float intensity { get; set; } = 1f;
	}
}
