/*
 * Checks that achievements one manager saves are there in a manager created later, and that an
 * unreadable achievements file leaves no achievements and shows a reset message.
 */
using System.IO;
using UnityEngine;
using Xunit;

public class AchievementTests
{
	static AchievementManager NewManager ()
	{
		return new GameObject ("AchievementManager").AddComponent<AchievementManager> ();
	}

	[Fact]
	public void SavedAchievementIsThereAfterAFreshLoad ()
	{
		TestHost.Fresh ();
		new GameObject ("Handler").AddComponent<PriritixAndroidHandler> ();
		AchievementManager manager = NewManager ();
		EngineHost.Step ();
		manager.SetAchievement (3);
		manager.SaveAchievements ();

		// This second manager is checked right after AddComponent, so the saved file is read as it
		// is added; achievement 4 was never set.
		AchievementManager fresh = NewManager ();
		Assert.True (fresh.HasAchievement (3));
		Assert.False (fresh.HasAchievement (4));
	}

	[Fact]
	public void UnreadableFileLeavesAFreshSet ()
	{
		string folder = TestHost.Fresh ();
		File.WriteAllText (Path.Combine (folder, "sba.dat"), "not achievements");
		AchievementManager manager = NewManager ();
		Assert.False (manager.HasAchievement (3));
		Assert.Contains ("RESETTING", TestHost.screen.ToString ());
	}
}
