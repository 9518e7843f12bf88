// Stands in for UnityEngine.GUI (the immediate-mode GUI): nothing is drawn and no button is ever clicked.
namespace UnityEngine
{
	public static class GUI
	{
		public static void Label(Rect position, string text) { }
		public static bool Button(Rect position, string text) { return false; }
	}
}
