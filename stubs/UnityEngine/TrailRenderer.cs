// Stands in for UnityEngine.TrailRenderer: keeps how long its trail lasts (nothing is drawn).
namespace UnityEngine
{
	public class TrailRenderer : Renderer
	{
		public float time { get; set; } = 5f;
	}
}
