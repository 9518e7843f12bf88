// Stands in for UnityEngine.Social and the UnityEngine.SocialPlatforms types it uses: the social
// platform (sign-in, achievements) is a service that is not here, so the local user is never
// signed in, sign-in answers "not signed in" and nothing is reported online.
using System;
using UnityEngine.SocialPlatforms;

namespace UnityEngine
{
	public static class Social
	{
		static readonly ILocalUser user = new LocalUser();

		public static ILocalUser localUser
		{
			get { return user; }
		}

		/// <summary>
		/// Not signed in, so the progress is not reported: the callback answers false.
		/// </summary>
		public static void ReportProgress(string achievementID, double progress, Action<bool> callback)
		{
			if(callback != null)
			{
				callback(false);
			}
		}

		class LocalUser : ILocalUser
		{
			public bool authenticated
			{
				get { return false; }
			}

			public void Authenticate(Action<bool> callback)
			{
				if(callback != null)
				{
					callback(false);
				}
			}
		}
	}
}

namespace UnityEngine.SocialPlatforms
{
	public interface ILocalUser
	{
		bool authenticated { get; }
		void Authenticate(Action<bool> callback);
	}
}
