// Stands in for 2D Toolkit's tk2dSpriteDefinition: a sprite of a collection, here its name.
public class tk2dSpriteDefinition
{
	public string name = "";
}
