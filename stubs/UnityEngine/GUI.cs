// Stands in for UnityEngine.GUI (the immediate-mode GUI): nothing is drawn; a button is clicked only
// when the host names it, in the next GUI pass (OnGUI, once a frame).
namespace UnityEngine
{
	public static class GUI
	{
		static string clicked;

		/// <summary>The host's side: the button with this text is clicked in the next GUI pass.</summary>
		public static void Click(string text) { clicked = text; }

		public static void Label(Rect position, string text) { }
		public static bool Button(Rect position, string text)
		{
			if (text != clicked) return false;
			clicked = null;
			return true;
		}

		/// <summary>A click that hit no button is gone after the pass.</summary>
		internal static void EndPass() { clicked = null; }
	}
}
