/*
 * Tests the moves that need scenery. Each test builds its props through Play, or through
 * PlayLastLevel for the final scene, then drives input with Run or steps the engine directly and
 * checks positions, state flags, camera and UI states and the ordered messages. Recorder.Heard is
 * static and shared by every Recorder, on the player, the camera or a prop, so one list keeps the
 * order across objects; the constructor clears it so each test starts empty. Several tests quit
 * through btQuit and btYes and check that the props are back as built.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Xunit;

/// <summary>
/// The player's moves on the example's course with the scenery they need: super run and super
/// jump, moving platforms and falling obstacles, the swinging bag, push props and glasses, and
/// the last level's final scene.
/// </summary>
public class MovesSceneryTests : TestHost
{
	/// <summary>
	/// Notes the messages of these tests that reach its object, in order.
	/// </summary>
	class Recorder : MonoBehaviour
	{
		/// <summary>
		/// Shared by all Recorder instances, so assertions compare the whole sequence regardless of
		/// which object heard each message.
		/// </summary>
		public static readonly List<string> Heard = new List<string>();

		void OnSuperJump() { Heard.Add("OnSuperJump"); }
		void OnEndSuperRun() { Heard.Add("OnEndSuperRun"); }
		void OnPlayerOffPlatform(Platform platform) { Heard.Add("OnPlayerOffPlatform"); }
		void StartShakeCamera(FollowCharacter.ShakeData data) { Heard.Add("StartShakeCamera"); }
		void OnHitByBag(bool pushRight) { Heard.Add("OnHitByBag " + pushRight); }
		/// <summary>
		/// Includes the object's name, so the crate's and the glasses' sounds can be told apart.
		/// </summary>
		void PlayObstacleSound() { Heard.Add("PlayObstacleSound " + name); }
		void OnFinalScene() { Heard.Add("OnFinalScene"); }
		void StartHelicopterFlight() { Heard.Add("StartHelicopterFlight"); }
		void OnFinishedGame() { Heard.Add("OnFinishedGame"); }
		void GoToReward() { Heard.Add("GoToReward"); }
	}

	/// <summary>
	/// Moves its object every physics step, as a level's platform animation would.
	/// </summary>
	class Mover : MonoBehaviour
	{
		/// <summary>
		/// Units per second; it stays zero, and the object still, until a test sets it.
		/// </summary>
		public Vector3 speed;

		void FixedUpdate()
		{
			// Scaled by the fixed step, so a speed of (2, 0, 0) moves the object 2 along x per
			// second of physics time.
			transform.position += speed * Time.fixedDeltaTime;
		}
	}

	public MovesSceneryTests()
	{
		// xUnit creates a new instance for each test, so the shared list is cleared before every
		// test.
		Recorder.Heard.Clear();
	}

	Vector3 At { get { return Scene.Player.transform.position; } }

	static void Listen(GameObject go)
	{
		go.AddComponent<Recorder>();
	}

	/// <summary>
	/// The game starts the player at z (the first respawn point), the checkpoint past the pit.
	/// </summary>
	static void StartAt(SceneBuilder s, float z)
	{
		// Needs at least two respawn children, because GetChild throws when the index is out of
		// range.
		s.RespawnPoints.transform.GetChild(0).position = new Vector3(0, 0, z);
		s.RespawnPoints.transform.GetChild(1).position = new Vector3(0, 0, 80);
	}

	static GameObject Across(string name, float z)
	{
		// The box is 20 wide, 2 high and 1 deep, centred at y 1, spanning the whole course.
		return SceneBuilder.Trigger(name, new Vector3(0, 1, z), new Vector3(20, 2, 1));
	}

	/// <summary>
	/// Runs the frames and returns the highest the player got.
	/// </summary>
	float Peak(int frames)
	{
		// Starts at float.MinValue so the first frame sets the peak; zero frames return
		// float.MinValue.
		float peak = float.MinValue;
		for (int i = 0; i < frames; i++)
		{
			// Steps one frame at a time so the height is sampled every frame.
			EngineHost.Step();
			peak = Mathf.Max(peak, At.y);
		}
		return peak;
	}

	[Fact]
	public void SuperRunGoesOnWithoutKeysAndTheSuperJumpClearsThePitAndEndsIt()
	{
		Play(s =>
		{
			Across("SuperRun", 10).AddComponent<SuperRunTrigger>();
			Across("SuperJump", 40).AddComponent<SuperJumpTrigger>();
			Listen(s.Player);
		});
		// Eighty presses pass the super run trigger at z 10; then, with no keys, the player must
		// cover more than 10 in 40 steps.
		Run("key up 80");
		Assert.True(Kinematics.IsSuperRunning);
		float z = At.z;
		Run("wait 40");
		Assert.True(At.z - z > 10f);
		Assert.Equal(AC2_CameraManager.CamStates.superRun, CamState);
		Run("key left 10");
		// Steering still works during the super run.
		Assert.True(At.x < -0.2f);

		Run("wait 40");
		Run("key x");
		// The super jump from the trigger at z 40 must peak above 3.5 and land at ground height
		// between z 70 and 100.
		Assert.True(Peak(70) > 3.5f);
		Assert.InRange(At.z, 70f, 100f);
		Assert.InRange(At.y, -0.05f, 0.2f);
		Assert.False(Kinematics.IsSuperRunning);
		Assert.Equal(AC2_CameraManager.CamStates.follow, CamState);
		Assert.Equal(new[] { "OnSuperJump", "OnEndSuperRun" }, Recorder.Heard);
		Assert.Equal(0, EngineHost.ErrorCount);
	}

	[Fact]
	public void SuperJumpNeedsBothTriggersAndOnlyItsLandingEndsTheSuperRun()
	{
		Play(s => Across("SuperRun", 10).AddComponent<SuperRunTrigger>());
		Run("key up 80");
		Run("wait 30");
		Run("key x");
		// With only the super run trigger, a jump peaks between 1.5 and 3 and leaves the super run
		// going.
		Assert.InRange(Peak(60), 1.5f, 3f);
		Assert.True(Kinematics.IsOnGround);
		Assert.False(Kinematics.IsSuperJump);
		Assert.True(Kinematics.IsSuperRunning);

		Play(s => Across("SuperJump", 3).AddComponent<SuperJumpTrigger>());
		Run("key up 50");
		Run("key x");
		// With only the super jump trigger, the jump peaks between 0.8 and 1.3 and is not a super
		// jump.
		Assert.InRange(Peak(50), 0.8f, 1.3f);
		Assert.False(Kinematics.IsSuperJump);
	}

	[Fact]
	public void MovingPlatformCarriesThePlayerStandingOnItButNotOneJumpingOff()
	{
		Mover platform = null;
		Play(s =>
		{
			StartAt(s, 55);
			// The platform's top is at y 0, level with the ground, and it spans z 60 to 66 and x
			// -2 to 2; the player starts at z 55.
			GameObject box = SceneBuilder.Box("Platform", new Vector3(0, -0.25f, 63), new Vector3(4, 0.5f, 6), 0);
			box.AddComponent<Platform>();
			platform = box.AddComponent<Mover>();
			Listen(s.Player);
		});
		Run("key up 62");
		float z = At.z;
		Assert.InRange(z, 61f, 65f);
		platform.speed = new Vector3(2, 0, 0);
		Run("wait 50");
		// Fifty steps at 2 per second must shift the player about 2 along x while z stays within 3
		// decimals.
		Assert.InRange(At.x, 1.8f, 2.1f);
		Assert.Equal(z, At.z, 3);

		Run("key x");
		Run("wait 5");
		float x = At.x;
		Run("wait 25");
		Assert.False(Kinematics.IsOnGround);
		// Five steps after the jump, the player's x is frozen while the platform keeps moving.
		Assert.Equal(x, At.x, 3);
		Assert.Contains("OnPlayerOffPlatform", Recorder.Heard);
	}

	[Fact]
	public void TriggeredBridgeShakesFallsWithThePlayerIsGoneAndComesBackOnReset()
	{
		GameObject bridge = null;
		Play(s =>
		{
			StartAt(s, 50);
			bridge = SceneBuilder.Box("Bridge", new Vector3(0, -0.25f, 63), new Vector3(4, 0.5f, 6), 0);
			Animation anim = bridge.AddComponent<Animation>();
			anim.AddClip(SceneBuilder.Clip("shake", 1), "shake");
			anim.AddClip(SceneBuilder.Clip("fall", 0.5f), "fall");
			Obstacle obstacle = bridge.AddComponent<Obstacle>();
			obstacle.fallLoopClip = "shake";
			obstacle.fallEndClip = "fall";
			FallingObstacles.ScheduledFall fall = new FallingObstacles.ScheduledFall();
			fall.obstacle = bridge;
			// The fall trigger at z 61 lies over the bridge, which spans z 60 to 66.
			SceneBuilder.Trigger("FallTrigger", new Vector3(0, 1, 61), new Vector3(4, 2, 1)).AddComponent<FallingObstacles>().scheduledFalls = new List<FallingObstacles.ScheduledFall> { fall };
			// The Recorder goes on the camera because StartShakeCamera is sent there.
			Listen(s.MainCamera);
		});
		Obstacle falling = bridge.GetComponent<Obstacle>();
		Animation clips = bridge.GetComponent<Animation>();
		Run("key up 90");
		Assert.Equal(Obstacle.State.ReadyToFall, falling.CurrentState);
		Assert.True(clips.IsPlaying("shake"));
		Assert.Equal(new[] { "StartShakeCamera" }, Recorder.Heard);

		Run("wait 45");
		Assert.Equal(Obstacle.State.Falling, falling.CurrentState);
		// Falling turns the collider off, so the player sinks below y 0 with the bridge.
		Assert.False(bridge.GetComponent<BoxCollider>().enabled);
		Assert.True(clips.IsPlaying("fall"));
		Assert.True(At.y < 0f);
		Run("wait 30");
		Assert.False(bridge.active);
		Run("wait 140");
		// The player respawns at the z 50 start while the bridge stays inactive.
		Near(new Vector3(0, 0, 50), At, 0.1f);
		Assert.False(bridge.active);

		Run("click btQuit");
		Run("click btYes");
		Assert.True(bridge.active);
		// Quitting restores the bridge: active, in the Active state, with its collider back on and
		// no fall clip playing.
		Assert.Equal(Obstacle.State.Active, falling.CurrentState);
		Assert.True(bridge.GetComponent<BoxCollider>().enabled);
		Assert.False(clips.IsPlaying("fall"));
		Assert.Equal(0, EngineHost.ErrorCount);
	}

	static Obstacle Falling(FallingObstacles falls, float z, float delay)
	{
		// Blocks stand at x 5, off the running line.
		GameObject block = SceneBuilder.Box("Block", new Vector3(5, 0.5f, z), Vector3.one, 0);
		FallingObstacles.ScheduledFall fall = new FallingObstacles.ScheduledFall();
		fall.obstacle = block;
		fall.delay = delay;
		fall.fallInSeconds = 0.5f;
		falls.scheduledFalls.Add(fall);
		return block.AddComponent<Obstacle>();
	}

	[Fact]
	public void FallsKeepTheirOwnDelaysAndRunAgainAfterAReset()
	{
		Obstacle first = null, second = null;
		Play(s =>
		{
			FallingObstacles falls = Across("FallTrigger", 3).AddComponent<FallingObstacles>();
			falls.scheduledFalls = new List<FallingObstacles.ScheduledFall>();
			// The trigger is at z 3; the first block at z 5 has no delay and the second, at z 8, a
			// one second delay, so they fall in turn.
			first = Falling(falls, 5, 0f);
			second = Falling(falls, 8, 1f);
		});
		Run("key up 45");
		Assert.Equal(Obstacle.State.ReadyToFall, first.CurrentState);
		Assert.Equal(Obstacle.State.Active, second.CurrentState);
		Run("wait 25");
		Assert.False(first.gameObject.active);
		Assert.Equal(Obstacle.State.Active, second.CurrentState);
		Run("wait 25");
		Assert.Equal(Obstacle.State.ReadyToFall, second.CurrentState);
		Run("wait 25");
		Assert.False(second.gameObject.active);

		Run("click btQuit");
		Run("click btYes");
		Assert.True(first.gameObject.active && second.gameObject.active);
		Assert.Equal(Obstacle.State.Active, first.CurrentState);
		// After the reset a new game starts, and the same trigger readies the first block again.
		Run("click btPlaySP");
		Run("key space");
		Run("key up 45");
		Assert.Equal(Obstacle.State.ReadyToFall, first.CurrentState);
	}

	static GameObject Glasses(float z, params string[] pieceNames)
	{
		GameObject glasses = SceneBuilder.Trigger("Glasses", new Vector3(0, 1, z), new Vector3(10, 2, 0.2f));
		GameObject pieces = SceneBuilder.Child(glasses, "pieces", null);
		foreach (string piece in pieceNames)
			SceneBuilder.Child(pieces, piece, null).transform.localPosition = new Vector3(piece[piece.Length - 1] - '2', 0, 0);
		glasses.AddComponent<GlassesBehaviour>().pieces = pieces;
		SceneBuilder.Sounds(glasses.AddComponent<ObstacleSounds>());
		Listen(glasses);
		return glasses;
	}

	static void Bag(float z, float swingPhase)
	{
		GameObject bag = Across("Bag", z);
		Animation anim = bag.AddComponent<Animation>();
		anim.clip = SceneBuilder.Clip("bagSwing", 2);
		SwingingBag swing = bag.AddComponent<SwingingBag>();
		swing.animComp = anim;
		// The tests use phase 0.5 for a push to the right and 2.2 for a push the other way.
		swing.startAnimTime = swingPhase;
		swing.speed = 0;
		SceneBuilder.Sounds(swing);
	}

	[Fact]
	public void PropTakesThePushGlassesShatterTheBagPushesAsideAndAllComeBackOnReset()
	{
		GameObject crate = null, glasses = null;
		Play(s =>
		{
			crate = SceneBuilder.Box("Crate", new Vector3(0, 0.25f, 8), new Vector3(1, 0.5f, 1), 0);
			crate.AddComponent<Rigidbody>();
			// The crate has a dynamic Rigidbody, so the runner's push moves it.
			crate.AddComponent<PhysicsRespondingObstacle>().playerSlowDownFactor = 0.25f;
			SceneBuilder.Sounds(crate.AddComponent<ObstacleSounds>());
			Listen(crate);
			glasses = Glasses(18, "glass_1", "glass_2", "glass_3");
			Bag(28, 0.5f);
			Listen(s.Player);
		});
		Transform piece = glasses.transform.Find("pieces/glass_1");
		Run("down up");
		Run("wait 80");
		Assert.True(crate.transform.position.z > 8.5f);
		Assert.True(At.z < crate.transform.position.z);
		// The crate's sound must be the first message heard.
		Assert.Equal("PlayObstacleSound Crate", Recorder.Heard[0]);
		Assert.True(crate.GetComponent<AudioSource>().isPlaying);

		Run("key x");
		Run("wait 70");
		Assert.False(glasses.GetComponent<BoxCollider>().enabled);
		Assert.NotNull(piece.GetComponent<Rigidbody>());
		// After the jump through, glass_1 has a Rigidbody and has moved more than 0.5 from (-1, 1,
		// 18).
		Assert.True(Vector3.Distance(piece.position, new Vector3(-1, 1, 18)) > 0.5f);
		Assert.Contains("PlayObstacleSound Glasses", Recorder.Heard);

		Run("wait 50");
		Assert.Contains("OnHitByBag True", Recorder.Heard);
		// The bag at z 28 reports a push to the right, and the player ends past x 1.
		Assert.True(At.x > 1f);

		Run("up up");
		Run("click btQuit");
		Run("click btYes");
		// Quitting puts the crate back at its built position and each piece at its own place,
		// without a Rigidbody.
		Assert.Equal(new Vector3(0, 0.25f, 8), crate.transform.position);
		Assert.Equal(new Vector3(-1, 1, 18), piece.position);
		Assert.Null(piece.GetComponent<Rigidbody>());
		Assert.True(glasses.GetComponent<BoxCollider>().enabled);
		Assert.Equal(0, EngineHost.ErrorCount);
	}

	[Fact]
	public void BagOutOfItsSwingPushesTheOtherWayAndGlassPiecesComeBackToTheirOwnPlaces()
	{
		GameObject glasses = null;
		Play(s =>
		{
			// Pieces are listed in reverse order; their x comes from the name suffix, so the reset
			// check shows each piece returns to its own place.
			glasses = Glasses(4, "glass_2", "glass_1");
			Bag(10, 2.2f);
			Listen(s.Player);
		});
		Run("key up 100");
		Assert.False(glasses.GetComponent<BoxCollider>().enabled);
		Assert.Contains("OnHitByBag False", Recorder.Heard);
		Assert.True(At.x < -1f);

		Run("click btQuit");
		Run("click btYes");
		Assert.Equal(new Vector3(-1, 1, 4), glasses.transform.Find("pieces/glass_1").position);
		Assert.Equal(new Vector3(0, 1, 4), glasses.transform.Find("pieces/glass_2").position);
	}

	/// <summary>
	/// The last level, reached as a player does: saved progress, Continue, then Space; extra
	/// builds into the loaded level.
	/// </summary>
	void PlayLastLevel(Action<SceneBuilder> extra)
	{
		Save(6, 1000);
		Start();
		// Set after Start and before Continue, so extra builds into each scene loaded from then
		// on, including the level loaded by Continue.
		EngineHost.SceneLoader = name => extra(SceneBuilder.Build(name));
		Run("click btContinueSP");
		Run("wait 10");
		Run("key space");
	}

	[Fact]
	public void FinalSceneWalksThePlayerToTheHelicopterWhichFliesOffThenTheRewardPages()
	{
		GameObject helicopter = null;
		PlayLastLevel(s =>
		{
			helicopter = SceneBuilder.Object("Helicopter", null, new Vector3(0, 0, 30));
			Animation anim = helicopter.AddComponent<Animation>();
			anim.clip = SceneBuilder.Clip("helic_stay", 2);
			anim.AddClip(SceneBuilder.Clip("helic_go1", 4), "helic_go1");
			SceneBuilder.Sounds(helicopter.AddComponent<HelicopterSounds>());
			GameObject goal = SceneBuilder.Child(helicopter, "goal", null);
			// The goal is at local z -2 under a helicopter at z 30, so at world z 28; with
			// playerOffset y 0.5 this gives the (0, 0.5, 28) checked below.
			goal.transform.localPosition = new Vector3(0, 0, -2);
			Across("FinalTrigger", 20).AddComponent<FinalSceneTrigger>().goalTransform = goal.transform;
			FinalSceneController final = s.Player.GetComponent<FinalSceneController>();
			final.objectToAnim = helicopter;
			final.animToPlay = "helic_go1";
			final.playerOffset = new Vector3(0, 0.5f, 0);
			Listen(s.Player);
		});
		Assert.Equal("level_7", Application.loadedLevelName);
		Run("key up 130");
		Assert.True(Kinematics.IsFinalScene);
		Run("wait 40");
		Assert.Equal(new Vector3(0, 0.5f, 28), At);
		Assert.Equal(new[] { "OnFinalScene" }, Recorder.Heard);

		Run("wait 60");
		// The game's finish is reported before the helicopter flight starts.
		Assert.Equal(new[] { "OnFinalScene", "OnFinishedGame", "StartHelicopterFlight" }, Recorder.Heard);
		Assert.True(helicopter.GetComponent<Animation>().IsPlaying("helic_go1"));
		Assert.Equal(0.8f, helicopter.GetComponent<Animation>()["helic_go1"].speed);
		Assert.True(helicopter.GetComponent<AudioSource>().pitch > 1f);
		Assert.Equal(AC2_CameraManager.CamStates.finalCamera, CamState);
		Assert.Equal(AC2_GameManager.GameOverTypes.Finished, Game.GameOverType);
		Quaternion turning = Scene.MainCamera.transform.rotation;
		Run("wait 50");
		// The camera must turn more than 5 degrees over 50 steps.
		Assert.True(Quaternion.Angle(turning, Scene.MainCamera.transform.rotation) > 5f);

		Run("wait 180");
		// The reward message comes last, then Space moves from the reward page to the final reward
		// page.
		Assert.Equal("GoToReward", Recorder.Heard[Recorder.Heard.Count - 1]);
		Assert.Equal(AC2_Interface.RewardPage, Ui.State);
		Run("key space");
		Assert.Equal(AC2_Interface.FinalRewardPage, Ui.State);
		Assert.Equal(0, EngineHost.ErrorCount);
	}
}
