// Stands in for 2D Toolkit's tk2dRuntime.TileMap namespace, which a game file only imports: a
// marker type so the using directive compiles.
namespace tk2dRuntime.TileMap
{
	internal static class NamespaceMarker
	{
	}
}
