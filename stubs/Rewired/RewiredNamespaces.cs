// Stands in for the Rewired namespaces that the game's files only import (Rewired.Dev,
// Rewired.Integration.UnityUI): a marker type each so the using directives compile.
namespace Rewired.Dev
{
	internal static class NamespaceMarker
	{
	}
}

namespace Rewired.Integration.UnityUI
{
	internal static class NamespaceMarker
	{
	}
}
