// Stands in for 2D Toolkit's tk2dSprite: keeps its colour, scale and current sprite (by name);
// there is no renderer and no sprite collection, so a sprite is known by its name alone.
using UnityEngine;

public class tk2dSprite : MonoBehaviour
{
	public Color color = Color.white;
	public Vector3 scale = Vector3.one;

	[SerializeField] string spriteName = "";

	public tk2dSpriteDefinition CurrentSprite
	{
		get
		{
			tk2dSpriteDefinition definition = new tk2dSpriteDefinition();
			definition.name = spriteName;
			return definition;
		}
	}

	public void SetSprite(string name)
	{
		spriteName = name ?? "";
	}

	/// <summary>
	/// The sprite's local bounds: a sprite is one unit square at scale 1.
	/// </summary>
	public Bounds GetBounds()
	{
		return new Bounds(Vector3.zero, new Vector3(Mathf.Abs(scale.x), Mathf.Abs(scale.y), 0f));
	}
}
