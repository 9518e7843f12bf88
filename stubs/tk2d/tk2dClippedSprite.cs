// Stands in for 2D Toolkit's tk2dClippedSprite: keeps its colour and its clip rectangle (0..1 of
// the sprite); there is no renderer.
using UnityEngine;

public class tk2dClippedSprite : MonoBehaviour
{
	public Color color = Color.white;
	public Rect ClipRect = new Rect(0f, 0f, 1f, 1f);
}
