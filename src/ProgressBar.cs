/*
 * Shows a cooldown bar made of two tinted sprites that follows a crosshair. InitializeProgressBar
 * stores the crosshair and the sprite renderers and hides them, and it must run before
 * ShowProgressBar or UpdateBar. Each UpdateBar maps the crosshair from the main camera into the
 * text camera's space and clips the foreground by elapsed time.
 */
using UnityEngine;

public class ProgressBar : MonoBehaviour {

    // Stats
    public Vector2 pos = new Vector2(20, 40);
    public Vector2 size = new Vector2(60, 20);
    public Color color = Color.white;

    public GUIStyle progress_empty;
    public GUIStyle progress_full;
	public tk2dSprite backgroundSprite;
	public tk2dClippedSprite foregroundSprite;
	private Renderer backgroundRender;
	private Renderer foregroundRender;

	public float barDisplay;
	public Texture2D emptyTex;
	public Texture2D fullTex;
	private float last;
	private float cooldown;

	private Camera _camera;

	private Transform crossHairTransform;

	// Use this for initialization
	void Start () {
		// Takes the text camera's rotation so the sprites face it.
		transform.rotation = CameraScript.cameraScript.TextCamera.transform.rotation;
		_camera = Camera.main;
	}

	public void InitializeProgressBar (Color playerColor, Transform crosshair) {
		color = playerColor;
		backgroundSprite.color = playerColor;
		foregroundSprite.color = playerColor;
		crossHairTransform = crosshair;
		
		backgroundRender = backgroundSprite.GetComponent<Renderer>();
		foregroundRender = foregroundSprite.GetComponent<Renderer>();
		ShowProgressBar(false);
		
	}

	public void ShowProgressBar (bool set) {
		backgroundRender.enabled = set;
		foregroundRender.enabled = set;
	}

	public void UpdateBar (float lastTime, float cooldown) {
		// Place it over the crosshair.
		Vector3 rectPos = CameraScript.cameraScript.mainCamera.WorldToScreenPoint(crossHairTransform.position);
		Vector3 worldPos = CameraScript.cameraScript.TextCamera.ScreenToWorldPoint(rectPos);
		transform.position = worldPos;
		// The width is the elapsed fraction: with lastTime 10, cooldown 2 and the time at 11, it
		// is 0.5.
		foregroundSprite.ClipRect = new Rect(0,0, (Time.time - lastTime) / cooldown, 1);
	}
}
