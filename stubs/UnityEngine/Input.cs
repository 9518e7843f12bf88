// Stands in for UnityEngine.Input (keys, mouse buttons, mouse position, named axes) and KeyCode. There is
// no device: the host sets the state through SetKey, SetMouseButton, SetMousePosition and SetAxis.
using System.Collections.Generic;

namespace UnityEngine
{
	public static class Input
	{
		static readonly HashSet<KeyCode> keys = new HashSet<KeyCode>(), keysBefore = new HashSet<KeyCode>();
		static readonly bool[] buttons = new bool[3], buttonsBefore = new bool[3];
		static readonly Dictionary<string, float> axes = new Dictionary<string, float>();

		public static Vector3 mousePosition { get; private set; }

		// ---- the host's side ----

		public static void SetKey(KeyCode key, bool down)
		{
			if (down)
				keys.Add(key);
			else
				keys.Remove(key);
		}

		public static void SetMouseButton(int button, bool down)
		{
			buttons[button] = down;
		}

		public static void SetMousePosition(Vector3 position)
		{
			mousePosition = position;
		}

		/// <summary>Sets a named axis (such as "Mouse ScrollWheel") until the host sets it again.</summary>
		public static void SetAxis(string axisName, float value)
		{
			axes[axisName] = value;
		}

		/// <summary>End of a frame: what is held now is what was held "before" for the next frame.</summary>
		internal static void EndFrame()
		{
			keysBefore.Clear();
			keysBefore.UnionWith(keys);
			buttons.CopyTo(buttonsBefore, 0);
		}

		internal static void Reset()
		{
			keys.Clear();
			axes.Clear();
			System.Array.Clear(buttons, 0, buttons.Length);
			EndFrame();
			mousePosition = Vector3.zero;
		}

		// ---- the game's side ----

		public static bool GetKey(KeyCode key)
		{
			return keys.Contains(key);
		}

		public static bool GetKeyDown(KeyCode key)
		{
			return keys.Contains(key) && !keysBefore.Contains(key);
		}

		public static bool GetKeyUp(KeyCode key)
		{
			return !keys.Contains(key) && keysBefore.Contains(key);
		}

		public static float GetAxis(string axisName)
		{
			return axes.TryGetValue(axisName, out float value) ? value : 0f;
		}

		public static bool GetMouseButton(int button)
		{
			return buttons[button];
		}

		public static bool GetMouseButtonDown(int button)
		{
			return buttons[button] && !buttonsBefore[button];
		}

		public static bool GetMouseButtonUp(int button)
		{
			return !buttons[button] && buttonsBefore[button];
		}
	}

	/// <summary>The keys the game reads, with Unity's values.</summary>
	public enum KeyCode
	{
		None = 0,
		A = 97,
		D = 100,
		E = 101,
		O = 111,
		Q = 113,
		S = 115,
		W = 119
	}
}
