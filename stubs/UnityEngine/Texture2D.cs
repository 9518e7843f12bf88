// Stands in for UnityEngine.Texture2D: a 2D texture asset (no pixels are kept; nothing is drawn).
namespace UnityEngine
{
	public class Texture2D : Texture
	{
		internal Texture2D() { }

		/// <summary>A new blank texture (the scene table makes the textures a scene would hold).</summary>
		public Texture2D(int width, int height) { }
	}
}
