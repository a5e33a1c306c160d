/*
 * Checks the game's rules by driving whole levels through the TestHost harness: time limits, the
 * hurry-up warning and timeout, bonuses, mud damage, pit respawn, the level end, try again and the
 * developer keys. Each test starts a scene with Play or Start, feeds input and frame steps through
 * Run command strings, and then checks game state, HUD text, the engine log and the messages
 * caught by a Recorder on the player. PlayHearing must come before any read of recorder, because
 * it sets that field while the scene is built. RunUntil steps one frame at a time up to a cap, so
 * a condition that never comes true does not hang the test; the asserts after it fail instead.
 */
using System;
using System.Collections.Generic;
using pumpkin.display;
using UnityEngine;
using Xunit;

public class RulesTests : TestHost
{
	/// <summary>
	/// Hears the level's broadcasts it names.
	/// </summary>
	class Recorder : MonoBehaviour
	{
		public List<string> heard = new List<string>();
		void OnTimeOutWarning() { heard.Add("OnTimeOutWarning"); }
		void OnTimeout() { heard.Add("OnTimeout"); }
		void OnFinished() { heard.Add("OnFinished"); }
		void OnEnergyFinished() { heard.Add("OnEnergyFinished"); }
		void GoToReward() { heard.Add("GoToReward"); }
		void OnRespawn() { heard.Add("OnRespawn"); }
	}

	/// <summary>
	/// Set again by every PlayHearing call; it stays unset in tests that call Play directly.
	/// </summary>
	Recorder recorder;

	void PlayHearing(Action<SceneBuilder> extra = null)
	{
		Play(s =>
		{
			// Added while the scene is built, so it already exists before any Run call can deliver
			// a message.
			recorder = s.Player.AddComponent<Recorder>();
			if (extra != null) extra(s);
		});
	}

	/// <summary>
	/// done is checked before each frame, so a condition that is already true runs no frames. With
	/// frames = 300, at most 300 single-frame waits run.
	/// </summary>
	void RunUntil(Func<bool> done, int frames = 1000)
	{
		for (int i = 0; i < frames && !done(); i++) Run("wait 1");
	}

	MovieClip Hud(string name) { return Ui.Ingame.getChildByName<MovieClip>(name); }

	[Fact]
	public void EachLevelHasItsTimeLimit()
	{
		// Entry level - 1 holds the limit for level_<level>.
		int[] limits = { 120, 120, 110, 110, 90, 120, 120 };
		for (int level = 1; level <= AC2_Interface.LevelsCount; level++)
		{
			// Saving progress at level - 1 makes Continue load level_<level>, which the next
			// assert checks; level 1 has no progress, so it uses Play.
			Save(level - 1, 0);
			Start();
			Run("click " + (level == 1 ? "btPlaySP" : "btContinueSP"));
			Run("wait 10");
			Assert.Equal("level_" + level, Application.loadedLevelName);
			Assert.Equal(limits[level - 1], Game.GameplayTime);
		}
		// The training scene gets its 200-second limit only once NewSession is sent.
		Start("training");
		Game.SendMessage("NewSession");
		Assert.Equal(200f, Game.GameplayTime);
	}

	[Fact]
	public void HurryUpComesOnceAndTimeRunsOutOnTheGround()
	{
		PlayHearing();
		Run("key t");
		Run("wait 5");
		// Five frames after key t there is still no warning; key y brings it at once.
		Assert.DoesNotContain("HURRY UP!", host.Screen());
		Run("key y");
		Assert.Contains("tfLabel: HURRY UP!", host.Screen());
		Assert.Single(EngineHost.Log.FindAll(line => line == "HURRY UP!"));
		RunUntil(() => recorder.heard.Count > 0);
		// The log still has one HURRY UP! line after the clock ran out, so the warning is not
		// repeated.
		Assert.Single(EngineHost.Log.FindAll(line => line == "HURRY UP!"));
		// On the ground the run ends at once with OnTimeout, with no OnTimeOutWarning first.
		Assert.Equal(new[] { "OnTimeout" }, recorder.heard);
		Assert.Equal(AC2_GameManager.GameOverTypes.Timeout, Game.GameOverType);
		Assert.Equal(AC2_CameraManager.CamStates.happy, CamState);
		// 140 frames after the timeout the ingame page is still shown; 20 frames later the
		// negative reward page replaces it.
		Run("wait 140");
		Assert.Equal(AC2_Interface.IngamePage, Ui.State);
		Run("wait 20");
		Assert.Equal(AC2_Interface.NegRewardPage, Ui.State);
	}

	[Fact]
	public void TimeoutInTheAirWarnsOnceAndWaitsForTheLanding()
	{
		PlayHearing();
		Run("key y");
		RunUntil(() => Game.GameplayTime < 0.3f);
		// key x is pressed with under 0.3 seconds left, so the clock reaches zero before the
		// player is back on the ground.
		Run("key x");
		RunUntil(() => Game.GameplayTime <= 0f);
		Run("wait 3");
		// While airborne only the warning is heard and the run has not ended.
		Assert.Equal(new[] { "OnTimeOutWarning" }, recorder.heard);
		Assert.Equal(AC2_GameManager.GameOverTypes.None, Game.GameOverType);
		RunUntil(() => Kinematics.IsOnGround);
		Run("wait 1");
		Assert.Equal(new[] { "OnTimeOutWarning", "OnTimeout" }, recorder.heard);
	}

	[Fact]
	public void TimeBonusAfterTheClockReachedZeroResumesIt()
	{
		PlayHearing();
		Run("key y");
		RunUntil(() => Game.GameplayTime < 0.3f);
		Run("key x");
		RunUntil(() => Game.GameplayTime <= 0f);
		Game.SendMessage("OnBonusHit", Bonus.BonusTypes.time);
		// The bonus sets the clock to exactly 15. Sixty frames later it is just below 14, which
		// shows the countdown has resumed and the run has not ended.
		Assert.Equal(15f, Game.GameplayTime);
		Run("wait 60");
		Assert.InRange(Game.GameplayTime, 13.7f, 14f);
		Assert.Equal(AC2_GameManager.GameOverTypes.None, Game.GameOverType);
	}

	[Fact]
	public void BonusesScoreAndComeBackOnANewSession()
	{
		GameObject barrel = null;
		PlayHearing(s =>
		{
			// The trigger sits at z = 30 on the player's path. The barrel is linked to it with a
			// 0.5 delay.
			GameObject detonate = SceneBuilder.Trigger("BonusDetonate", new Vector3(0, 1, 30), new Vector3(1, 2, 1));
			Bonus bonus = detonate.AddComponent<Bonus>();
			bonus.bonusType = Bonus.BonusTypes.detonate;
			bonus.bonusGO = SceneBuilder.Child(detonate, "bonusGO", null);
			bonus.bonusGO.AddComponent<Renderer>();
			bonus.barrels = new List<Bonus.barrelData>();
			barrel = SceneBuilder.Box("Barrel", new Vector3(4, 0.5f, 34), Vector3.one, 0);
			barrel.AddComponent<Renderer>();
			ExplosiveBarrel exploding = barrel.AddComponent<ExplosiveBarrel>();
			SceneBuilder.Sounds(exploding);
			exploding.explosionFx = barrel.AddComponent<ParticleSystem>();
			Bonus.barrelData data = new Bonus.barrelData();
			data.barrel = exploding;
			data.delay = 0.5f;
			bonus.barrels.Add(data);
		});
		Run("down up");
		// The score reaches 200 first and later 700; the label shows the 200 and tfScore shows the
		// 700 total.
		RunUntil(() => Game.Score == 200);
		Assert.Contains("tfLabel: 200", Run("wait 1"));
		RunUntil(() => Game.Score == 700);
		Assert.Contains("tfScore: 700", Run("up up"));
		Assert.True(Clock.TimeMultiplier < 0.9f);
		Assert.False(Scene.Bonus.GetComponent<Bonus>().bonusGO.renderer.enabled);
		// Waits up to 300 frames for the barrel to get a rigidbody; ten frames later it must be
		// above y = 1.
		RunUntil(() => barrel.rigidbody != null, 300);
		Run("wait 10");
		Assert.True(barrel.transform.position.y > 1f);
		Run("wait 100");
		Assert.Equal(1f, Clock.TimeMultiplier);

		Game.SendMessage("OnBonusHit", Bonus.BonusTypes.time);
		Assert.Contains("tfLabel: +15''", Run("wait 1"));
		// key 5 comes before NewSession, which must re-enable both the bonus renderer and its
		// collider.
		Run("key 5");
		Game.SendMessage("NewSession");
		Assert.True(Scene.Bonus.GetComponent<Bonus>().bonusGO.renderer.enabled);
		Assert.True(Scene.Bonus.collider.enabled);
	}

	[Fact]
	public void MudCostsHealthAndEmptyHealthEndsTheRunOnTheGround()
	{
		PlayHearing(s =>
		{
			// The mud trigger is 20 wide and 10 long, centred at z = 12, and is on the mud layer.
			GameObject mud = SceneBuilder.Trigger("mud_plane1", new Vector3(0, 0.5f, 12), new Vector3(20, 0.02f, 10));
			mud.layer = SceneBuilder.MudLayer;
		});
		HealthManager health = Find<HealthManager>("Player");
		Run("down up");
		RunUntil(() => health.HealthValue < 100f);
		Run("up up");
		// The first hit costs 10, and the bar scale follows health: 90 / 100 = 0.9.
		Assert.Equal(90f, health.HealthValue);
		Assert.Equal(0.9f, Hud("mcEnergyBar").getChildByName<MovieClip>("mcOrangeBar").scaleX, 3);
		Assert.True(Hud("mcScreenDirt").visible);
		Run("wait 26");
		// A further 26 frames in the mud cost 2 more.
		Assert.Equal(88f, health.HealthValue);

		// Writing the field directly drops health to 5 without going through NotifyHealthChanged.
		health.healthValue = 5f;
		Run("wait 26");
		Assert.Equal("empty", Hud("mcEnergyBar").getChildByName<MovieClip>("mcSoldierStatus").currentLabel);
		RunUntil(() => health.HealthValue <= 0f);
		Run("wait 2");
		Assert.Equal(new[] { "OnEnergyFinished" }, recorder.heard);
		Assert.Equal(AC2_GameManager.GameOverTypes.EnergyOut, Game.GameOverType);
	}

	[Fact]
	public void FallingInThePitRespawnsAtTheCheckpointBehindForFiveSeconds()
	{
		PlayHearing();
		PlayerSounds sounds = Find<PlayerSounds>("Player");
		// Starting at z = 50 puts the pit ahead of the player, with the checkpoint behind it at z
		// = 40.
		Scene.Player.transform.position = new Vector3(0, 0, 50);
		Run("down up");
		RunUntil(() => EngineHost.Log.Contains("RESP TRIGGER"));
		Run("up up");
		float time = Game.GameplayTime;
		Run("wait 5");
		Assert.Contains(sounds.GetComponents<AudioSource>(), source => source.isPlaying && source.clip.name == "fall");
		RunUntil(() => recorder.heard.Contains("OnRespawn"), 200);
		Near(new Vector3(0, 0.5f, 40), Scene.Player.transform.position);
		// The allowed range covers the 5-second penalty plus the time that passed while falling.
		Assert.InRange(Game.GameplayTime, time - 6.5f, time - 5f);
		Assert.Equal(AC2_CameraManager.CamStates.follow, CamState);
		Run("wait 30");
		// Moving past z = 40.5 after the respawn shows that control has come back.
		Run("key up 20");
		Assert.True(Scene.Player.transform.position.z > 40.5f);
		Assert.Equal(0, EngineHost.ErrorCount);
	}

	[Fact]
	public void RespawnWithFiveSecondsOrLessEndsTheRun()
	{
		PlayHearing();
		Run("key y");
		Run("wait 40");
		Game.SendMessage("OnRespawn");
		// With little time left, the penalty clamps the clock at 0 instead of going negative, and
		// the run ends as a timeout.
		Assert.Equal(0f, Game.GameplayTime);
		Assert.Equal(AC2_GameManager.GameOverTypes.Timeout, Game.GameOverType);
	}

	[Fact]
	public void TheLevelEndFinishesTheRunAndTheRewardComesThreeSecondsLater()
	{
		PlayHearing();
		Run("down up");
		RunUntil(() => Scene.Player.transform.position.z >= 57f);
		Run("key x");
		RunUntil(() => recorder.heard.Contains("OnFinished"));
		Run("up up");
		Assert.Equal(AC2_GameManager.GameOverTypes.Finished, Game.GameOverType);
		Run("wait 5");
		Assert.Equal(AC2_CameraManager.CamStates.happy, CamState);
		Assert.True(Find<PlayerAnimations>("Player").isPlayingHappy);
		Run("wait 140");
		// No reward after 145 frames, but it has come by 160.
		Assert.DoesNotContain("GoToReward", recorder.heard);
		Run("wait 15");
		Assert.Contains("GoToReward", recorder.heard);
		Assert.Equal(AC2_Interface.RewardPage, Ui.State);
	}

	[Fact]
	public void TryAgainPutsEverythingBack()
	{
		PlayHearing();
		Run("down up");
		RunUntil(() => Game.Score == 200);
		Run("up up");
		// Costs 30 health, so the check for 100 after try again proves that health was restored.
		Find<HealthManager>("Player").SendMessage("NotifyHealthChanged", -30f);
		Run("key y");
		// key y, then 420 frames, ends the run and brings up the page that holds btTryAgain.
		Run("wait 420");
		Run("click btTryAgain");
		Near(new Vector3(0, 0.5f, 0), Scene.Player.transform.position);
		Assert.Equal(100f, Find<HealthManager>("Player").HealthValue);
		Assert.True(Scene.Bonus.GetComponent<Bonus>().bonusGO.renderer.enabled);
		Assert.Equal(AC2_CameraManager.CamStates.slideshow, CamState);
		Assert.Equal(AC2_GameManager.GameOverTypes.None, Game.GameOverType);
	}

	[Fact]
	public void DeveloperKeysDoWhatTheirLinesSay()
	{
		Play();
		Run("key 2");
		int frames = Time.frameCount;
		float left = Game.GameplayTime;
		Run("wait 5");
		// Stepping advances Time.frameCount by exactly 5, and the clock still runs.
		Assert.Equal(frames + 5, Time.frameCount);
		Assert.True(Game.GameplayTime < left);
		// A second Play restarts the level before the speed keys are tested.
		Play();
		Run("key 1");
		Assert.Equal(0.05f, Clock.TimeMultiplier);
		// The fixed step scales with the multiplier: 0.02 × 0.05 = 0.001.
		Assert.Equal(0.001f, Time.fixedDeltaTime, 5);
		Run("key 2");
		Assert.Equal(1f, Clock.TimeMultiplier);
		Assert.Equal(0.02f, Time.fixedDeltaTime, 5);
		Run("key 3");
		Assert.Equal(2f, Clock.TimeMultiplier);
		Run("key 2");
		Run("key t");
		Assert.Equal(600f, Game.GameplayTime, 1);
		Run("key m");
		// Muting sets a looping source on the main camera's sound manager to volume 0.
		Assert.Contains(Find<AC2_SoundsManager>("MainCamera").GetComponents<AudioSource>(), s => s.loop && s.volume == 0f);
		Run("key f");
		Assert.False(Scene.MainCamera.transform.Find("Rain").GetComponent<ParticleSystem>().isPlaying);
		Run("key g");
		Assert.True(Scene.MainCamera.transform.Find("Rain").GetComponent<ParticleSystem>().isPlaying);
		Run("key h");
		Assert.True(Hud("mcScreenDirt").visible);
		Run("key 4");
		Run("key 7");
		Run("key 5");
		// Keys 4, 7 and 5 together leave the game waiting to start.
		Assert.Equal(AC2_GameManager.GameStates.WaitStart, Game.GameState);
		Run("key n");
		Assert.Equal(AC2_Interface.NegRewardPage, Ui.State);
		Run("key r");
		Assert.Equal(AC2_Interface.RewardPage, Ui.State);
		Assert.Equal(0, EngineHost.ErrorCount);
		Run("key 6");
		// key 6 enters the BalanceEnd state, which is logged, and switches the camera to
		// interpolate.
		Assert.Contains("ON BalanceEnd ENTER", EngineHost.Log);
		Assert.Equal(AC2_CameraManager.CamStates.interpolate, CamState);
	}
}
