/*
 * Scrolls a texture property on the renderer's material by a fixed step on each physics step. The
 * step is scaled by Time.timeScale, so scrolling stops when time is paused.
 */
using UnityEngine;

public class OffsetTexture : MonoBehaviour {

	public float scrollSpeedX;
    public float scrollSpeedY;
    private Vector2 offset = new Vector2(0, 0);
    public string offsetTexture = "_MainTex";
 
    void FixedUpdate ()
	{
        // The offset keeps accumulating without wrapping.
        offset.x += scrollSpeedX * Time.timeScale;
		offset.y += scrollSpeedY * Time.timeScale;
        GetComponent<Renderer>().material.SetTextureOffset (offsetTexture, offset);
    }
}
