using System;
using System.Collections.Generic;
using UnityEngine;
using Xunit;

/// <summary>
/// The player's moves on the example's course, each with the obstacle it needs placed ahead of the
/// start (obstacles face +z, as the course runs).
/// </summary>
public class MovesBasicTests : TestHost
{
	/// <summary>
	/// Keeps the moves' messages the player hears, in order.
	/// </summary>
	class Recorder : MonoBehaviour
	{
		public List<string> heard = new List<string>();

		void OnVault(PlayerSpecialMoves.VaultType type) { heard.Add("OnVault " + type); }
		void OnEndVault() { heard.Add("OnEndVault"); }
		void OnGrab(Obstacle obstacle) { heard.Add("OnGrab " + obstacle.name); }
		void OnEndGrab(bool moveForward) { heard.Add("OnEndGrab"); }
		void OnCrawl(Obstacle obstacle) { heard.Add("OnCrawl " + obstacle.name); }
		void OnEndCrawl(bool moveForward) { heard.Add("OnEndCrawl"); }
		void OnBalance(Obstacle obstacle) { heard.Add("OnBalance " + obstacle.name); }
		void FallFromBalanceBar(int direction) { heard.Add("FallFromBalanceBar " + direction); }
		void OnEndBalance() { heard.Add("OnEndBalance"); }
	}

	Recorder recorder;

	Vector3 Position { get { return Scene.Player.transform.position; } }
	Animation Clips { get { return Scene.Player.GetComponent<PlayerAnimations>().playerAnimation; } }

	/// <summary>
	/// A new game with the recorder on the player and the extra obstacles placed.
	/// </summary>
	void PlayWith(Action<SceneBuilder> obstacles)
	{
		Play(s =>
		{
			recorder = s.Player.AddComponent<Recorder>();
			obstacles(s);
		});
	}

	/// <summary>
	/// Runs frames until the condition holds, at most the given number.
	/// </summary>
	void Until(Func<bool> condition, int frames = 300)
	{
		for (int i = 0; i < frames && !condition(); i++) Run("wait 1");
		Assert.True(condition(), "not reached by frame " + EngineHost.FrameCount);
	}

	static GameObject Placed(GameObject go, Obstacle obstacle, bool isGrab, PlayerSpecialMoves.VaultType vaults)
	{
		obstacle.IsGrab = isGrab;
		obstacle.validVaults = vaults;
		return go;
	}

	static GameObject Solid(string name, Vector3 center, Vector3 size, bool isGrab, PlayerSpecialMoves.VaultType vaults = PlayerSpecialMoves.VaultType.None)
	{
		GameObject go = SceneBuilder.Box(name, center, size, 0);
		return Placed(go, go.AddComponent<Obstacle>(), isGrab, vaults);
	}

	/// <summary>
	/// A 3-high block the player starts on, its front edge at z 6.
	/// </summary>
	static void Tower(SceneBuilder s)
	{
		SceneBuilder.Box("Tower", new Vector3(0, 1.5f, 1), new Vector3(4, 3, 10), SceneBuilder.GroundLayer);
		s.RespawnPoints.transform.GetChild(0).position = new Vector3(0, 3, 0);
	}

	static void BalanceBeam(SceneBuilder s)
	{
		GameObject bar = SceneBuilder.Trigger("Beam", new Vector3(0, 0.5f, 25), new Vector3(1, 1, 6));
		bar.AddComponent<Obstacle>();
		bar.AddComponent<BalanceBar>();
	}

	/// <summary>
	/// Runs at the beam and jumps so as to land on it.
	/// </summary>
	void JumpOnTheBeam()
	{
		Run("down up");
		Until(() => Position.z > 15);
		Run("key x");
		Until(() => Kinematics.IsBalancing);
		Run("up up");
	}

	[Fact]
	public void ArrowsRunToTopSpeedAndTurnAndReleasingStopsOnTheGround()
	{
		Play();
		Run("down up");
		Run("wait 10");
		Assert.InRange(Kinematics.Velocity.z, 1.5f, 2.5f);
		Run("wait 50");
		Assert.Equal(10f, Kinematics.Velocity.z, 2);
		Assert.Equal(Vector3.forward, Scene.Player.transform.forward);

		Run("up up");
		Run("down right");
		Run("wait 25");
		Assert.InRange(Scene.Player.transform.forward.x, 0.6f, 0.8f);
		Assert.True(Position.x > 1);
		Run("wait 25");
		Assert.InRange(Scene.Player.transform.forward.x, 0.99f, 1f);
		Assert.Equal(10f, Kinematics.Velocity.magnitude, 1);

		Run("up right");
		Vector3 stop = Position;
		Run("wait 20");
		Assert.True(Vector3.Distance(stop, Position) < 0.25f);
		Assert.True(Kinematics.IsOnGround);
		Assert.Equal(0, EngineHost.ErrorCount);
	}

	[Fact]
	public void XJumpsJustAfterAnEdgeAndJustBeforeLandingAndALongFallRolls()
	{
		PlayWith(Tower);
		Run("wait 100");
		Run("down up");
		Until(() => !Kinematics.IsOnGround && Position.z > 6);
		Run("wait 2");
		Run("key x");
		Until(() => Position.y > 3.5f, 10);
		Until(() => Kinematics.IsOnGround);
		Assert.InRange(Position.y, 0f, 0.15f);
		Assert.True(Clips.IsPlaying("RollToRun"));

		Run("wait 30");
		Run("key x");
		Until(() => Kinematics.Velocity.y < 0 && Position.y < 0.5f);
		Run("key x");
		Until(() => Kinematics.IsOnGround, 5);
		Run("wait 3");
		Assert.False(Kinematics.IsOnGround);
		Until(() => Position.y > 1);
		Until(() => Kinematics.IsOnGround);
		Assert.InRange(Position.y, 0f, 0.15f);
		Assert.Equal(0, EngineHost.ErrorCount);
	}

	[Fact]
	public void JumpWindowsCloseAndALandingWithoutDirectionsIsNoRoll()
	{
		PlayWith(Tower);
		Run("wait 100");
		Run("down up");
		Until(() => !Kinematics.IsOnGround && Position.z > 6);
		Run("up up");
		Run("wait 6");
		Run("key x");
		Run("wait 2");
		Assert.True(Kinematics.Velocity.y < -1.5f);
		Until(() => Kinematics.IsOnGround);
		Assert.True(Clips.IsPlaying("LandToRun"));
		Run("wait 20");
		Assert.True(Position.y < 0.15f);

		Run("wait 50");
		Run("key x");
		Until(() => Kinematics.Velocity.y < 0);
		Run("key x");
		Until(() => Kinematics.IsOnGround);
		Run("wait 20");
		Assert.True(Position.y < 0.15f);
		Assert.Equal(0, EngineHost.ErrorCount);
	}
}
