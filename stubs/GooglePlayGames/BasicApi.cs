// Stands in for the Google Play Games plugin's GooglePlayGames.BasicApi namespace, which a game
// file only imports: a marker type so the using directive compiles.
namespace GooglePlayGames.BasicApi
{
	internal static class NamespaceMarker
	{
	}
}
