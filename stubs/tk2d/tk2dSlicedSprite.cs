// Stands in for 2D Toolkit's tk2dSlicedSprite (a nine-sliced sprite): keeps its colour and its
// dimensions in pixels; there is no renderer.
using UnityEngine;

public class tk2dSlicedSprite : MonoBehaviour
{
	public Color color = Color.white;
	public Vector2 dimensions = new Vector2(50f, 50f);
}
