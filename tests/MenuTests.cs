using System;
using UnityEngine;
using Xunit;

public class MenuTests : TestHost
{
	[Fact]
	public void BootShowsTheStartPageWithContinueOnlyForSavedProgress()
	{
		Start();
		string screen = host.Screen();
		Assert.Equal(AC2_Interface.StartPage, Ui.State);
		Assert.Contains("btPlaySP/tfLabel: PLAY", screen);
		Assert.DoesNotContain("CONTINUE", screen);
		Assert.Contains("btSoundOn", screen);
		Assert.Contains("btHelp", screen);

		Save(2, 900);
		Start();
		Assert.Contains("btContinueSP/tfLabel: CONTINUE", host.Screen());
		Assert.Equal(900, Game.Score);
		Assert.Equal(0, EngineHost.ErrorCount);
	}

	[Fact]
	public void NewGameResetsProgressShowsTheSlideshowThenSpaceStartsTheClock()
	{
		Save(3, 500);
		Start();
		string screen = Run("click btPlaySP");
		Assert.Equal(AC2_Interface.IngamePage, Ui.State);
		Assert.Equal(0, PlayerPrefs.GetInt("cl", -1));
		Assert.Equal(AC2_CameraManager.CamStates.slideshow, Camera);
		Assert.Contains("tfTime: 02:00:00", screen);
		Run("wait 25");
		Assert.Equal(120f, Game.GameplayTime);

		screen = Run("key space");
		Run("wait 50");
		Assert.Equal(AC2_CameraManager.CamStates.follow, Camera);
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
		Assert.Equal(AC2_Interface.Loading, Ui.State);
		Assert.Contains("tfLoadingLabel: LOADING", screen);
		Assert.Contains("%", screen);

		screen = Run("wait 10");
		Assert.Equal("level_3", Application.loadedLevelName);
		Assert.Equal(AC2_Interface.IngamePage, Ui.State);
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
		float time = Game.GameplayTime;
		string screen = Run("wait 20");
		Assert.Contains("tfPopup: PAUSED", screen);
		Assert.Equal(time, Game.GameplayTime);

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
		Assert.Contains("tfPopup: QUIT THE GAME?", Run("click btQuit"));
		Run("click btNo");
		Assert.Equal(AC2_Interface.IngamePage, Ui.State);
		Assert.False(Clock.IsPaused);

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
		Run("click btPlayTutorial");
		Run("wait 50");
		Assert.Equal(AC2_CameraManager.CamStates.follow, Camera);
		Assert.True(Game.GameplayTime < 120f);
	}

	[Fact]
	public void SoundButtonsSwitchSoundAndMusic()
	{
		Start();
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
		Ui.LockInput();
		Run("click btPlaySP");
		Assert.Equal(AC2_Interface.StartPage, Ui.State);
		Ui.UnlockInput();
		Run("click btPlaySP");
		Assert.Equal(AC2_Interface.IngamePage, Ui.State);
	}
}
