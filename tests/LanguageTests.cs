/*
 * Starts a language manager in a fresh host and checks its texts: English gives the English
 * strings, and a language without a file falls back to English with a message.
 */
using UnityEngine;
using Xunit;

public class LanguageTests
{
	static LanguageManager StartUp (GameManager.Language language)
	{
		TestHost.Fresh ();
		LanguageManager manager = new GameObject ("LanguageManager").AddComponent<LanguageManager> ();
		manager.StartUp (language);
		return manager;
	}

	[Fact]
	public void EnglishGivesTheEnglishTexts ()
	{
		LanguageManager manager = StartUp (GameManager.Language.eng);
		// StartUp makes this instance the static languageManager.
		Assert.Same (manager, LanguageManager.languageManager);
		Assert.Equal ("Loading", manager.l.loading);
		Assert.Equal ("Press Start", manager.l.m_pressStart);
	}

	[Fact]
	public void LanguageWithoutAFileFallsBackToEnglish ()
	{
		LanguageManager manager = StartUp (GameManager.Language.dan);
		Assert.Equal ("Loading", manager.l.loading);
		Assert.Contains ("Could not find dan language file - Set to english", TestHost.screen.ToString ());
	}
}
