/*
 * Drives the menus through the host's text commands (click, key, wait) and checks the interface
 * state, the screen text, the gameplay clock and the saved prefs "cl" and "ts" after each step.
 * Each test begins with Start or Play from TestHost, sometimes after Save has written progress,
 * and most end by requiring EngineHost.ErrorCount to be 0, so any logged error fails the test.
 * Save's first number matches "cl": Save(2, 700) continues at level_3. FinishLevel is shared by
 * the reward tests and brings a level to its end from near the finish.
 */
using System;
using UnityEngine;
using Xunit;

public class MenuTests : TestHost
{
	[Fact]
	public void BootShowsTheStartPageWithContinueOnlyForSavedProgress()
	{
		// With no saved progress, the boot must reach the start page without offering CONTINUE.
		Start();
		string screen = host.Screen();
		Assert.Equal(AC2_Interface.StartPage, Ui.State);
		Assert.Contains("btPlaySP/tfLabel: PLAY", screen);
		Assert.DoesNotContain("CONTINUE", screen);
		Assert.Contains("btSoundOn", screen);
		Assert.Contains("btHelp", screen);

		// After a restart, saved progress shows CONTINUE, and the saved score, 900, is already in
		// Game.Score at boot.
		Save(2, 900);
		Start();
		Assert.Contains("btContinueSP/tfLabel: CONTINUE", host.Screen());
		Assert.Equal(900, Game.Score);
		Assert.Equal(0, EngineHost.ErrorCount);

		// The last level finished, and its reward page left before the final page: nothing to continue.
		Save(AC2_Interface.LevelsCount, 900);
		Start();
		Assert.DoesNotContain("CONTINUE", host.Screen());
	}

	[Fact]
	public void NewGameResetsProgressShowsTheSlideshowThenSpaceStartsTheClock()
	{
		// Progress is saved first so the test can show that PLAY resets "cl" to 0 rather than
		// keeping level 3.
		Save(3, 500);
		Start();
		string screen = Run("click btPlaySP");
		Assert.Equal(AC2_Interface.IngamePage, Ui.State);
		Assert.Equal(0, PlayerPrefs.GetInt("cl", -1));
		Assert.Equal(AC2_CameraManager.CamStates.slideshow, CamState);
		// The clock starts at two minutes. During the slideshow it stays still, so GameplayTime is
		// exactly 120 after 25 frames.
		Assert.Contains("tfTime: 02:00:00", screen);
		Run("wait 25");
		Assert.Equal(120f, Game.GameplayTime);

		screen = Run("key space");
		Run("wait 50");
		Assert.Equal(AC2_CameraManager.CamStates.follow, CamState);
		// Space switches the camera to follow and starts the clock. The range allows about one
		// second off 120 over the 50 frames waited.
		Assert.InRange(Game.GameplayTime, 118.9f, 119.1f);
		Assert.Contains("tfScore: 0", screen);
		Assert.Contains("tfCamp: 1", screen);
		Assert.Equal(0, EngineHost.ErrorCount);
	}

	[Fact]
	public void ContinueLoadsTheSavedLevelThroughTheLoadingPage()
	{
		Save(2, 700);
		Start();
		GameObject oldPlayer = Scene.Player;
		string screen = Run("click btContinueSP");
		// CONTINUE goes through the Loading page first, which shows a percentage, before the level
		// is in place.
		Assert.Equal(AC2_Interface.Loading, Ui.State);
		Assert.Contains("tfLoadingLabel: LOADING", screen);
		Assert.Contains("%", screen);

		screen = Run("wait 10");
		Assert.Equal("level_3", Application.loadedLevelName);
		Assert.Equal(AC2_Interface.IngamePage, Ui.State);
		// The player from the start scene must be gone after the level load, and level_3 starts
		// with 110 seconds rather than 120.
		Assert.True(oldPlayer == null);
		Assert.Equal(110f, Game.GameplayTime);
		Assert.Contains("tfCamp: 3", screen);
		Run("key space");
		Run("wait 50");
		Assert.InRange(Game.GameplayTime, 108.9f, 109.1f);
		Assert.Equal(0, EngineHost.ErrorCount);
	}

	[Fact]
	public void PausePopupStopsTheClockUntilPlay()
	{
		Play();
		Run("key p");
		Assert.True(Clock.IsPaused);
		// The time is read after pausing, so 20 frames on the popup must leave it unchanged.
		float time = Game.GameplayTime;
		string screen = Run("wait 20");
		Assert.Contains("tfPopup: PAUSED", screen);
		Assert.Equal(time, Game.GameplayTime);

		// The three ways in and out of the pause are checked in turn: btPlay resumes, btPause
		// pauses, btPlayPopup resumes.
		Run("click btPlay");
		Assert.False(Clock.IsPaused);
		Run("click btPause");
		Assert.True(Clock.IsPaused);
		Run("click btPlayPopup");
		Assert.False(Clock.IsPaused);
		Run("wait 10");
		Assert.True(Game.GameplayTime < time);
	}

	[Fact]
	public void QuitPopupAsksAndYesReturnsToTheStartPage()
	{
		Play();
		// btNo must return to play without leaving the clock paused.
		Assert.Contains("tfPopup: QUIT THE GAME?", Run("click btQuit"));
		Run("click btNo");
		Assert.Equal(AC2_Interface.IngamePage, Ui.State);
		Assert.False(Clock.IsPaused);

		// The help popup is closed with btPlayPopup before the quit popup is opened again and
		// confirmed.
		Assert.Contains("tfHelp2: Move with the arrow keys", Run("click btHelp"));
		Run("click btPlayPopup");
		Run("click btQuit");
		Run("click btYes");
		Assert.Equal(AC2_Interface.StartPage, Ui.State);
		Assert.False(Clock.IsPaused);
		Assert.Equal(0, EngineHost.ErrorCount);
	}

	[Fact]
	public void TutorialButtonStartsThePlay()
	{
		Start();
		Run("click btPlaySP");
		// The tutorial button starts the clock and the follow camera without Space being pressed.
		Run("click btPlayTutorial");
		Run("wait 50");
		Assert.Equal(AC2_CameraManager.CamStates.follow, CamState);
		Assert.True(Game.GameplayTime < 120f);
	}

	[Fact]
	public void SoundButtonsSwitchSoundAndMusic()
	{
		Start();
		// The one button switches both sounds and music off and is replaced on screen by
		// btSoundOff. btSoundOff turns both back on.
		Run("click btSoundOn");
		Assert.False(SoundsManager.Instance.SoundsActive);
		Assert.False(SoundsManager.Instance.MusicActive);
		Assert.Contains("btSoundOff", host.Screen());
		Assert.DoesNotContain("btSoundOn", host.Screen());

		Run("click btSoundOff");
		Assert.True(SoundsManager.Instance.SoundsActive);
		Assert.True(SoundsManager.Instance.MusicActive);
		Assert.Contains("btSoundOn", host.Screen());
	}

	[Fact]
	public void ClickWhileInputIsLockedChangesNothing()
	{
		Start();
		// While input is locked, the same click that later starts the game must leave the start
		// page showing.
		Ui.LockInput();
		Run("click btPlaySP");
		Assert.Equal(AC2_Interface.StartPage, Ui.State);
		Ui.UnlockInput();
		Run("click btPlaySP");
		Assert.Equal(AC2_Interface.IngamePage, Ui.State);
	}

	/// <summary>
	/// Runs the rest of the level from z 110 until the interface leaves the in-game page.
	/// </summary>
	void FinishLevel()
	{
		Scene.Player.transform.position = new Vector3(0, 0, 110);
		Run("down up");
		// The cap of 600 frames ends the loop even if the level never finishes. The caller's
		// assertion on the page then fails.
		for (int i = 0; i < 600 && Ui.State == AC2_Interface.IngamePage; i++) Run("wait 1");
		// Releasing the arrow ensures no key is still held on the page that follows.
		Run("up up");
	}

	[Fact]
	public void RewardPageAddsTimeAndEnergyAndSavesTheNextLevel()
	{
		Play();
		FinishLevel();
		Assert.Equal(AC2_Interface.RewardPage, Ui.State);
		// The time bonus uses whole seconds at 20 each. For example, 100 seconds left gives 2000,
		// plus 1000 for energy and 500 more, for a total of 3500. Waiting 15 frames lets the
		// page's counters finish.
		int seconds = (int)Game.GameplayTime;
		string screen = Run("wait 15");
		Assert.Contains("tfCurrentScore: 0", screen);
		Assert.Contains("tfTimeSavedScore: " + seconds * 20, screen);
		Assert.Contains("tfEnergyScore: 1000", screen);
		int total = seconds * 20 + 1000 + 500;
		Assert.Contains("tfTotalScore: " + total, screen);
		// The reward page has already saved the next level and the total before any button is
		// pressed.
		Assert.Equal(1, PlayerPrefs.GetInt("cl"));
		Assert.Equal(total, PlayerPrefs.GetInt("ts"));

		Run("click btContinue");
		Run("wait 10");
		Assert.Equal("level_2", Application.loadedLevelName);
		Assert.Equal(AC2_Interface.IngamePage, Ui.State);
		Assert.Equal(0, EngineHost.ErrorCount);
	}

	[Fact]
	public void LeavingTheRewardPageAtOnceKeepsTheLevelsTotalWithoutThe500()
	{
		Play();
		FinishLevel();
		// Leaving with Space right away keeps the time and energy bonuses but not the extra 500,
		// both in the score and in "ts".
		int total = (int)Game.GameplayTime * 20 + 1000;
		Run("key space");
		Run("wait 30");
		Assert.Equal("level_2", Application.loadedLevelName);
		Assert.Equal(total, Game.Score);
		Assert.Equal(total, PlayerPrefs.GetInt("ts"));
	}

	[Fact]
	public void TimeoutShowsTheNegativePageAndTryAgainPlaysAgain()
	{
		Play();
		// The negative page must be reached within 420 frames after "key y".
		Run("key y");
		Run("wait 420");
		Assert.Equal(AC2_Interface.NegRewardPage, Ui.State);
		string screen = Run("wait 1");
		Assert.Contains("tfLevelLabel: TIME'S UP!", screen);
		Assert.Contains("tfTryAgainLabel: LEVEL FAILED!", screen);
		Assert.Contains("tfTotalScore: 0", screen);
		// The failed level still submits its score of 0 to NorronorAPIManager.
		Assert.Contains(0, Find<NorronorAPIManager>("GameManagers").savedScores);

		Run("click btTryAgain");
		Assert.Equal(AC2_Interface.IngamePage, Ui.State);
		// Try again restarts the level with a full 120 seconds, and the clock waits for Space
		// again.
		Assert.Equal(120f, Game.GameplayTime);
		Run("key space");
		Run("wait 10");
		Assert.True(Game.GameplayTime < 120f);
		Assert.Equal(0, EngineHost.ErrorCount);
	}

	[Fact]
	public void SpaceOnTheNegativePagePlaysAgain()
	{
		Play();
		Run("key y");
		Run("wait 420");
		Run("key space");
		Assert.Equal(AC2_Interface.IngamePage, Ui.State);
		// Space on the negative page also restarts the level, back in the slideshow camera.
		Assert.Equal(AC2_CameraManager.CamStates.slideshow, CamState);
	}

	[Fact]
	public void LastLevelRewardLeadsToTheFinalPageWhichResetsProgress()
	{
		// Six levels saved means CONTINUE loads level_7, the last one, so its reward leads on to
		// the final page.
		Save(6, 1000);
		Start();
		Run("click btContinueSP");
		Run("wait 10");
		Assert.Equal("level_7", Application.loadedLevelName);
		Run("key space");
		FinishLevel();
		Assert.Equal(AC2_Interface.RewardPage, Ui.State);

		// The final page clears both prefs to 0 and submits the whole game's score.
		string screen = Run("click btContinue");
		Assert.Equal(AC2_Interface.FinalRewardPage, Ui.State);
		Assert.Contains("tfLevelLabel: ALL LEVELS COMPLETED!", screen);
		Assert.Equal(0, PlayerPrefs.GetInt("cl", -1));
		Assert.Equal(0, PlayerPrefs.GetInt("ts", -1));
		Assert.Contains(Game.Score, Find<NorronorAPIManager>("GameManagers").savedScores);

		Run("click btPlayAgain");
		Assert.Equal(AC2_Interface.StartPage, Ui.State);
		Assert.Equal(0, EngineHost.ErrorCount);
	}

	[Fact]
	public void PortalButtonsOpenThePortalAndTheHighscores()
	{
		Start();
		Run("click btHighscore");
		// Each portal button leaves a trace in the log: Highscores for one, and one window.open
		// call for each of the other two.
		Assert.Contains(EngineHost.Log, line => line.StartsWith("Highscores"));
		Run("click btMoreGames");
		Run("click mcNorronor");
		Assert.Equal(2, EngineHost.Log.FindAll(line => line.StartsWith("ExternalEval: window.open")).Count);
	}

	[Fact]
	public void FlagSwitchesANativeLanguageToEnglishAndBack()
	{
		// The Italian UI culture is set before Start so that the boot picks Italian texts and logs
		// the non-English event. Each flag click then switches language and logs its own event.
		System.Globalization.CultureInfo.CurrentUICulture = new System.Globalization.CultureInfo("it-IT");
		Start();
		Assert.Contains("btPlaySP/tfLabel: GIOCA", host.Screen());
		Assert.Contains(EngineHost.Log, line => line.EndsWith("assaultcourse2_non_en/000000@x01"));

		Assert.Contains("btPlaySP/tfLabel: PLAY", Run("click mcLangFlags"));
		Assert.Contains(EngineHost.Log, line => line.EndsWith("assaultcourse2_click_en_flag/000000@x01"));
		Assert.Contains("btPlaySP/tfLabel: GIOCA", Run("click mcLangFlags"));
		Assert.Contains(EngineHost.Log, line => line.EndsWith("assaultcourse2_return_to_original_language/000000@x01"));
	}
}
