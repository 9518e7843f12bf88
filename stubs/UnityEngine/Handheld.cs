// Stands in for UnityEngine.Handheld (mobile full-screen video) and FullScreenMovieControlMode: there is
// no video here, so playing a movie does nothing.
namespace UnityEngine
{
	public static class Handheld
	{
		public static bool PlayFullScreenMovie(string path, Color bgColor, FullScreenMovieControlMode controlMode)
		{
			return false;
		}
	}

	public enum FullScreenMovieControlMode
	{
		Full = 0,
		Minimal = 1,
		CancelOnInput = 2,
		Hidden = 3
	}
}
