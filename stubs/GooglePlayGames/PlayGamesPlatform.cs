// Stands in for the Google Play Games plugin's PlayGamesPlatform, a sign-in service: there is no
// service here, so no one is ever signed in and nothing is reported online.
using System;

namespace GooglePlayGames
{
	public class PlayGamesPlatform
	{
		public static bool DebugLogEnabled;

		static PlayGamesPlatform instance;

		public static PlayGamesPlatform Instance
		{
			get
			{
				if(instance == null)
				{
					instance = new PlayGamesPlatform();
				}
				return instance;
			}
		}

		/// <summary>
		/// Makes this platform the active social platform.
		/// </summary>
		public static PlayGamesPlatform Activate()
		{
			return Instance;
		}

		/// <summary>
		/// Nobody is signed in, so the increment is not recorded: the callback answers false.
		/// </summary>
		public void IncrementAchievement(string achievementID, int steps, Action<bool> callback)
		{
			if(callback != null)
			{
				callback(false);
			}
		}
	}
}
