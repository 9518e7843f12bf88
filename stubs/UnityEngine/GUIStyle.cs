// Stands in for UnityEngine.GUIStyle: a style for the immediate-mode GUI (nothing is drawn; it keeps no settings).
namespace UnityEngine
{
	public class GUIStyle
	{
	}
}
