// Stands in for FinalIK's RootMotion.FinalIK namespace, which game files only import: a marker
// type so the using directives compile.
namespace RootMotion.FinalIK
{
	internal static class NamespaceMarker
	{
	}
}
