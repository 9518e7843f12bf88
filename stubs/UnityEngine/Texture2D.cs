// Stands in for UnityEngine.Texture2D: a 2D texture asset (no pixels are kept; nothing is drawn).
namespace UnityEngine
{
	public class Texture2D : Texture
	{
		internal Texture2D() { }
	}
}
