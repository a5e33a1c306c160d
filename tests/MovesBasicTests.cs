/*
 * Checks the player's moves by building short courses with SceneBuilder, driving the keyboard
 * through Run, and reading Kinematics, the player's position and the playing animation clips frame
 * by frame. PlayWith puts a Recorder on the player before the extra obstacles are placed, so each
 * test can compare the moves' messages, in order, with what it expects. Until steps one frame at a
 * time and fails with the frame count if its condition is not met within the limit. Solid, Wire,
 * Tower and BalanceBeam place obstacles at fixed coordinates, which the tests' z thresholds depend
 * on.
 */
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
		/// <summary>
		/// Reset with each PlayWith, since a new Recorder is added to the new player.
		/// </summary>
		public List<string> heard = new List<string>();

		/// <summary>
		/// These methods are called by message name, so a renamed method or a changed parameter
		/// list would leave its message unrecorded.
		/// </summary>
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
			// Added during scene building, so the recorder hears messages from the first frame.
			recorder = s.Player.AddComponent<Recorder>();
			obstacles(s);
		});
	}

	/// <summary>
	/// Runs frames until the condition holds, at most the given number.
	/// </summary>
	void Until(Func<bool> condition, int frames = 300)
	{
		// The loop stops as soon as the condition holds. The assertion after it checks again, so
		// reaching the limit fails with the current frame number.
		for (int i = 0; i < frames && !condition(); i++) Run("wait 1");
		Assert.True(condition(), "not reached by frame " + EngineHost.FrameCount);
	}

	static GameObject Solid(string name, Vector3 center, Vector3 size, bool isGrab, PlayerSpecialMoves.VaultType vaults = PlayerSpecialMoves.VaultType.None)
	{
		// Uses layer 0, unlike Tower's SceneBuilder.GroundLayer.
		GameObject go = SceneBuilder.Box(name, center, size, 0);
		Obstacle obstacle = go.AddComponent<Obstacle>();
		// IsGrab makes the block grabbable. validVaults is a set of flags naming the vaults
		// allowed over it.
		obstacle.IsGrab = isGrab;
		obstacle.validVaults = vaults;
		return go;
	}

	/// <summary>
	/// Barbed wire over z 12..18 with its cover, the solid JumpCollision, at y 1..2 over z 13..17.
	/// </summary>
	static GameObject Wire(SceneBuilder s)
	{
		GameObject wire = SceneBuilder.Trigger("Wire", new Vector3(0, 1, 15), new Vector3(4, 2, 6));
		wire.AddComponent<Obstacle>();
		wire.AddComponent<Barbedwire>();
		GameObject cover = SceneBuilder.Child(wire, "JumpCollision", null);
		// The collider's size is local to the child, which is then moved to y 1.5. That covers y 1
		// to 2 over the middle 4 units of the wire.
		cover.AddComponent<BoxCollider>().size = new Vector3(4, 1, 4);
		cover.transform.position = new Vector3(0, 1.5f, 15);
		return cover;
	}

	/// <summary>
	/// A 3-high block the player starts on, its front edge at z 6.
	/// </summary>
	static void Tower(SceneBuilder s)
	{
		// The box is 3 high centered at y 1.5, so its top is at 3. It is 10 deep centered at z 1,
		// so it spans z -4 to 6.
		SceneBuilder.Box("Tower", new Vector3(0, 1.5f, 1), new Vector3(4, 3, 10), SceneBuilder.GroundLayer);
		// The first respawn point is moved onto the tower's top, so the game starts there.
		s.RespawnPoints.transform.GetChild(0).position = new Vector3(0, 3, 0);
	}

	static void BalanceBeam(SceneBuilder s)
	{
		// A trigger 1 high and 6 deep around z 25, so the beam spans y 0 to 1 and z 22 to 28.
		GameObject bar = SceneBuilder.Trigger("Beam", new Vector3(0, 0.5f, 25), new Vector3(1, 1, 6));
		bar.AddComponent<Obstacle>();
		bar.AddComponent<BalanceBar>();
	}

	[Fact]
	public void ArrowsRunToTopSpeedAndTurnAndReleasingStopsOnTheGround()
	{
		Play();
		Run("down up");
		Run("wait 10");
		// Speed builds up over time: about 2 after 10 frames, and the full 10 by 60 frames.
		Assert.InRange(Kinematics.Velocity.z, 1.5f, 2.5f);
		Run("wait 50");
		Assert.Equal(10f, Kinematics.Velocity.z, 2);
		Assert.Equal(Vector3.forward, Scene.Player.transform.forward);

		Run("up up");
		// Turning right from a standstill: the facing swings round over about 50 frames while the
		// player moves off to +x.
		Run("down right");
		Run("wait 25");
		Assert.InRange(Scene.Player.transform.forward.x, 0.6f, 0.8f);
		Assert.True(Position.x > 1);
		Run("wait 25");
		Assert.InRange(Scene.Player.transform.forward.x, 0.99f, 1f);
		Assert.Equal(10f, Kinematics.Velocity.magnitude, 1);

		// Releasing the arrow must stop the player within 0.25 over 20 frames, on the ground.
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
		// Running off the tower's edge at z 6, the player is in the air but has not jumped.
		Until(() => !Kinematics.IsOnGround && Position.z > 6);
		Run("wait 2");
		// X two frames after leaving the edge still jumps: the player rises above 3.5, over the
		// tower top at 3.
		Run("key x");
		Until(() => Position.y > 3.5f, 10);
		Until(() => Kinematics.IsOnGround);
		Assert.InRange(Position.y, 0f, 0.15f);
		// A fall from the tower's height with the arrow held lands in the RollToRun clip.
		Assert.True(Clips.IsPlaying("RollToRun"));

		Run("wait 30");
		Run("key x");
		Until(() => Kinematics.Velocity.y < 0 && Position.y < 0.5f);
		// X pressed while falling low, below y 0.5, is kept and jumps again within a few frames of
		// landing.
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
		// Six frames after leaving the edge is too late. The X that follows gives no jump, and the
		// player is already falling faster than 1.5.
		Run("wait 6");
		Run("key x");
		Run("wait 2");
		Assert.True(Kinematics.Velocity.y < -1.5f);
		Until(() => Kinematics.IsOnGround);
		// Landing with no arrow held plays LandToRun, not the roll.
		Assert.True(Clips.IsPlaying("LandToRun"));
		Run("wait 20");
		Assert.True(Position.y < 0.15f);

		Run("wait 50");
		// X is pressed again as soon as this jump starts to fall, which is too early. The player
		// must stay down after landing.
		Run("key x");
		Until(() => Kinematics.Velocity.y < 0);
		Run("key x");
		Until(() => Kinematics.IsOnGround);
		Run("wait 20");
		Assert.True(Position.y < 0.15f);
		Assert.Equal(0, EngineHost.ErrorCount);
	}

	[Fact]
	public void ReleasingTheArrowsInTheAirKeepsTheRunUntilLanding()
	{
		Play();
		Run("down up");
		Run("wait 60");
		Run("key x");
		Run("wait 2");
		// The arrow is released two frames into the jump.
		Run("up up");
		Run("wait 20");
		Assert.False(Kinematics.IsOnGround);
		// The forward speed of 10 is kept in the air, and the stop comes only after landing.
		Assert.Equal(10f, Kinematics.Velocity.z, 1);
		Until(() => Kinematics.IsOnGround);
		Run("wait 30");
		Vector3 stop = Position;
		Run("wait 10");
		Assert.True(Vector3.Distance(stop, Position) < 0.05f);
	}

	[Fact]
	public void XAtALowHurdleVaultsOverIt()
	{
		GameObject hurdle = null;
		PlayWith(s =>
		{
			// The hurdle spans z 11.75 to 12.25 and is 1 high, and it allows both the short and
			// the long vault.
			hurdle = Solid("Hurdle", new Vector3(0, 0.5f, 12), new Vector3(4, 1, 0.5f), false, PlayerSpecialMoves.VaultType.Vault1 | PlayerSpecialMoves.VaultType.VaultLong1);
			// A round post beyond it (a character controller is the stand-ins' capsule collider).
			SceneBuilder.Object("Post", null, new Vector3(0, 1, 14.5f)).AddComponent<CharacterController>();
		});
		Run("down up");
		Until(() => Position.z > 9.5f);
		// X 2.5 units before the hurdle picks Vault1, since the hurdle is only 0.5 deep.
		Run("key x");
		Assert.Equal(new[] { "OnVault Vault1" }, recorder.heard);
		Assert.True(Kinematics.IsVaulting);
		// During the vault the hurdle's collider becomes a trigger so the player passes through.
		// It is solid again once the vault ends.
		Assert.True(hurdle.GetComponent<BoxCollider>().isTrigger);

		Until(() => !Kinematics.IsVaulting, 40);
		Assert.Equal(new[] { "OnVault Vault1", "OnEndVault" }, recorder.heard);
		Assert.True(Position.z > 12.5f);
		Assert.True(Kinematics.IsOnGround);
		Assert.False(hurdle.GetComponent<BoxCollider>().isTrigger);

		// With the hurdle behind and only the post ahead, X jumps instead of vaulting again.
		Until(() => Position.z > 12.8f, 20);
		// The post has no Obstacle, so X now jumps and no new vault message is heard.
		Run("key x");
		Assert.Equal(new[] { "OnVault Vault1", "OnEndVault" }, recorder.heard);
		Until(() => !Kinematics.IsOnGround, 3);
		Assert.Equal(0, EngineHost.ErrorCount);
	}

	[Fact]
	public void AHurdleVaultsByItsDepthAndATallOneIsJumpedAt()
	{
		PlayWith(s =>
		{
			// This block is 4 deep, spanning z 12 to 16, so X before it picks VaultLong1.
			Solid("Long", new Vector3(0, 0.5f, 14), new Vector3(4, 1, 4), false, PlayerSpecialMoves.VaultType.Vault1 | PlayerSpecialMoves.VaultType.VaultLong1);
			Solid("Tall", new Vector3(0, 0.75f, 30), new Vector3(4, 1.5f, 0.5f), false, PlayerSpecialMoves.VaultType.Vault1);
		});
		Run("down up");
		Until(() => Position.z > 10.5f);
		Run("key x");
		Until(() => Position.z > 27.5f);
		Assert.Equal(new[] { "OnVault VaultLong1", "OnEndVault" }, recorder.heard);
		// Tall is 1.5 high and its front face is at z 29.75. X there jumps instead of vaulting,
		// and the player must still be short of the front face after landing.
		Run("key x");
		Until(() => !Kinematics.IsOnGround, 3);
		Until(() => Kinematics.IsOnGround);
		Assert.Equal(2, recorder.heard.Count);
		Assert.True(Position.z < 29.75f);

		// A box 2 high under a parent scaled to half height is a 1-high hurdle, vaulted as such.
		PlayWith(s =>
		{
			// The child is parented while the group is unscaled, so its localScale stays 1.
			// Scaling the group afterwards halves the child's world height, 2 × 0.5 = 1, and moves
			// its center from y 1 to 0.5.
			GameObject group = SceneBuilder.Object("Hurdles", null, new Vector3(0, 0, 12));
			Solid("Scaled", new Vector3(0, 1, 12), new Vector3(4, 2, 0.5f), false, PlayerSpecialMoves.VaultType.Vault1).transform.parent = group.transform;
			group.transform.localScale = new Vector3(1, 0.5f, 1);
		});
		Run("down up");
		Until(() => Position.z > 9.5f);
		Run("key x");
		Assert.Equal(new[] { "OnVault Vault1" }, recorder.heard);
	}

	[Fact]
	public void JumpingAtAHighWallGrabsItsEdgeAndPumpingXPullsUpOnTop()
	{
		// A wall 2.5 high spanning z 12 to 15, with IsGrab set.
		PlayWith(s => Solid("Wall", new Vector3(0, 1.25f, 13.5f), new Vector3(4, 2.5f, 3), true));
		Run("down up");
		Until(() => Position.z > 9.5f);
		Run("key x");
		Until(() => Kinematics.IsGrabbing, 30);
		Run("up up");
		Assert.Equal(new[] { "OnGrab Wall" }, recorder.heard);
		// While hanging, the player is held at y 0.45 to 0.5, well below the wall's top at 2.5.
		Assert.InRange(Position.y, 0.45f, 0.5f);

		// 80 idle frames must not make the player let go.
		Run("wait 80");
		Assert.True(Kinematics.IsGrabbing);
		// Up to 12 presses of X, 5 frames apart, until the climb starts.
		for (int i = 0; i < 12 && Kinematics.IsGrabbing; i++)
		{
			Run("key x");
			Run("wait 5");
		}
		Until(() => !Kinematics.IsGrabbing, 60);
		Assert.Equal(new[] { "OnGrab Wall", "OnEndGrab" }, recorder.heard);
		Run("wait 20");
		Assert.True(Kinematics.IsOnGround);
		// After climbing, the player stands on the wall's top, 2.5 high, within its depth.
		Assert.InRange(Position.y, 2.5f, 2.6f);
		Assert.InRange(Position.z, 12.5f, 15f);
		Assert.Equal(0, EngineHost.ErrorCount);
	}

	[Fact]
	public void WalkingIntoAWallGrabsNothingUntilAJump()
	{
		// This wall's front face is at z 12. The player runs into it and stops there.
		PlayWith(s => Solid("Wall", new Vector3(0, 1, 13.5f), new Vector3(4, 2, 3), true));
		Run("down up");
		Until(() => Position.z > 11.4f);
		// Pressing against the wall for 20 frames must grab nothing.
		Run("wait 20");
		Assert.Empty(recorder.heard);
		Assert.True(Kinematics.IsOnGround);
		Run("up up");
		// A jump with no arrow held is enough to grab.
		Run("key x");
		Until(() => Kinematics.IsGrabbing, 20);
		Assert.Equal(new[] { "OnGrab Wall" }, recorder.heard);
	}

	[Fact]
	public void BarbedWireCrawlsOnAlternatingArrowsAndEndsWhenLeavingIt()
	{
		GameObject cover = null;
		PlayWith(s => cover = Wire(s));
		Run("down up");
		Until(() => Kinematics.IsCrawling);
		Run("up up");
		Assert.Equal(new[] { "OnCrawl Wire" }, recorder.heard);
		// The crawl starts simply by running into the wire, with no key press. The cover is
		// switched off while it lasts.
		Assert.False(cover.active);
		Run("wait 60");
		float z = Position.z;
		Run("wait 20");
		// With no alternating input the crawl does not move, so z is unchanged to 3 decimals over
		// 20 frames.
		Assert.Equal(z, Position.z, 3);

		// Left and right are pressed alternately, 3 frames apart. The loop is capped at 80
		// presses.
		for (int i = 0; i < 80 && Kinematics.IsCrawling; i++)
		{
			Run(i % 2 == 0 ? "key left" : "key right");
			Run("wait 3");
		}
		Assert.Equal(new[] { "OnCrawl Wire", "OnEndCrawl" }, recorder.heard);
		// The crawl ends past the wire's back at z 18, and the cover is active again.
		Assert.True(Position.z > 18.5f);
		Assert.True(cover.active);
		Run("wait 30");
		// After the crawl the player still moves on to z 20.5 to 21.5 within 30 frames.
		Assert.InRange(Position.z, 20.5f, 21.5f);
		Assert.Equal(0, EngineHost.ErrorCount);
	}

	[Fact]
	public void JumpingIntoTheWireCrawlsOnlyOnceLanded()
	{
		PlayWith(s => Wire(s));
		Run("down up");
		Until(() => Position.z > 10.5f);
		Run("key x");
		Until(() => Position.z > 11.6f);
		// The player jumps toward the wire and is still in the air at z 11.6.
		Assert.False(Kinematics.IsOnGround);
		Until(() => Kinematics.IsOnGround);
		Assert.True(Position.y < 0.15f);
		Assert.True(Kinematics.IsCrawling);
		Assert.Equal(new[] { "OnCrawl Wire" }, recorder.heard);
		// The crawl begins only on landing, just inside the wire's front at z 12.
		Assert.InRange(Position.z, 12f, 12.5f);
	}

	[Fact]
	public void LandingOnTheBalanceBarBalancesWithTheArrowsUntilItsEnd()
	{
		GameObject crate = null;
		PlayWith(s =>
		{
			BalanceBeam(s);
			// A small kinematic box at z 27, inside the beam's trigger. It is later moved out to
			// check that leaving the trigger ends nothing.
			crate = SceneBuilder.Box("Crate", new Vector3(0, 0.2f, 27), Vector3.one * 0.3f, 0);
			crate.AddComponent<Rigidbody>().isKinematic = true;
		});
		Run("down up");
		Until(() => Position.z > 15);
		Run("key x");
		Until(() => Kinematics.IsBalancing);
		Run("up up");
		Assert.Equal(new[] { "OnBalance Beam" }, recorder.heard);
		Assert.Equal(0.5f, Position.y, 3);
		Assert.Contains("KEEP YOUR BALANCE", host.Screen());
		// A crate leaving the bar's box neither ends the bar's camera nor throws.
		Until(() => CamState == AC2_CameraManager.CamStates.obstacleCamera);
		crate.transform.position += Vector3.right * 5;
		Run("wait 1");
		Assert.Equal(AC2_CameraManager.CamStates.obstacleCamera, CamState);
		Assert.Contains("KEEP YOUR BALANCE", host.Screen());
		Assert.Equal(0, EngineHost.ErrorCount);

		// Each step presses the key opposite to the side mcBalanceArrow leans to, for at most 300
		// steps, until the beam ends.
		for (int i = 0; i < 300 && Kinematics.IsBalancing; i++)
			Run(Ui.mcBalanceArrow.x > 0 ? "key left" : "key right");
		Assert.Equal(new[] { "OnBalance Beam", "OnEndBalance" }, recorder.heard);
		// Balancing ends just past the beam's end at z 28, centered at x 0.
		Assert.InRange(Position.z, 28.4f, 29f);
		Assert.Equal(0f, Position.x, 3);
		Assert.DoesNotContain("KEEP YOUR BALANCE", host.Screen());
		Until(() => Kinematics.IsOnGround && Position.y < 0.15f);
		Assert.Equal(0, EngineHost.ErrorCount);
	}

	[Fact]
	public void WithoutCorrectionTheBalanceTipsOverAndAKeyHeldOnMountingIsIgnored()
	{
		PlayWith(BalanceBeam);
		Run("down up");
		Until(() => Position.z > 21.2f);
		// Left is held as the player mounts. The fall that follows still goes to direction 1 and
		// lands at x above 1, so the held key was ignored.
		Run("down left");
		Until(() => Kinematics.IsBalancing, 10);
		Run("up up");
		Until(() => !Kinematics.IsBalancing, 150);
		Assert.Equal(new[] { "OnBalance Beam", "FallFromBalanceBar 1" }, recorder.heard);
		Run("up left");
		Until(() => Kinematics.IsOnGround && Position.y < 0.15f);
		Assert.True(Position.x > 1);
		Assert.DoesNotContain("KEEP YOUR BALANCE", host.Screen());

		// Quitting while on the beam, the new game runs as usual with no balance left over.
		PlayWith(BalanceBeam);
		Run("down up");
		Until(() => Kinematics.IsBalancing);
		Run("up up");
		// Quitting while balancing must leave no balance state behind: in the new game the player
		// runs forward past z 3.
		QuitAndPlayAgain();
		Run("key up 50");
		Assert.True(Position.z > 3, Position.ToString());
		Assert.Equal(0, EngineHost.ErrorCount);
	}
}
