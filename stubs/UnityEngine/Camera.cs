// Stands in for UnityEngine.Camera: keeps its settings and maps between world, viewport and screen with a
// plain perspective (or orthographic) projection over its part (rect) of Screen.width x Screen.height.
// Nothing is drawn.
namespace UnityEngine
{
	public class Camera : Behaviour
	{
		public float fieldOfView { get; set; } = 60f;
		public bool orthographic { get; set; }
		public float orthographicSize { get; set; } = 5f;
		public float nearClipPlane { get; set; } = 0.3f;
		public float farClipPlane { get; set; } = 1000f;
		public float depth { get; set; }
		public CameraClearFlags clearFlags { get; set; } = CameraClearFlags.Skybox;
		public Color backgroundColor { get; set; } = new Color(0.192f, 0.302f, 0.475f, 0f);
		public int cullingMask { get; set; } = -1;
		/// <summary>The part of the screen it draws to, in 0..1 of the screen.</summary>
		public Rect rect { get; set; } = new Rect(0f, 0f, 1f, 1f);

		/// <summary>The first enabled camera tagged "MainCamera" on an active object, as in Unity.</summary>
		public static Camera main
		{
			get
			{
				foreach (Camera c in FindObjectsOfType<Camera>())
					if (c.enabled && c.gameObject.activeInHierarchy && c.CompareTag("MainCamera")) return c;
				return null;
			}
		}

		Rect PixelRect
		{
			get
			{
				Rect r = rect;
				return new Rect(r.x * Screen.width, r.y * Screen.height, r.width * Screen.width, r.height * Screen.height);
			}
		}

		// Half the height and width of the view at distance 1 (perspective) or in world units (orthographic).
		void HalfSize(out float halfW, out float halfH)
		{
			Rect p = PixelRect;
			halfH = orthographic ? orthographicSize : Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
			halfW = halfH * (p.height > 0f ? p.width / p.height : 1f);
		}

		/// <summary>x, y in 0..1 of the camera's rect; z the distance in front of the camera.</summary>
		public Vector3 WorldToViewportPoint(Vector3 position)
		{
			Vector3 local = Quaternion.Inverse(transform.rotation) * (position - transform.position);
			float halfW, halfH;
			HalfSize(out halfW, out halfH);
			float d = orthographic ? 1f : local.z;
			if (d == 0f) d = 1E-06f;
			return new Vector3(local.x / (d * halfW) * 0.5f + 0.5f, local.y / (d * halfH) * 0.5f + 0.5f, local.z);
		}
		/// <summary>The world point at viewport x, y and z in front of the camera.</summary>
		public Vector3 ViewportToWorldPoint(Vector3 position)
		{
			float halfW, halfH;
			HalfSize(out halfW, out halfH);
			float d = orthographic ? 1f : position.z;
			Vector3 local = new Vector3((position.x - 0.5f) * 2f * halfW * d, (position.y - 0.5f) * 2f * halfH * d, position.z);
			return transform.position + transform.rotation * local;
		}

		Vector3 ScreenToViewport(Vector3 position)
		{
			Rect p = PixelRect;
			return new Vector3(p.width != 0f ? (position.x - p.x) / p.width : 0.5f, p.height != 0f ? (position.y - p.y) / p.height : 0.5f, position.z);
		}

		/// <summary>x, y in pixels from the bottom left of the screen; z the distance in front of the camera.</summary>
		public Vector3 WorldToScreenPoint(Vector3 position)
		{
			Vector3 v = WorldToViewportPoint(position);
			Rect p = PixelRect;
			return new Vector3(p.x + v.x * p.width, p.y + v.y * p.height, v.z);
		}
		public Vector3 ScreenToWorldPoint(Vector3 position) { return ViewportToWorldPoint(ScreenToViewport(position)); }

		/// <summary>A ray from the near plane through the screen point.</summary>
		public Ray ScreenPointToRay(Vector3 position)
		{
			Vector3 v = ScreenToViewport(position);
			Vector3 near = ViewportToWorldPoint(new Vector3(v.x, v.y, nearClipPlane));
			return new Ray(near, orthographic ? transform.forward : near - transform.position);
		}
	}

	public enum CameraClearFlags { Skybox = 1, Color = 2, SolidColor = 2, Depth = 3, Nothing = 4 }
}
