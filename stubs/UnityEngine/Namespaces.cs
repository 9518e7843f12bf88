// Stands in for the UnityEngine.SceneManagement and UnityEngine.UI namespaces, which the game's
// files only import: an empty marker type each, so the using directives compile.
namespace UnityEngine.SceneManagement
{
	internal static class NamespaceMarker
	{
	}
}

namespace UnityEngine.UI
{
	internal static class NamespaceMarker
	{
	}
}
