/*
 * Checks that the Android handler is still signed out after SignIn, and that an achievement asked
 * for then logs the sign-in result but no achievement reply.
 */
using UnityEngine;
using Xunit;

public class SignInTests
{
	[Fact]
	public void SignInStaysSignedOutAndReportsNothing ()
	{
		TestHost.Fresh ();
		PriritixAndroidHandler handler = new GameObject ("Handler").AddComponent<PriritixAndroidHandler> ();
		handler.SignIn ();
		handler.GetAchievement (GPGSIDs.achievement_warming_up);
		Assert.False (handler.isSignedIn);
		Assert.Contains ("DID THE USER SIGN IN!? False", TestHost.screen.ToString ());
		Assert.DoesNotContain ("Got the achievement?", TestHost.screen.ToString ());
	}
}
