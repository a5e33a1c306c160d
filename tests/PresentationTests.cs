using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;
using Cams = AC2_CameraManager.CamStates;
using State = PlayerAnimations.AnimState;

/// <summary>
/// Cameras, sounds, player animations and effects as a session runs them.
/// </summary>
public class PresentationTests : TestHost
{
	static readonly Vector3 FollowOffset = new Vector3(0, 2.5f, -4.5f);

	GameObject Cam { get { return Scene.MainCamera; } }
	Vector3 Offset { get { return Cam.transform.position - Scene.Player.transform.position; } }
	PlayerAnimations Anims { get { return Scene.Player.GetComponent<PlayerAnimations>(); } }
	AnimationState Clip(string name) { return Scene.Player.transform.Find("player").GetComponent<Animation>()[name]; }

	static string Sounds(GameObject go)
	{
		return string.Join(",", go.GetComponents<AudioSource>().Where(s => s.isPlaying).Select(s => s.clip.name));
	}

	static void Near(Vector3 expected, Vector3 actual, float tolerance = 0.05f)
	{
		Assert.True(Vector3.Distance(expected, actual) < tolerance, "expected " + expected + ", was " + actual);
	}

	/// <summary>
	/// Runs forward (up held) until the condition holds, at most 20 s.
	/// </summary>
	void RunUntil(Func<bool> done)
	{
		Run("down up");
		for (int i = 0; i < 1000 && !done(); i++) Run("wait 1");
		Assert.True(done());
	}

	void RunTo(float z) { RunUntil(() => Scene.Player.transform.position.z >= z); }

	/// <summary>
	/// One left and one right tap (4 frames), as the crawl and rope pumps want them.
	/// </summary>
	void Pump()
	{
		Run("key left");
		Run("key right");
	}

	/// <summary>
	/// The distinct clips the object played while the player ran on to z (or fell into the pit).
	/// </summary>
	string Heard(GameObject go, float z)
	{
		HashSet<string> heard = new HashSet<string>();
		RunUntil(() =>
		{
			heard.UnionWith(Sounds(go).Split(','));
			return Scene.Player.transform.position.z >= z || Kinematics.IsRespawning;
		});
		return string.Join(",", heard);
	}

	/// <summary>
	/// A barbed wire the player crawls under, 4 units long around z.
	/// </summary>
	static GameObject Wire(float z)
	{
		GameObject wire = SceneBuilder.Trigger("Wire", new Vector3(0, 1, z), new Vector3(4, 2, 4));
		wire.AddComponent<Obstacle>();
		wire.AddComponent<Barbedwire>();
		SceneBuilder.Child(wire, "JumpCollision", null);
		return wire;
	}

	/// <summary>
	/// A child trigger across the course at z that reports entries to its owner.
	/// </summary>
	static GameObject SimpleTrigger(GameObject owner, string name, float z)
	{
		GameObject t = SceneBuilder.Trigger(name, new Vector3(0, 1, z), new Vector3(20, 2, 1));
		t.AddComponent<SimpleTrigger>().sendMsgTo = owner;
		return t;
	}

	/// <summary>
	/// A new session shows the SlideshowRef clips in one of the three orders with the camera on their pose;
	/// space starts the follow camera; reaching the level end turns to the happy camera, which eases to the
	/// pole offset and after 3 s sends the game to the reward page.
	/// </summary>
	[Fact]
	public void SessionCameraShowsTheSlideshowThenFollowsThenCheersAtTheEnd()
	{
		Start();
		Transform show = GameObject.FindGameObjectWithTag("SlideshowRef").transform;
		Run("click btPlaySP");
		Assert.Equal(Cams.slideshow, CamState);
		Assert.Equal(show.position, Cam.transform.position);
		List<string> played = new List<string>();
		for (int i = 0; i < 400; i++)
		{
			string clip = show.GetComponent<Animation>().Cast<AnimationState>().Single(s => s.enabled).name.Substring(12);
			if (played.Count == 0 || played[played.Count - 1] != clip) played.Add(clip);
			Run("wait 1");
		}
		string order = string.Join(" ", played);
		Assert.True(order.Length >= 5 && new[] { "1 2 3 4 1", "2 1 4 3 2", "3 4 2 3 3" }.Any(o => o.StartsWith(order)), order);
		show.position = new Vector3(4, 7, -9);
		Run("wait 1");
		Assert.Equal(show.position, Cam.transform.position);

		Run("key space");
		Run("wait 10");
		Assert.Equal(Cams.follow, CamState);
		Near(FollowOffset, Offset);
		RunTo(57);
		Run("key x");
		RunUntil(() => CamState != Cams.follow);
		Run("up up");
		Assert.Equal(Cams.happy, CamState);
		Assert.True(Scene.Player.transform.position.z > 118);
		Assert.Contains("posJingle", Sounds(Cam));
		Vector3 pole = Scene.Player.transform.position + new Vector3(1.5f, 3, 1.5f);
		float before = Vector3.Distance(pole, Cam.transform.position);
		Run("wait 100");
		Assert.InRange(before - Vector3.Distance(pole, Cam.transform.position), 2.4f, 2.7f);
		Assert.Equal(AC2_Interface.IngamePage, Ui.State);
		Run("wait 55");
		Assert.Equal(AC2_Interface.RewardPage, Ui.State);
		Assert.Equal(0, EngineHost.ErrorCount);
	}

	/// <summary>
	/// Barbed wire blends into its obstacle view over 0.55 s through the interpolate state, and leaving it
	/// blends back to the follow view over 0.3 s.
	/// </summary>
	[Fact]
	public void ObstacleCameraBlendsInAndOutThroughTheInterpolateState()
	{
		Play(s => Wire(12));
		InterpolateState blend = Cam.GetComponent<InterpolateState>();
		RunUntil(() => CamState != Cams.follow);
		Run("up up");
		Assert.Equal(Cams.interpolate, CamState);
		Assert.Equal((int)Cams.obstacleCamera, blend.NextStateId);
		Assert.Equal(0.55f, blend.InterpolateInTime);
		Vector3 target = new Vector3(3, 2, -2);
		float start = Vector3.Distance(target, Offset);
		Run("wait 14");
		Assert.InRange(Vector3.Distance(target, Offset) / start, 0.3f, 0.7f);
		Run("wait 12");
		Assert.Equal(Cams.interpolate, CamState);
		Run("wait 3");
		Assert.Equal(Cams.obstacleCamera, CamState);
		Near(target, Offset);

		for (int i = 0; i < 100 && CamState == Cams.obstacleCamera; i++) Pump();
		Assert.Equal(Cams.interpolate, CamState);
		Assert.Equal((int)Cams.follow, blend.NextStateId);
		Assert.Equal(0.3f, blend.InterpolateInTime);
		Run("wait 16");
		Assert.Equal(Cams.follow, CamState);
		Near(FollowOffset, Offset);
	}

	/// <summary>
	/// The grab rope hands the follow camera its rope offsets; finishing it restores the default ones over
	/// 0.8 s instead of the usual blend time.
	/// </summary>
	[Fact]
	public void FollowCameraTakesTheRopeOffsetsAndRestoresThemFast()
	{
		Play(s =>
		{
			GameObject rope = SceneBuilder.Object("GrabRope", null, new Vector3(0, 0, 10));
			GrabRope grab = rope.AddComponent<GrabRope>();
			grab.startTr = SceneBuilder.Child(rope, "From", null).transform;
			grab.endTr = SceneBuilder.Child(rope, "To", null).transform;
			grab.endTr.position = new Vector3(0, 0, 20);
			grab.handleTr = SceneBuilder.Child(rope, "Handle", null).transform;
			SimpleTrigger(rope, "start", 10);
			SimpleTrigger(rope, "end", 14);
		});
		FollowCharacter follow = Cam.GetComponent<FollowCharacter>();
		RunUntil(() => Kinematics.IsGrabRoping);
		Run("up up");
		Run("wait 60");
		Near(follow.grabRopeSourceOffset, Offset);
		for (int i = 0; i < 100 && Kinematics.IsGrabRoping; i++) Pump();
		Vector3 midway = (follow.grabRopeSourceOffset + FollowOffset) / 2;
		Run("wait 19");
		Near(midway, Offset, 0.2f);
		Run("wait 21");
		Near(FollowOffset, Offset);
	}

	/// <summary>
	/// The detonate bonus shakes the camera for a moment, slows the master clock to 0.2 and brings it back to
	/// 1, and blows up its barrel, which lands and fades out.
	/// </summary>
	[Fact]
	public void DetonateShakesTheCameraSlowsTheClockAndExplodesTheBarrel()
	{
		GameObject barrel = null;
		Play(s =>
		{
			Bonus bonus = s.Bonus.GetComponent<Bonus>();
			bonus.bonusType = Bonus.BonusTypes.detonate;
			barrel = SceneBuilder.Box("Barrel", new Vector3(3, 0.5f, 25), Vector3.one, 0);
			barrel.AddComponent<Renderer>();
			ExplosiveBarrel exploding = barrel.AddComponent<ExplosiveBarrel>();
			SceneBuilder.Sounds(exploding);
			exploding.explosionFx = SceneBuilder.Child(barrel, "Fx", null).AddComponent<ParticleSystem>();
			bonus.barrels = new List<Bonus.barrelData> { new Bonus.barrelData { barrel = exploding, delay = 0.2f } };
		});
		RunUntil(() => Clock.TimeMultiplier < 1);
		Run("wait 1");
		Assert.NotEqual(0f, Cam.transform.position.x);
		Assert.Contains("detonate", Sounds(Cam));
		Run("wait 50");
		Assert.Equal(0f, Cam.transform.position.x);
		Assert.Equal(0.2f, Clock.TimeMultiplier, 3);
		Assert.Equal(0.004f, Clock.DeltaTime, 4);
		Assert.True(barrel.transform.position.y > 1);
		Assert.NotNull(barrel.GetComponent<Rigidbody>());
		Run("wait 100");
		Assert.InRange(Clock.TimeMultiplier, 0.3f, 0.9f);
		Run("wait 50");
		Assert.Equal(1f, Clock.TimeMultiplier);
		Run("wait 250");
		Assert.Equal(0f, barrel.GetComponent<Renderer>().material.color.a);
		Assert.False(barrel.GetComponent<Collider>().enabled);
		Assert.Null(barrel.GetComponent<Rigidbody>());
		Assert.Equal(0, EngineHost.ErrorCount);
	}

	/// <summary>
	/// Menu music and clicks, the in-game loops, footsteps by ground, the fall voice, the hurry-up and the
	/// timeout jingle each play on their source.
	/// </summary>
	[Fact]
	public void SessionSoundsPlayTheirSources()
	{
		Start("level_1", s =>
		{
			GameObject plank = SceneBuilder.Box("Plank", new Vector3(0, -0.5f, 11), new Vector3(20, 1, 6), SceneBuilder.GroundLayer);
			plank.AddComponent<GroundProperties>().groundType = GroundProperties.GroundType.wood;
			SceneBuilder.Trigger("Mud", new Vector3(0, 0.5f, 19), new Vector3(20, 0.6f, 4)).layer = SceneBuilder.MudLayer;
		});
		Assert.Equal("interfaceMusic", Sounds(Scene.Interface));
		Run("click btPlaySP");
		Assert.Equal("click", Sounds(Scene.Interface));
		Assert.Equal("ingameMusic,ambient,rain", Sounds(Cam));
		Run("key space");
		string steps = Heard(Scene.Player, 8);
		Assert.Contains("genericFootSteps", steps);
		Assert.DoesNotContain("wood", steps);
		Assert.Contains("woodFoosteps", Heard(Scene.Player, 14));
		steps = Heard(Scene.Player, 21);
		Assert.Contains("landingMud", steps);
		Assert.Contains("mudFoosteps", steps);
		Assert.Contains("fall", Heard(Scene.Player, 99));
		Run("up up");
		Run("wait 100");
		Run("key y");
		Assert.Contains("hurryUp", Sounds(Cam));
		Run("wait 250");
		Assert.Contains("negJingle", Sounds(Cam));
		Assert.Equal(0, EngineHost.ErrorCount);
	}

	/// <summary>
	/// Sound off before the session: neither music nor any sound starts; sound on brings the music back.
	/// </summary>
	[Fact]
	public void WithTheSoundOffNothingNewPlays()
	{
		Start();
		Run("click btSoundOn");
		Run("click btPlaySP");
		Run("key space");
		RunTo(25);
		Run("key y");
		Assert.DoesNotContain(UnityEngine.Object.FindObjectsOfType(typeof(AudioSource)), s => ((AudioSource)s).isPlaying);
		Run("click btSoundOff");
		Assert.Equal("ingameMusic", Sounds(Cam));
	}

	/// <summary>
	/// Idle, Run1/Run2, a fall with a roll, a jump with a landing, the crawl with its pumped strokes (and
	/// their dust) and the sad end follow the moves.
	/// </summary>
	[Fact]
	public void PlayerAnimationsFollowTheMovesAndThePumpScrubsTheCrawl()
	{
		Play(s =>
		{
			SceneBuilder.Box("Platform", new Vector3(0, 1, 0), new Vector3(20, 2, 20), SceneBuilder.GroundLayer);
			s.RespawnPoints.transform.Find("Start").position = new Vector3(0, 2, 0);
			Wire(40);
		});
		Assert.Equal(State.Idle, Anims.FSMState);
		Assert.True(Clip("Idle").enabled);
		Run("down up");
		Run("wait 10");
		Assert.Equal(State.Run, Anims.FSMState);
		Assert.True(Clip("Run1").enabled);
		RunUntil(() => Clip("Run2").enabled);
		RunUntil(() => Anims.FSMState != State.Run);
		Assert.Equal(State.Jump, Anims.FSMState);
		RunUntil(() => Anims.FSMState == State.Land);
		Assert.True(Clip("RollToRun").enabled);
		RunUntil(() => Anims.FSMState == State.Run);
		Run("key x");
		Assert.Equal(State.Jump, Anims.FSMState);
		Assert.True(Clip("Jump").enabled);
		RunUntil(() => Anims.FSMState == State.Land);
		Assert.True(Clip("LandToRun").enabled);

		RunUntil(() => Anims.FSMState == State.CrawlStart);
		Run("up up");
		Run("wait 40");
		Assert.Equal(State.CrawlStay, Anims.FSMState);
		Pump();
		Assert.Equal(State.CrawlSx, Anims.FSMState);
		Assert.Contains("crawl", Sounds(Cam));
		float stroke = 0;
		for (int i = 0; i < 25 && Anims.FSMState == State.CrawlSx; i++)
		{
			stroke = Clip("LoopBarbedSx").normalizedTime;
			Run(i % 2 == 0 ? "key left" : "key right");
		}
		Assert.Equal(State.CrawlDx, Anims.FSMState);
		Assert.True(stroke > 0.85f, "the stroke ended at " + stroke);
		for (int i = 0; i < 100 && Anims.FSMState != State.CrawlEnd; i++) Pump();
		Assert.Contains(UnityEngine.Object.FindObjectsOfType(typeof(ParticleSystem)), p => p.name == "DustFx" && Vector3.Distance(((ParticleSystem)p).transform.position, Scene.Player.transform.position) < 5);
		Run("wait 50");
		Assert.Equal(State.Idle, Anims.FSMState);
		Run("key y");
		Run("wait 260");
		Assert.Equal(State.HappySad, Anims.FSMState);
		Assert.True(Clip("Sad").enabled);
		Assert.Equal(0, EngineHost.ErrorCount);
	}

	/// <summary>
	/// The weather zone starts and stops the rain with its sound; a shelter and a house with two doors stop
	/// it (and the ambient loop) inside.
	/// </summary>
	[Fact]
	public void WeatherTriggerStartsTheRainAndSheltersStopItInside()
	{
		GameObject rain = null;
		Play(s =>
		{
			AtmosphericFxController weather = s.MainCamera.GetComponent<AtmosphericFxController>();
			weather.playOnAwake = false;
			rain = weather.AtmosphericFxs[0];
			SceneBuilder.Trigger("Weather", new Vector3(0, 1, 25), new Vector3(20, 2, 40)).AddComponent<AtmosphericTrigger>();
			SceneBuilder.Trigger("Shelter", new Vector3(0, 1, 15), new Vector3(20, 2, 4)).AddComponent<RainCollider>();
			GameObject house = SceneBuilder.Object("House", null, new Vector3(0, 0, 30));
			RainIndoorController indoor = house.AddComponent<RainIndoorController>();
			indoor.rainObject = rain;
			indoor.enteringCollider = SimpleTrigger(house, "Door", 28);
			indoor.exitCollider = SimpleTrigger(house, "BackDoor", 34);
		});
		ParticleSystem drops = rain.GetComponent<ParticleSystem>();
		Assert.False(drops.isPlaying);
		Assert.DoesNotContain("rain", Sounds(Cam));
		RunTo(7);
		Assert.True(drops.isPlaying);
		Assert.Contains("ambient,rain", Sounds(Cam));
		RunTo(15);
		Assert.False(drops.isPlaying);
		Assert.StartsWith("ingameMusic,rain", Sounds(Cam));
		RunTo(24);
		Assert.True(drops.isPlaying);
		Assert.Contains("ambient,rain", Sounds(Cam));
		RunTo(31);
		Assert.False(drops.isPlaying);
		Assert.StartsWith("ingameMusic,rain", Sounds(Cam));
		RunTo(37);
		Assert.True(drops.isPlaying);
		RunTo(48);
		Assert.False(drops.isPlaying);
		Assert.Equal("ingameMusic,ambient", Sounds(Cam));
		Assert.Equal(0, EngineHost.ErrorCount);
	}

	/// <summary>
	/// Pigeons fly off as the player passes, the rope swings, the bands keep to the player, the skin gets
	/// dirtier as mud takes health, and the helicopter sound rises with its take-off and fades after it.
	/// </summary>
	[Fact]
	public void PigeonsRopeBandsDirtAndHelicopterFollowThePlayer()
	{
		GameObject pigeon = null, tip = null, heli = null;
		Play(s =>
		{
			GameObject flock = SceneBuilder.Trigger("Pigeons", new Vector3(0, 1, 10), new Vector3(6, 2, 2));
			SceneBuilder.Sounds(flock.AddComponent<PidgeonManager>());
			pigeon = SceneBuilder.Child(flock, "Pigeon", null);
			pigeon.AddComponent<Renderer>();
			pigeon.AddComponent<PigeonBehaviour>();

			VariableTexturesManager dirt = s.Player.GetComponent<VariableTexturesManager>();
			((Texture2D)dirt.baseTexture).SetPixels(Enumerable.Repeat(Color.white, 16).ToArray());
			for (int i = 0; i < 3; i++)
				((Texture2D)dirt.blendSources[i]).SetPixels(Enumerable.Repeat(new Color(0, 0, 0, (i + 1) / 4f), 16).ToArray());
			for (int i = 0; i < 8; i++)
				SceneBuilder.Trigger("Mud", new Vector3(0, 0.5f, 20 + 2 * i), new Vector3(20, 0.6f, 1)).layer = SceneBuilder.MudLayer;

			GameObject rope = SceneBuilder.Object("Rope", null, new Vector3(5, 5, 10));
			RopeNode next = null;
			for (int i = 2; i >= 0; i--)
			{
				RopeNode node = SceneBuilder.Child(rope, "Node", null).AddComponent<RopeNode>();
				node.transform.position = new Vector3(5, 5, 10 + i);
				node.next = next;
				node.length = 1;
				next = node;
				if (i == 2) tip = node.gameObject;
			}
			rope.AddComponent<RopePhysics>().rootNode = next;

			heli = SceneBuilder.Object("Helicopter", null, new Vector3(0, 10, 60));
			Animation flight = heli.AddComponent<Animation>();
			flight.clip = SceneBuilder.Clip("helic_stay", 2);
			AnimationClip takeOff = SceneBuilder.Clip("helic_go1", 1);
			takeOff.wrapMode = WrapMode.Once;
			flight.AddClip(takeOff, "helic_go1");
			SceneBuilder.Sounds(heli.AddComponent<HelicopterSounds>());
			ObjAnimTrigger trigger = SceneBuilder.Trigger("TakeOff", new Vector3(0, 1, 40), new Vector3(20, 2, 1)).AddComponent<ObjAnimTrigger>();
			trigger.objectToAnim = heli;
			trigger.haveAnimToPlay = true;
			trigger.animToPlay = "helic_go1";
		});
		Material skin = Scene.Player.GetComponent<VariableTexturesManager>().playerMat;
		AudioSource rotor = heli.GetComponent<AudioSource>();
		Assert.True(rotor.isPlaying);
		RunTo(12);
		Assert.True(pigeon.transform.position.y > 1);
		Assert.NotEqual(new Vector2(0, 1), pigeon.GetComponent<Renderer>().material.GetTextureOffset("_MainTex"));
		Assert.Equal("clip", Sounds(pigeon.transform.parent.gameObject));
		Near(Scene.Player.transform.Find("player/ROOT").position, Scene.Player.transform.Find("bands_root").position);
		Assert.True(tip.transform.position.y < 4 && tip.transform.position.z < 10, tip.transform.position.ToString());

		RunTo(21);
		Assert.Equal(0.75f, ((Texture2D)skin.mainTexture).GetPixel(0, 0).r, 3);
		RunTo(29);
		Assert.Equal(0.5f, ((Texture2D)skin.mainTexture).GetPixel(0, 0).r, 3);
		RunTo(35);
		Assert.Equal(0.25f, ((Texture2D)skin.mainTexture).GetPixel(0, 0).r, 3);

		Assert.Equal(1f, rotor.pitch);
		RunTo(40);
		Run("up up");
		Run("wait 25");
		Assert.InRange(rotor.pitch, 1.3f, 1.8f);
		Assert.Equal(1f, rotor.volume);
		Run("wait 50");
		Assert.InRange(rotor.volume, 0.3f, 0.8f);

		// Turning round, the model's rotation quaternion flips sign; the bands must not spin a full turn a frame.
		Rigidbody bands = Scene.Player.transform.Find("bands_root").GetComponent<Rigidbody>();
		Run("down down");
		for (int i = 0; i < 100; i++)
		{
			Run("wait 1");
			Assert.True(bands.angularVelocity.magnitude < 3, bands.angularVelocity.ToString());
		}
		Assert.Equal(0, EngineHost.ErrorCount);
	}
}
