// Stands in for UnityEngine.SpriteRenderer: keeps its sprite and colour (nothing is drawn).
namespace UnityEngine
{
	public class SpriteRenderer : Renderer
	{
		public Sprite sprite { get; set; }
		public Color color { get; set; } = Color.white;
	}
}
