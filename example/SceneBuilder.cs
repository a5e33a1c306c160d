/*
 * Builds a playable test scene from code. Start resets the engine stub, installs a scene loader
 * that calls Build, and loads the level, so every object and component exists before any Awake
 * runs. Build makes a fresh builder and adds the persistent LevelRoot part only while no LevelRoot
 * instance exists. It then lays out the course, the player and the camera, setting inspector
 * fields directly. The static helpers Object, Child, Box, Trigger, Clip and Sounds are the shared
 * building blocks, and the public fields let a test reach the key objects of the level loaded
 * last.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

/// <summary>
/// The host's part of a scene: for a level name it builds the objects the game's scripts look up
/// (by tag, name and component), each with its real components and the inspector values those
/// scripts need. Art, clips and sounds are blank placeholders. The first scene also builds the
/// persistent part (the LevelRoot with the Interface and the GameManagers); a loaded level builds
/// only its own objects, as Application.LoadLevelAsync calls it.
/// Course along +z: ground to z 60, a pit with a respawn trigger, ground again to the level end at 120.
/// </summary>
public class SceneBuilder
{
	/// <summary>
	/// Layer numbers. 2 is Unity's built-in Ignore Raycast layer, and the others are turned into
	/// bit masks below; for example, 1 &lt;&lt; MudLayer is 1024.
	/// </summary>
	public const int IgnoreRaycastLayer = 2, PlayerLayer = 8, GroundLayer = 9, MudLayer = 10;

	/// <summary>
	/// Names handed to the camera's FiniteStateMachine. The first matches the OnFollowCameraEnter,
	/// Exec and Exit methods of FollowCharacter, which is added to the same camera.
	/// </summary>
	public static readonly string[] CameraStates = { "FollowCamera", "TrickCamera", "HappyCamera", "SlideshowCamera", "SlideCamera", "SuperRunCamera", "InterpolateCamera", "RespawnCamera", "ObstaclesCamera", "FinalCamera" };

	/// <summary>
	/// Set by the building methods. Interface and GameManagers are created by BuildPersistent on
	/// the first scene and found again by tag in BuildLevel, so they are filled on every builder.
	/// </summary>
	public GameObject Player, MainCamera, Interface, GameManagers, RespawnPoints, Bonus, LevelEnd;

	/// <summary>
	/// The builder of the level loaded last.
	/// </summary>
	public static SceneBuilder Current;

	/// <summary>
	/// A fresh engine with the level loaded and the builder registered as the scene loader; extra
	/// adds to each scene what a test needs, before the scene's scripts wake.
	/// </summary>
	public static SceneBuilder Start(string levelName, Action<SceneBuilder> extra)
	{
		// Reset clears all objects, components and the log, so nothing from an earlier test
		// carries over.
		EngineHost.Reset();
		// The loader also serves later Application.LoadLevelAsync calls, so every loaded level
		// gets the same extra step.
		EngineHost.SceneLoader = name =>
		{
			Build(name);
			if (extra != null) extra(Current);
		};
		// LoadScene holds back Awake until the lambda returns, so both Build and extra run before
		// any script wakes. Current then points at the builder Build just made.
		EngineHost.LoadScene(levelName, () => EngineHost.SceneLoader(levelName));
		return Current;
	}

	public static SceneBuilder Build(string levelName)
	{
		Current = new SceneBuilder();
		// The persistent part is built only while no LevelRoot instance exists. When one does,
		// BuildLevel picks up its Interface and GameManagers by tag.
		if (LevelRoot.Instance == null) Current.BuildPersistent();
		Current.BuildLevel();
		return Current;
	}

	void BuildPersistent()
	{
		GameObject root = new GameObject("LevelRoot");
		root.AddComponent<LevelRoot>();

		Interface = Child(root, "Interface", "Interface");
		Interface.AddComponent<AC2_Interface>();
		Sounds(Interface.AddComponent<AC2_OffgameSoundsManager>());
		Interface.AddComponent<UIFader>();

		GameManagers = Child(root, "GameManagers", "GameManagers");
		GameManagers.AddComponent<AC2_GameManager>();
		GameManagers.AddComponent<ObstaclesManager>();
		GameManagers.AddComponent<LocalizationUtils>();
		GameManagers.AddComponent<CheatsManager>();
		GameManagers.AddComponent<NorronorAPIManager>();
	}

	void BuildLevel()
	{
		// Found by the tags Child gave them. This also works in the same build as BuildPersistent,
		// because the objects exist even though their scripts have not woken.
		Interface = GameObject.FindGameObjectWithTag("Interface");
		GameManagers = GameObject.FindGameObjectWithTag("GameManagers");
		new GameObject("UICamera").AddComponent<Camera>();
		GameObject prefabs = new GameObject("Prefabs");
		// Placed 100 units below the course, so children made under it, such as the dust effect,
		// start there, out of the play area.
		prefabs.transform.position = new Vector3(0, -100, 0);

		// Both boxes have their top at y 0 (center -5, height 10). The first spans z -10 to 60 and
		// the second z 66 to 130, leaving a 6-unit gap.
		Box("TerrainStart", new Vector3(0, -5, 25), new Vector3(20, 10, 70), GroundLayer);
		Box("TerrainEnd", new Vector3(0, -5, 98), new Vector3(20, 10, 64), GroundLayer);
		// Fills the gap exactly, z 60 to 66, and lies at y -7 to -5, below the ground's top, so a
		// player falling in reaches it.
		Trigger("Pit", new Vector3(0, -6, 63), new Vector3(20, 2, 6)).AddComponent<RespawnTrigger>();

		RespawnPoints = Object("RespawnPoints", "RespawnPoints", new Vector3(0, 0.5f, 0));
		// Child copies the parent's position, so the Start point is at the origin, 0.5 above the
		// ground, like the player.
		Child(RespawnPoints, "Start", null).AddComponent<RespawnPoint>();
		GameObject checkpoint = Child(RespawnPoints, "Checkpoint", null);
		checkpoint.AddComponent<RespawnPoint>();
		// The checkpoint sits 20 units before the pit.
		checkpoint.transform.position = new Vector3(0, 0.5f, 40);

		Bonus = Trigger("BonusMoney", new Vector3(0, 1, 20), new Vector3(1, 2, 1));
		Bonus bonus = Bonus.AddComponent<Bonus>();
		// global:: is needed because the field Bonus, a GameObject, hides the type's name inside
		// this class.
		bonus.bonusType = global::Bonus.BonusTypes.money;
		bonus.bonusGO = Child(Bonus, "bonusGO", null);
		bonus.bonusGO.AddComponent<Renderer>();

		LevelEnd = Trigger("LevelEnd", new Vector3(0, 1, 120), new Vector3(20, 4, 2));
		LevelEnd.tag = "LevelEnd";
		LevelEnd.AddComponent<EndGameBehaviour>();

		GameObject slideshowRef = Object("SlideshowRef", "SlideshowRef", new Vector3(0, 6, -12));
		Animation slideshow = slideshowRef.AddComponent<Animation>();
		// Four 2-second clips, each added under the same name it carries, camera_show_1 to
		// camera_show_4.
		for (int i = 1; i <= 4; i++)
			slideshow.AddClip(Clip("camera_show_" + i, 2), "camera_show_" + i);

		BuildPlayer(prefabs);
		BuildCamera();
	}

	void BuildPlayer(GameObject prefabs)
	{
		Player = Object("PlayerGO", "Player", new Vector3(0, 0.5f, 0));
		Player.layer = PlayerLayer;
		CharacterController controller = Player.AddComponent<CharacterController>();
		// A capsule 2 high, centred 1 above the pivot, so its bottom is at the pivot, y 0.5. The
		// player therefore starts half a unit above the ground and drops onto it.
		controller.height = 2;
		controller.radius = 0.5f;
		controller.center = new Vector3(0, 1, 0);
		GameObject model = Child(Player, "player", null);
		Animation anims = model.AddComponent<Animation>();
		Material skin = model.AddComponent<Renderer>().material;
		GameObject modelRoot = Child(model, "ROOT", null);
		// One unit above the model's origin. PlayerBands anchors to it below.
		modelRoot.transform.localPosition = new Vector3(0, 1, 0);

		Player.AddComponent<PlayerKinematics>();
		// PlayerAnimations, PlayerInputs and PlayerContactsHandler are not added in this file.
		// These lines rely on those components being on Player once PlayerKinematics has been
		// added, so they must stay after that call.
		Player.GetComponent<PlayerAnimations>().playerAnimation = anims;
		// Two keys at value 1 make the curve return 1 at every time, since it is clamped outside
		// its keys.
		Player.GetComponent<PlayerInputs>().angularVelocity = new AnimationCurve(new Keyframe(0, 1), new Keyframe(1, 1));
		// 1 << 8 | 1 << 9 is 768, which covers the player and ground layers.
		Player.GetComponent<PlayerContactsHandler>().invalidHits = (1 << PlayerLayer) | (1 << GroundLayer);
		Player.AddComponent<PlayerObstructionsHandler>();
		Player.AddComponent<InputsPumpManager>();
		Player.AddComponent<HealthManager>();
		// Mud is looked up on layer 10 only (mask 1024), and nothing this builder makes is on that
		// layer.
		Player.AddComponent<MudController>().mask = 1 << MudLayer;
		Player.AddComponent<BalanceController>();
		Player.AddComponent<ArmEnergyController>().speed = 0.4f;
		Sounds(Player.AddComponent<PlayerSounds>());
		Player.AddComponent<FinalSceneController>();

		GameObject dust = Child(prefabs, "DustFx", null);
		dust.AddComponent<ParticleSystem>();
		// The dust object lives under Prefabs, not under the player.
		Player.AddComponent<DustFxBehaviour>().dustFx = dust;

		VariableTexturesManager textures = Player.AddComponent<VariableTexturesManager>();
		textures.baseTexture = new Texture2D(4, 4);
		textures.blendSources = new Texture[] { new Texture2D(4, 4), new Texture2D(4, 4), new Texture2D(4, 4) };
		// Points at the material of the model's Renderer made above.
		textures.playerMat = skin;

		GameObject bandsRoot = Child(Player, "bands_root", null);
		GameObject bandsEnd = Child(bandsRoot, "bands_end", null);
		PlayerBands bands = Player.AddComponent<PlayerBands>();
		bands.anchor = modelRoot.transform;
		// The band chain is two rigidbodies, root and end, nested under Player.
		bands.rootNode = bandsRoot.AddComponent<Rigidbody>();
		bands.lastNode = bandsEnd.AddComponent<Rigidbody>();
	}

	void BuildCamera()
	{
		// Starts 3 units up and 5 behind the origin, where the player starts.
		MainCamera = Object("MainCamera", "MainCamera", new Vector3(0, 3, -5));
		MainCamera.AddComponent<Camera>();
		MainCamera.AddComponent<Animation>();
		MainCamera.AddComponent<DepthOfField>();
		FiniteStateMachine fsm = MainCamera.AddComponent<FiniteStateMachine>();
		fsm.stateNames = CameraStates;
		MainCamera.AddComponent<AC2_CameraManager>();
		AC2_CameraStates states = MainCamera.AddComponent<AC2_CameraStates>();
		states.happySourceOffset = new Vector3(3, 1.5f, 3);
		states.happyTargetOffset = new Vector3(0, 1, 0);
		MainCamera.AddComponent<CameraInterpolator>();
		MainCamera.AddComponent<InterpolateState>();
		MainCamera.AddComponent<InterpolatedTimeEffects>();
		MainCamera.AddComponent<FollowCharacter>().player = Player;
		SlideCamera slide = MainCamera.AddComponent<SlideCamera>();
		slide.player = Player;
		slide.sourceOffset = new Vector3(0, 2, -4);
		slide.targetOffset = new Vector3(0, 1, 2);
		SuperRunCamera superRun = MainCamera.AddComponent<SuperRunCamera>();
		superRun.player = Player;
		superRun.sourceOffset = new Vector3(0, 2, -5);
		superRun.targetOffset = new Vector3(0, 1, 3);
		MainCamera.AddComponent<TrickCamera>().player = Player;
		MainCamera.AddComponent<RespawnCamera>();
		ObstaclesCamera obstacles = MainCamera.AddComponent<ObstaclesCamera>();
		obstacles.player = Player;
		// Chained assignment gives all four obstacle kinds the same source offset; the next line
		// gives them the same target offset.
		obstacles.sourceBarbedWireOffset = obstacles.sourceBalanceBarOffset = obstacles.sourceLadderStairOffset = obstacles.sourceFlagPoleOffset = new Vector3(3, 2, -2);
		obstacles.targetBarbedWireOffset = obstacles.targetBalanceBarOffset = obstacles.targetLadderStairOffset = obstacles.targetFlagPoleOffset = new Vector3(0, 1, 1);
		MainCamera.AddComponent<FinalCamera>().player = Player;
		Sounds(MainCamera.AddComponent<AC2_SoundsManager>());

		// The rain child is tagged Atmospheric and is also the only entry of AtmosphericFxs.
		GameObject rain = Child(MainCamera, "Rain", "Atmospheric");
		rain.AddComponent<ParticleSystem>();
		AtmosphericFxController weather = MainCamera.AddComponent<AtmosphericFxController>();
		weather.type = AtmosphericFxController.AtmosphericFxType.Rain;
		weather.AtmosphericFxs = new GameObject[] { rain };
	}

	/// <summary>
	/// Gives every sound field of a script a blank placeholder clip, named after the field.
	/// </summary>
	public static void Sounds(MonoBehaviour script)
	{
		// Only public instance fields are examined, inherited public ones included. Non-public
		// fields are left alone.
		foreach (FieldInfo f in script.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public))
		{
			// Other field types are skipped. An AudioClip[] field gets two clips; for example, a
			// field named jump gets jump1 and jump2. Run while a scene is building, this happens
			// before the script's Awake.
			if (f.FieldType == typeof(AudioClip))
				f.SetValue(script, AudioClip.Create(f.Name, 1));
			else if (f.FieldType == typeof(AudioClip[]))
				f.SetValue(script, new AudioClip[] { AudioClip.Create(f.Name + "1", 1), AudioClip.Create(f.Name + "2", 1) });
		}
	}

	public static AnimationClip Clip(string name, float length)
	{
		AnimationClip clip = new AnimationClip();
		clip.name = name;
		clip.length = length;
		return clip;
	}

	public static GameObject Object(string name, string tag, Vector3 position)
	{
		GameObject go = new GameObject(name);
		// A null tag leaves the object's default tag.
		if (tag != null) go.tag = tag;
		go.transform.position = position;
		return go;
	}

	public static GameObject Child(GameObject parent, string name, string tag)
	{
		// Created at the parent's world position and then parented. Unity's parenting keeps the
		// world position, so the child sits at the parent's origin.
		GameObject go = Object(name, tag, parent.transform.position);
		go.transform.parent = parent.transform;
		return go;
	}

	/// <summary>
	/// A solid box; obstacles and ground.
	/// </summary>
	public static GameObject Box(string name, Vector3 center, Vector3 size, int layer)
	{
		// center becomes the object's position, and the collider's own center stays at the object.
		GameObject go = Object(name, null, center);
		go.layer = layer;
		// size is the full extent, so half of it lies on each side of center.
		go.AddComponent<BoxCollider>().size = size;
		return go;
	}

	/// <summary>
	/// A trigger box, on the layer that rays pass through.
	/// </summary>
	public static GameObject Trigger(string name, Vector3 center, Vector3 size)
	{
		// Layer 2, so raycasts pass through triggers.
		GameObject go = Box(name, center, size, IgnoreRaycastLayer);
		go.GetComponent<BoxCollider>().isTrigger = true;
		return go;
	}
}
