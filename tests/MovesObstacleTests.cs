/*
 * Runs each obstacle move end to end. Every test builds its obstacle into the level through Play,
 * which also puts a Recorder on the player, then drives input with Run and checks position, state
 * flags, camera state and how often each message was recorded. Until and Alternate repeat a
 * command until a condition holds or a step limit runs out, and JumpInto chains a run-up, a jump
 * and a held forward key until the move begins. The handle, attach, ladderStart and zipline fields
 * are set while a level is built and read by the assertions afterwards, so they refer to the most
 * recent Play; some tests call Play more than once.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Xunit;

/// <summary>
/// The obstacle moves: each test adds the obstacle to the example's level as a real level would
/// set it up, presses what a player would and checks where the player ends up and what was sent.
/// </summary>
public class MovesObstacleTests : TestHost
{
	// Notes the messages that reach the player, broadcasts from the level root included.
	class Recorder : MonoBehaviour
	{
		/// <summary>
		/// Every message is appended, so a message arriving twice shows up as a count of 2 in
		/// Heard.
		/// </summary>
		public List<string> heard = new List<string>();
		void OnStopClimbing() { heard.Add("OnStopClimbing"); }
		void OnFinished() { heard.Add("OnFinished"); }
		void ArmEnergyEnded() { heard.Add("ArmEnergyEnded"); }
		void OnFinishZipline() { heard.Add("OnFinishZipline"); }
		void FallFromBalanceBar() { heard.Add("FallFromBalanceBar"); }
		void OnFinishGrabRope() { heard.Add("OnFinishGrabRope"); }
		void OnStartLiana() { heard.Add("OnStartLiana"); }
		void OnFinishLiana() { heard.Add("OnFinishLiana"); }
		void OnSlideTrigger() { heard.Add("OnSlideTrigger"); }
		void OnSlidingBorderHit() { heard.Add("OnSlidingBorderHit"); }
		void OnSlideObstacleHit() { heard.Add("OnSlideObstacleHit"); }
	}

	/// <summary>
	/// Filled in by the builders inside Play's callback and read only after Play returns.
	/// </summary>
	Transform handle, attach, ladderStart;
	Zipline zipline;

	/// <summary>
	/// Hides the base Play so every level built here puts a Recorder on the player before the
	/// obstacle's own setup runs.
	/// </summary>
	void Play(Action<SceneBuilder> obstacle)
	{
		base.Play(s =>
		{
			s.Player.AddComponent<Recorder>();
			obstacle(s);
		});
	}

	int Heard(string message)
	{
		// Counts exact matches among the recorded messages; for example, two OnSlideTrigger
		// entries give 2. It reads the Recorder that Play added, so it is only valid after Play.
		return Scene.Player.GetComponent<Recorder>().heard.FindAll(m => m == message).Count;
	}

	/// <summary>
	/// Read from the Kinematics object's transform, not from Scene.Player.
	/// </summary>
	Vector3 Position { get { return Kinematics.transform.position; } }

	void Until(Func<bool> done, string command = "wait 1", int limit = 700)
	{
		// done is checked before each command, so nothing runs if it already holds; with the
		// defaults this is at most 700 single waits.
		for (int i = 0; i < limit && !done(); i++) Run(command);
		// Fails the test when the limit runs out first, so a move that never starts or ends fails
		// here and not at a later assertion.
		Assert.True(done());
	}

	// Runs up to z 5 at full speed and jumps, still pressing forward, until the move starts.
	void JumpInto(Func<bool> started)
	{
		// Forward is pressed here and only released by "up up" after the move has started, so it
		// stays held through the jump.
		Run("down up");
		Until(() => Position.z >= 5);
		Run("key x");
		Until(started);
		Run("up up");
	}

	void Alternate(Func<bool> done, int limit)
	{
		// Even steps press left and odd steps right, starting with left. Unlike Until, reaching
		// the limit is not asserted, so callers check the outcome themselves.
		for (int i = 0; i < limit && !done(); i++) Run(i % 2 == 0 ? "key left" : "key right");
	}

	// A trigger over the course at z that tells owner when the player enters it.
	static void ChildTrigger(GameObject owner, string name, float z)
	{
		// The box is 4 wide, 2 high and 1 deep, centred at y 3.5, so it spans y 2.5 to 4.5 over
		// the running line.
		GameObject trigger = SceneBuilder.Trigger(name, new Vector3(0, 3.5f, z), new Vector3(4, 2, 1));
		trigger.transform.parent = owner.transform;
		// Messages go to owner rather than to the trigger, so an obstacle made of several child
		// triggers receives them all.
		trigger.AddComponent<SimpleTrigger>().sendMsgTo = owner;
	}

	static Transform Part(GameObject parent, string name, Vector3 position)
	{
		Transform part = SceneBuilder.Child(parent, name, null).transform;
		// Setting position uses world coordinates, so the given point is absolute whatever the
		// parent's own placement or rotation.
		part.position = position;
		return part;
	}

	[Fact]
	public void FlagPoleClimbsOnXPressesAndItsEndFinishesTheLevel()
	{
		Play(s =>
		{
			// The pole is centred at y 4 with height 8, so it spans y 0 to 8 at z 10; the end
			// trigger sits near its top, at y 7.
			GameObject pole = SceneBuilder.Trigger("FlagPole", new Vector3(0, 4, 10), new Vector3(1, 8, 1));
			pole.AddComponent<Obstacle>();
			pole.AddComponent<FlagPole>();
			SceneBuilder.Trigger("FlagPoleEnd", new Vector3(0, 7, 10), new Vector3(1, 1, 1)).AddComponent<FlagPoleEnd>();
		});
		Run("down up");
		Until(() => Kinematics.IsClimbing);
		Run("up up");
		Run("wait 40");
		// After the snap the player stands at ground level at z 9.75, just in front of the pole at
		// z 10.
		Near(new Vector3(0, 0, 9.75f), Position, 0.01f);
		Assert.Equal(AC2_CameraManager.CamStates.obstacleCamera, CamState);

		// Climbing only lasts while X is pumped; without it the player slips back down.
		for (int i = 0; i < 20; i++) Run("key x 2");
		// Twenty double presses must lift the player to between 1 and 2.
		float height = Position.y;
		Assert.InRange(height, 1f, 2f);
		Run("wait 150");
		Assert.True(Position.y < height - 0.5f);

		// Pumping resumes until the first OnStopClimbing, for at most 100 rounds.
		Until(() => Heard("OnStopClimbing") == 1, "key x 2", 100);
		height = Position.y;
		Assert.InRange(height, 4.4f, 4.6f);
		Run("wait 30");
		// Exact equality: once the climb stops, the height must not change at all.
		Assert.Equal(height, Position.y);
		Assert.Equal(1, Heard("OnFinished"));
		Assert.Equal(AC2_GameManager.GameOverTypes.Finished, Game.GameOverType);
		Assert.Equal(PlayerAnimations.AnimState.HappySad, Kinematics.GetComponent<PlayerAnimations>().FSMState);
		Assert.Equal(AC2_CameraManager.CamStates.happy, CamState);
		Assert.Equal(0, EngineHost.ErrorCount);
	}

	// Overhead bars from z 19 to 29 facing the runner; with a ledge the player starts 2 up and runs
	// off it into them.
	void Ladder(SceneBuilder s, bool ledge)
	{
		if (ledge)
		{
			// The box is centred at y 1 and 2 high, so its top is at y 2 and it spans z -5 to 15;
			// respawn point 0 is raised to y 2 so the player starts on top of it.
			SceneBuilder.Box("Ledge", new Vector3(0, 1, 5), new Vector3(20, 2, 20), SceneBuilder.GroundLayer);
			s.RespawnPoints.transform.GetChild(0).position = new Vector3(0, 2, 0);
		}
		// The trigger spans z 19 to 29 and y 1 to 7; the 180 degree turn about y makes it face -z,
		// back toward a runner coming along +z.
		GameObject ladder = SceneBuilder.Trigger("LadderStair", new Vector3(0, 4, 24), new Vector3(4, 6, 10));
		ladder.transform.rotation = Quaternion.Euler(0, 180, 0);
		ladder.AddComponent<Obstacle>();
		// The start point at z 19.5 lies just inside the trigger's near edge.
		ladderStart = Part(ladder, "start", new Vector3(0, 2.5f, 19.5f));
		ladder.AddComponent<LadderStair>().startPosition = ladderStart;
	}

	[Fact]
	public void LadderMovesOnAlternatePressesUntilTheArmsTireAndThePlayerDrops()
	{
		GameObject crate = null;
		Play(s =>
		{
			Ladder(s, true);
			// The crate at x 1.8 lies inside the ladder box's x range of -2 to 2; being kinematic,
			// it stays put until the test moves it.
			crate = SceneBuilder.Box("Crate", new Vector3(1.8f, 6, 27), Vector3.one * 0.5f, 0);
			crate.AddComponent<Rigidbody>().isKinematic = true;
		});
		Run("down up");
		Until(() => Kinematics.IsLadding);
		Run("up up");
		// The player snaps exactly to the start point and stays there without input.
		Assert.Equal(ladderStart.position, Position);
		Run("wait 20");
		Assert.Equal(ladderStart.position, Position);
		// A crate leaving the ladder's box neither ends the ladder's camera nor throws.
		crate.transform.position += Vector3.right * 5;
		Run("wait 1");
		Assert.Equal(AC2_CameraManager.CamStates.obstacleCamera, CamState);
		Assert.Equal(0, EngineHost.ErrorCount);

		for (int i = 0; i < 20; i++)
		{
			Run("key left");
			Run("key right");
		}
		// Twenty left and right pairs must carry the player more than 1.5 along z at an unchanged
		// height and leave the arm energy between 0.1 and 0.6.
		Assert.True(Position.z > ladderStart.position.z + 1.5f);
		Assert.Equal(ladderStart.position.y, Position.y);
		float energy = Kinematics.GetComponent<ArmEnergyController>().EnergyValue;
		Assert.InRange(energy, 0.1f, 0.6f);

		// With no further input the ladder ends on its own, and ArmEnergyEnded must be the cause.
		Until(() => !Kinematics.IsLadding);
		Assert.Equal(1, Heard("ArmEnergyEnded"));
		Until(() => Kinematics.IsOnGround);
		Assert.InRange(Position.y, 0f, 0.1f);
		Assert.Equal(AC2_CameraManager.CamStates.follow, CamState);
		Assert.Equal(0, EngineHost.ErrorCount);
	}

	[Fact]
	public void LadderIsTakenOnlyFromTheAirAndLetsGoAtItsFarEnd()
	{
		// Without the ledge the runner stays on the ground and passes under the bars; reaching z
		// 30 without ladding shows the ladder is not taken from the ground.
		Play(s => Ladder(s, false));
		Run("down up");
		Until(() => Kinematics.IsLadding || Position.z > 30);
		Assert.False(Kinematics.IsLadding);

		Play(s =>
		{
			Ladder(s, true);
			// With this arm energy speed, the far end is reached before ArmEnergyEnded, as the
			// zero count below checks.
			s.Player.GetComponent<ArmEnergyController>().speed = 0.05f;
		});
		Run("down up");
		Until(() => Kinematics.IsLadding);
		Run("up up");
		// Alternates for up to 300 presses until the end animation, which must come between z 29.4
		// and 29.7, near the box's far edge at 29.
		Alternate(() => Kinematics.GetComponent<PlayerAnimations>().FSMState == PlayerAnimations.AnimState.LadderStairEnd, 300);
		Assert.InRange(Position.z, 29.4f, 29.7f);
		Until(() => Kinematics.IsOnGround);
		Assert.InRange(Position.y, 0f, 0.1f);
		Assert.Equal(0, Heard("ArmEnergyEnded"));

		// Quitting while on the ladder, the new game runs as usual.
		Play(s => Ladder(s, true));
		Run("down up");
		Until(() => Kinematics.IsLadding);
		Run("up up");
		QuitAndPlayAgain();
		// Fifty forward presses in the new game must carry the player past z 3.
		Run("key up 50");
		Assert.True(Position.z > 3, Position.ToString());
		Assert.Equal(0, EngineHost.ErrorCount);
	}

	void BuildZipline(SceneBuilder s)
	{
		// The line runs from z 10 to z 35 at y 2.5, and the handle starts at its start point.
		GameObject zip = SceneBuilder.Object("Zipline", null, new Vector3(0, 2.5f, 10));
		zipline = zip.AddComponent<Zipline>();
		zipline.startTr = Part(zip, "from", zip.transform.position);
		zipline.endTr = Part(zip, "to", new Vector3(0, 2.5f, 35));
		zipline.handleTr = handle = Part(zip, "handle", zip.transform.position);
		zipline.sparkles = Part(zip, "sparkles", zip.transform.position).gameObject.AddComponent<ParticleSystem>();
		zipline.flames = Part(zip, "flames", zip.transform.position).gameObject.AddComponent<ParticleSystem>();
		zipline.handlerSource = zip.AddComponent<AudioSource>();
		SceneBuilder.Sounds(zipline);
		// The end trigger at z 30 lies short of endTr at z 35; the ride test expects the player to
		// let go between z 28.5 and 30.
		ChildTrigger(zip, "zipline_start", 10);
		ChildTrigger(zip, "zipline_end", 30);
	}

	[Fact]
	public void ZiplineCarriesThePlayerOnItsHandleToTheEnd()
	{
		Play(BuildZipline);
		JumpInto(() => Kinematics.IsZiplining);
		Run("wait 2");
		// Within two steps of starting, the player must hang within 0.2 of the handle.
		Assert.True(Vector3.Distance(handle.position, Position) < 0.2f);
		Assert.True(zipline.sparkles.isPlaying && zipline.handlerSource.isPlaying);

		// The player keeps the balance bar near the middle, pressing against its drift.
		for (int i = 0; i < 200 && Kinematics.IsZiplining; i++)
			Run(Find<BalanceController>("Player").BalanceValue > 0 ? "key left" : "key right");
		// The loop above stops after 200 presses or when the ride ends. Exactly one finish and no
		// fall show that the corrections kept the balance.
		Assert.Equal(1, Heard("OnFinishZipline"));
		Assert.Equal(0, Heard("FallFromBalanceBar"));
		Assert.InRange(Position.z, 28.5f, 30f);
		Assert.False(zipline.sparkles.isPlaying || zipline.handlerSource.isPlaying);
		Until(() => Kinematics.IsOnGround);
		Assert.InRange(Position.y, 0f, 0.1f);
		// After landing, the player must be past z 32, beyond the end trigger.
		Assert.True(Position.z > 32f);
		Assert.Equal(0, EngineHost.ErrorCount);
	}

	// A rope hung at y 2.5 from z toward +z, with its start, camera and end triggers; returns its handle.
	static Transform Rope(float z, float endZ)
	{
		// The handle starts at z, endTr is placed 10 beyond endZ, and the start, camera and end
		// triggers sit at z, z + 3 and endZ.
		GameObject rope = SceneBuilder.Object("GrabRope", null, new Vector3(0, 2.5f, z));
		GrabRope grabRope = rope.AddComponent<GrabRope>();
		grabRope.startTr = Part(rope, "from", rope.transform.position);
		grabRope.endTr = Part(rope, "to", new Vector3(0, 2.5f, endZ + 10));
		grabRope.handleTr = Part(rope, "handle", rope.transform.position);
		ChildTrigger(rope, "start", z);
		ChildTrigger(rope, "camera", z + 3);
		ChildTrigger(rope, "end", endZ);
		return grabRope.handleTr;
	}

	[Fact]
	public void GrabRopeHandleMovesOnAlternatePressesToItsEnd()
	{
		// Rope(10, 16) puts the start trigger at 10, the camera trigger at 13, the end trigger at
		// 16 and endTr at 26.
		Play(s => handle = Rope(10, 16));
		JumpInto(() => Kinematics.IsGrabRoping);
		Run("wait 20");
		Assert.Equal(new Vector3(0, 2.5f, 10), Position);

		Alternate(() => !Kinematics.IsGrabRoping, 200);
		Assert.Equal(1, Heard("OnFinishGrabRope"));
		// The ride finishes between z 14.5 and 15.5, with energy left between 0.6 and 0.95, and
		// the handle is back exactly at z 10.
		Assert.InRange(Position.z, 14.5f, 15.5f);
		Assert.InRange(Kinematics.GetComponent<ArmEnergyController>().EnergyValue, 0.6f, 0.95f);
		Assert.Equal(new Vector3(0, 2.5f, 10), handle.position);
		Until(() => Kinematics.IsOnGround);
		Assert.InRange(Position.y, 0f, 0.1f);
		Assert.Equal(0, EngineHost.ErrorCount);
	}

	[Fact]
	public void LianaHoldsThePlayerUntilXLetsGoWithAJump()
	{
		Play(s =>
		{
			GameObject liana = SceneBuilder.Object("Liana", null, new Vector3(0, 6, 30));
			liana.AddComponent<Animation>().clip = SceneBuilder.Clip("swing", 2);
			// The attach point at z 30.5, y 2.5 hangs below the liana body at y 6, just past the
			// grab trigger at z 30.
			attach = Part(liana, "attach", new Vector3(0, 2.5f, 30.5f));
			liana.AddComponent<Liana>().attachPointTr = attach;
			ChildTrigger(liana, "grab", 30);
		});
		Run("down up");
		// The jump is made at z 25 because the grab trigger is at z 30, not z 5 as in JumpInto.
		Until(() => Position.z >= 25);
		Run("key x");
		Until(() => Kinematics.IsLianaing);
		Run("up up");
		Run("wait 50");
		Assert.Equal(attach.position, Position);
		Assert.Equal(PlayerAnimations.AnimState.LianaLoop, Kinematics.GetComponent<PlayerAnimations>().FSMState);

		Run("key x");
		// A single X press lets go at once: the finish is counted within that same command.
		Assert.Equal(1, Heard("OnFinishLiana"));
		Assert.False(Kinematics.IsLianaing);
		Run("wait 15");
		// Within 15 steps the release jump must lift the player more than 0.5 above the attach
		// point; the landing must be past z 36.
		Assert.True(Position.y > attach.position.y + 0.5f);
		Until(() => Kinematics.IsOnGround);
		Assert.True(Position.z > 36f);
		Assert.Equal(1, Heard("OnStartLiana"));
		Assert.Equal(0, EngineHost.ErrorCount);
	}

	// Slide triggers across the course at the given z: true starts, false ends.
	static void SlideTriggers(params (float z, bool start)[] triggers)
	{
		// Each trigger is named "Slide" plus its z and is 20 wide, so it cannot be steered around.
		foreach ((float z, bool start) t in triggers)
			SceneBuilder.Trigger("Slide" + t.z, new Vector3(0, 1, t.z), new Vector3(20, 4, 1)).AddComponent<SlideTrigger>().isStart = t.start;
	}

	static void SlideObstacle(float z)
	{
		GameObject block = SceneBuilder.Trigger("SlideObstacle", new Vector3(0, 1, z), new Vector3(4, 4, 1));
		SceneBuilder.Sounds(block.AddComponent<ObstacleSounds>());
		// The barrier child carries the fall animation, and the light child gets a Renderer before
		// it is handed to lightFx.
		SceneBuilder.Child(block, "barrier", null).AddComponent<Animation>().clip = SceneBuilder.Clip("fall", 1);
		GameObject light = SceneBuilder.Child(block, "light", null);
		light.AddComponent<Renderer>();
		block.AddComponent<SlideObstacle>().lightFx = light;
	}

	[Fact]
	public void SlideRunsFastBetweenItsTriggersBordersPushBackAndObstaclesCrash()
	{
		Play(s =>
		{
			// The slide runs between z 10 and 35. The border at x 4 spans x 3 to 5 and z 10 to 30,
			// and the obstacle sits at z 25.
			SlideTriggers((10, true), (35, false));
			SceneBuilder.Trigger("SlideBorder", new Vector3(4, 1, 20), new Vector3(2, 4, 20)).AddComponent<SlideBorder>();
			SlideObstacle(25);
		});
		Run("down up");
		Until(() => Kinematics.IsSliding);
		Run("wait 2");
		// The slide speed is 20 along z, checked to two decimals.
		Assert.Equal(20f, Kinematics.Velocity.z, 2);

		Run("down right");
		Until(() => Heard("OnSlidingBorderHit") == 1);
		float x = Position.x;
		Run("wait 10");
		// Right is still held here, yet x must drop over 10 steps after the border hit.
		Assert.True(Position.x < x);
		Run("up right");

		Until(() => Heard("OnSlideObstacleHit") == 1);
		Run("wait 2");
		// The crash cuts forward speed to at most 3 and plays the hit animation.
		Assert.True(Kinematics.Velocity.z <= 3f);
		Assert.Equal(PlayerAnimations.AnimState.SlideHit, Kinematics.GetComponent<PlayerAnimations>().FSMState);

		Until(() => !Kinematics.IsSliding);
		// The slide ends at the end trigger, between z 34 and 35, after exactly two trigger
		// messages: one start and one end.
		Assert.InRange(Position.z, 34f, 35f);
		Assert.Equal(2, Heard("OnSlideTrigger"));
		Run("wait 2");
		Assert.True(Kinematics.Velocity.z < 20f);
		Assert.Equal(0, EngineHost.ErrorCount);
	}

	[Fact]
	public void ZiplineLetsGoWhenTheBalanceIsLost()
	{
		Play(BuildZipline);
		JumpInto(() => Kinematics.IsZiplining);
		// With no balance input, the ride ends by falling off the bar.
		Until(() => !Kinematics.IsZiplining);
		Assert.Equal(1, Heard("FallFromBalanceBar"));
		Assert.Equal(1, Heard("OnFinishZipline"));
		Assert.Equal(AC2_CameraManager.CamStates.follow, CamState);
		float z = handle.position.z;
		// The handle stops where the player let go, between z 10.5 and 20, and must not move
		// during the next 20 steps.
		Assert.InRange(z, 10.5f, 20f);
		Run("wait 20");
		Assert.Equal(z, handle.position.z);
		Assert.False(zipline.sparkles.isPlaying || zipline.handlerSource.isPlaying);
		Until(() => Kinematics.IsOnGround);
		Assert.False(Kinematics.IsBalancing);

		// Quitting on the zipline leaves no balance running to tip over in the new game.
		Play(BuildZipline);
		JumpInto(() => Kinematics.IsZiplining);
		QuitAndPlayAgain();
		Run("wait 100");
		// A hundred steps into the new game, no fall must have been recorded.
		Assert.Equal(0, Heard("FallFromBalanceBar"));
		Assert.Equal(0, EngineHost.ErrorCount);
	}

	[Fact]
	public void SpentArmsLetGoOfTheRopeInUseOnceAndItsHandleGoesBack()
	{
		Play(s =>
		{
			// The long rope runs from z 10 to 30, and a second rope waits at z 40 to 50; only the
			// first rope's handle is kept.
			handle = Rope(10, 30);
			Rope(40, 50);
		});
		JumpInto(() => Kinematics.IsGrabRoping);
		// Presses continue until the handle passes z 12, then the player idles until the arms give
		// out.
		Alternate(() => handle.position.z > 12, 100);
		Until(() => !Kinematics.IsGrabRoping);
		Assert.Equal(1, Heard("ArmEnergyEnded"));
		Assert.Equal(1, Heard("OnFinishGrabRope"));
		Assert.Equal(new Vector3(0, 2.5f, 10), handle.position);
		Until(() => Kinematics.IsOnGround);
		Run("wait 50");
		// Still exactly one ArmEnergyEnded after landing and 50 more steps.
		Assert.Equal(1, Heard("ArmEnergyEnded"));
		Assert.Equal(0, EngineHost.ErrorCount);
	}

	[Fact]
	public void SlideTriggersToggleOnlyOnAChangeAndACrashLocksTheSlideUntilItsSpeedRunsOut()
	{
		Play(s =>
		{
			// Start triggers repeat at z 10 and 14 and end triggers at z 50 and 54; the obstacle
			// at z 18 comes right after the second start.
			SlideTriggers((10, true), (14, true), (50, false), (54, false));
			SlideObstacle(18);
		});
		Run("down up");
		Until(() => Heard("OnSlideObstacleHit") == 1);
		Assert.True(Kinematics.IsSliding);
		// Both start triggers have been crossed, but only the first changed the state.
		Assert.Equal(1, Heard("OnSlideTrigger"));

		// While locked the slide crawls on at 3, deaf to steering; the lock lifts 1.33 s after the hit.
		Run("down left");
		Run("wait 50");
		// After 50 steps with left held, speed is still 3 and x has not moved at all; 20 steps
		// later speed is back to 20 and the steering takes effect.
		Assert.Equal(3f, Kinematics.Velocity.z, 2);
		Assert.Equal(0f, Position.x);
		Run("wait 20");
		Assert.Equal(20f, Kinematics.Velocity.z, 2);
		Assert.True(Position.x < 0f);
		Run("up left");

		Until(() => Position.z > 56);
		Assert.False(Kinematics.IsSliding);
		// Past both end triggers there are two messages in total: one for the start and one for
		// the end.
		Assert.Equal(2, Heard("OnSlideTrigger"));
		Assert.Equal(0, EngineHost.ErrorCount);
	}
}
