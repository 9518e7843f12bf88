using System.IO;
using UnityEngine;
using Xunit;
using static TestHost;

/// <summary>
/// The story as the console plays it: save slots, a new game and its difficulty, a chapter's
/// cutscene and challenge, a challenge won or failed, every chapter's challenge, the game's end
/// and the credits. Through the scene table and controller 1.
/// </summary>
public class StoryTests
{
	static GameManager Game {
		get { return GameManager.gameManager; }
	}

	static MenuManager.GameProgression Slot {
		get { return MenuManager.menuManager.gameProgression.slots [0]; }
	}

	/// <summary>
	/// From the title to the chapter select of a new single-player story in slot 1, its difficulty
	/// that many steps right of Casual.
	/// </summary>
	static void NewGame (int harder = 0)
	{
		ToTitle ();
		Press ("A", "A", "A", "Right", "A");
		for (int i = 0; i < harder; i++)
			Press ("Right");
		Press ("A");
	}

	/// <summary>
	/// Frames until the game is so, two minutes at most.
	/// </summary>
	static void WaitFor (System.Func<bool> done)
	{
		for (int i = 0; i < 60 * 120 && !done (); i++)
			EngineHost.Step ();
		Assert.True (done ());
	}

	static BaseChallenge Challenge {
		get { return Game.challengeManager.currentChallenge; }
	}

	/// <summary>
	/// Until the running challenge has started (after its opening screen).
	/// </summary>
	static void WaitForChallenge ()
	{
		WaitFor (() => Challenge && Challenge.startTime > 0);
	}

	[Fact]
	public void NewGameIsSavedInItsSlotAndDeleteEmptiesIt ()
	{
		NewGame ();
		Assert.IsType<Menu2DChapterSelect> (Menu ());
		Assert.False (Slot.empty);
		Assert.False (Slot.coop);
		string folder = EngineHost.dataPath;
		Application.Quit ();

		EngineHost.Reset ();
		EngineHost.dataPath = folder;
		SceneTable.Register ();
		EngineHost.LoadScene (2);
		EngineHost.Run (2f);
		Press ("A", "A");
		Assert.IsType<Menu3DSaveSlot> (Menu ());
		Assert.False (Slot.empty);
		Assert.Contains ("0%", Shown ());
		Press ("Y", "A");
		Assert.True (Slot.empty);
	}

	[Fact]
	public void ChosenDifficultyIsTheSlotsAndTheChallenges ()
	{
		NewGame (1);
		Assert.Equal (BaseChallenge.ChallengeDifficulty.PROFESSIONAL, Slot.difficulty);
		Assert.Equal (BaseChallenge.ChallengeDifficulty.PROFESSIONAL, Game.storyDifficulty);
		Game.StartStory (2, false);
		WaitForChallenge ();
		Assert.Equal (BaseChallenge.ChallengeDifficulty.PROFESSIONAL, Challenge.challengeDifficulty);
	}

	/// <summary>
	/// The coach's office: each of the cutscene's steps moves the camera's rig on, the last to its
	/// eleventh place; then the tutorial on the Gym.
	/// </summary>
	[Fact]
	public void ChapterOnePlaysItsCutsceneThenItsChallenge ()
	{
		NewGame ();
		Press ("A", "A");
		WaitFor (() => Object.FindObjectOfType<C01> ());
		C01 cutscene = Object.FindObjectOfType<C01> ();
		WaitFor (() => Challenge);
		Assert.Equal (11, cutscene.cameraPos.GetComponent<Animator> ().GetInteger ("pos"));
		Assert.IsType<ChallengeG01Tutorial> (Challenge);
		Assert.Equal (0, Game.currentLevelInt);
	}

	/// <summary>
	/// The tutorial won with its three daisies: the win screen and the character it opens, the gym's
	/// cutscene after it (skipped from the pause menu), and the chapter select with chapter 2
	/// open, saved.
	/// </summary>
	[Fact]
	public void ChallengeWonSavesItsDaisiesAndOpensTheNextChapter ()
	{
		NewGame ();
		Game.StartStory (0, false);
		WaitForChallenge ();
		for (int i = 0; i < 3; i++)
			Game.challengeManager.SetChallengeAchievement (i);
		Challenge.EndChallenge (true);
		EngineHost.Run (6f);
		Assert.Contains ("Complete", Shown ());
		Press ("A");
		EngineHost.Run (1f);
		Assert.Contains ("Character 7", Shown ());
		Press ("A");
		WaitFor (() => Object.FindObjectOfType<C02> () && Game.dialogManager.dialogActive);
		Press ("Start", "Down", "A", "A");
		WaitFor (() => Menu () is Menu2DChapterSelect);
		EngineHost.Run (3f);
		Assert.Contains ("2 Chapter 1", Shown ());

		string folder = EngineHost.dataPath;
		EngineHost.Reset ();
		EngineHost.dataPath = folder;
		SceneTable.Register ();
		EngineHost.LoadScene (2);
		EngineHost.Step ();
		Assert.False (Slot.locked [1]);
		Assert.True (Slot.locked [2]);
		Assert.True (Slot.HasAchievement (0) && Slot.HasAchievement (1) && Slot.HasAchievement (2));
		Assert.True (MenuManager.menuManager.gameProgression.unlocks [6]);
	}

	/// <summary>
	/// The bus challenge lost: the fail screen, then Retry (A) starts it again, as a retry.
	/// </summary>
	[Fact]
	public void ChallengeFailedOffersRetryWhichRestartsIt ()
	{
		NewGame ();
		Game.StartStory (2, false);
		WaitForChallenge ();
		BaseChallenge failed = Challenge;
		failed.EndChallenge (false);
		EngineHost.Run (4f);
		Press ("A");
		WaitFor (() => Challenge != failed && Challenge && Challenge.startTime > 0);
		Assert.Equal (ChallengeManager.StartType.RETRY, Challenge.startType);
		Assert.IsType<ChallengeG03Bus> (Challenge);
		Shown ();
	}

	/// <summary>
	/// Each chapter's challenge starts, after its cutscene, on the arena its chapter names.
	/// </summary>
	[Theory]
	[InlineData (0, typeof (ChallengeG01Tutorial), 0)]
	[InlineData (1, typeof (ChallengeG02MatchHippie), 1)]
	[InlineData (2, typeof (ChallengeG03Bus), 1)]
	[InlineData (3, typeof (ChallengeG04MatchBikers), 2)]
	[InlineData (4, typeof (ChallengeG05Beachtoy), 2)]
	[InlineData (5, typeof (ChallengeG06MatchCaptain), 3)]
	[InlineData (6, typeof (ChallengeG07Whale), 3)]
	[InlineData (7, typeof (ChallengeG08Devil), 4)]
	[InlineData (8, typeof (ChallengeG09DemonCoach), 4)]
	[InlineData (9, typeof (ChallengeG10SuperDemon), 4)]
	[InlineData (10, typeof (ChallengeG11Finals), 0)]
	[InlineData (11, typeof (ChallengeG12Showdown), 0)]
	public void EachChapterStartsItsChallengeOnItsArena (int chapter, System.Type challenge, int level)
	{
		NewGame ();
		Game.StartStory (chapter, false);
		WaitFor (() => Game.dialogManager.dialogActive);
		Game.dialogManager.SkipStory ();
		WaitForChallenge ();
		EngineHost.Run (2f);
		Assert.IsType (challenge, Challenge);
		Assert.Equal (level, Game.currentLevelInt);
		Shown ();
	}

	/// <summary>
	/// The finals won on Professional: the trophy's cutscene gives the game's end for Casual and
	/// Professional, and All-Star opens; the credits run and return to the chapter select, the
	/// last chapter open.
	/// </summary>
	[Fact]
	public void GameEndFollowsTheDifficultyAndTheCreditsReturnToTheChapters ()
	{
		NewGame (1);
		Game.StartStory (10, false);
		WaitFor (() => Game.dialogManager.dialogActive);
		Game.dialogManager.SkipStory ();
		WaitFor (() => Challenge && !Game.starting && !Game.roundEnded);
		Game.challengeManager.SkipChallenge ();
		WaitFor (() => screen.ToString ().Contains ("Match Won"));
		EngineHost.Run (1f);
		Press ("A");
		EngineHost.Run (1f);
		Press ("A");
		WaitFor (() => Object.FindObjectOfType<C17> () && Game.dialogManager.dialogActive);
		Assert.True (AchievementManager.achievementManager.HasAchievement (33));
		Assert.True (AchievementManager.achievementManager.HasAchievement (34));
		Assert.False (AchievementManager.achievementManager.HasAchievement (35));
		Assert.True (MenuManager.menuManager.gameProgression.allStarUnlocked);
		WaitFor (() => Game.transactionManager.isTransactionInProgress ());
		WaitFor (() => Menu () is Menu2DChapterSelect);
		EngineHost.Run (3f);
		Assert.Contains ("12 Chapter 11", Shown ());
	}
}
