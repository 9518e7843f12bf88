// Stands in for Rewired's Player: one controller's buttons and axes, read by action name. There is
// no device: the host (the start and the tests) sets the state with SetButton and SetAxis.
using System.Collections.Generic;
using UnityEngine;

namespace Rewired
{
	public sealed class Player
	{
		static readonly HashSet<string> buttonActions = new HashSet<string> { "A", "B", "X", "Y", "Start", "Back", "LB", "RB" };
		static readonly HashSet<string> axisActions = new HashSet<string> { "LSH", "LSV", "RSH", "RSV", "LT", "RT", "DPadH", "DPadV" };

		// What the host holds down now, and the buttons as this frame reads them and as the last
		// frame that looked read them. A frame reads what the host held when it first looked, so
		// "down" and "up" last one frame.
		readonly HashSet<string> held = new HashSet<string>();
		HashSet<string> current = new HashSet<string>();
		HashSet<string> previous = new HashSet<string>();
		int frame = -1;
		readonly Dictionary<string, float> axes = new Dictionary<string, float>();

		public bool GetButton(string actionName)
		{
			return Read(actionName).Contains(actionName);
		}

		/// <summary>
		/// True only in the frame the button went down.
		/// </summary>
		public bool GetButtonDown(string actionName)
		{
			return Read(actionName).Contains(actionName) && !previous.Contains(actionName);
		}

		/// <summary>
		/// True only in the frame the button was released.
		/// </summary>
		public bool GetButtonUp(string actionName)
		{
			return !Read(actionName).Contains(actionName) && previous.Contains(actionName);
		}

		public float GetAxis(string actionName)
		{
			if(!axisActions.Contains(actionName))
			{
				Debug.LogError("Rewired: no axis action named " + actionName);
				return 0f;
			}
			float value;
			axes.TryGetValue(actionName, out value);
			return value;
		}

		public void SetButton(string actionName, bool down)
		{
			Check(actionName);
			Sync();
			if(down)
			{
				held.Add(actionName);
			}
			else
			{
				held.Remove(actionName);
			}
		}

		/// <summary>
		/// Sticks and pads are clamped to -1..1, triggers to 0..1.
		/// </summary>
		public void SetAxis(string actionName, float value)
		{
			if(!axisActions.Contains(actionName))
			{
				Debug.LogError("Rewired: no axis action named " + actionName);
				return;
			}
			axes[actionName] = Mathf.Clamp(value, actionName == "LT" || actionName == "RT" ? 0f : -1f, 1f);
		}

		internal void Release()
		{
			held.Clear();
			current.Clear();
			previous.Clear();
			axes.Clear();
			frame = -1;
		}

		HashSet<string> Read(string actionName)
		{
			Check(actionName);
			Sync();
			return current;
		}

		// The first look in a new frame takes what the host holds as this frame's state.
		void Sync()
		{
			if(frame == Time.frameCount)
			{
				return;
			}
			frame = Time.frameCount;
			HashSet<string> last = previous;
			previous = current;
			current = last;
			current.Clear();
			current.UnionWith(held);
		}

		static void Check(string actionName)
		{
			if(!buttonActions.Contains(actionName))
			{
				Debug.LogError("Rewired: no button action named " + actionName);
			}
		}
	}
}
