// Stands in for UnityEngine.Sprite: a sprite asset (no image is kept; nothing is drawn).
namespace UnityEngine
{
	public class Sprite : Object
	{
		internal Sprite() { name = ""; }
	}
}
