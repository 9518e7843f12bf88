// Stands in for the Maverick namespace, which a game file only imports: a marker type so the
// using directive compiles.
namespace Maverick
{
	internal static class NamespaceMarker
	{
	}
}
