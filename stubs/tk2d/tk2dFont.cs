// Stands in for 2D Toolkit's tk2dFont: the font asset that holds the font data text meshes use.
using UnityEngine;

public class tk2dFont : MonoBehaviour
{
	public tk2dFontData data = new tk2dFontData();
}
