using System;
using System.Globalization;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Starts the example's scene on a fresh engine with its own saved progress and English as the
/// player's language; the tests then drive it with the example's commands.
/// </summary>
public abstract class TestHost : IDisposable
{
	protected ExampleHost host;
	protected string prefsFile = Path.Combine(Path.GetTempPath(), "standin-prefs-" + Guid.NewGuid().ToString("N") + ".txt");

	protected TestHost()
	{
		CultureInfo.CurrentUICulture = new CultureInfo("en-US");
		PlayerPrefs.FilePath = prefsFile;
	}

	protected SceneBuilder Scene { get { return host.Scene; } }

	protected void Start(string level = "level_1", Action<SceneBuilder> extra = null)
	{
		host = new ExampleHost(level, extra);
		Run("wait 5");
	}

	/// <summary>
	/// A new game on level_1 with the gameplay started, as Play then Space do it.
	/// </summary>
	protected void Play(Action<SceneBuilder> extra = null)
	{
		Start("level_1", extra);
		Run("click btPlaySP");
		Run("key space");
	}

	/// <summary>
	/// Quits the running game through its popup and starts a new one, as Play does.
	/// </summary>
	protected void QuitAndPlayAgain()
	{
		Run("click btQuit");
		Run("click btYes");
		Run("click btPlaySP");
		Run("key space");
	}

	protected void Save(int level, int totalScore)
	{
		PlayerPrefs.SetInt("cl", level);
		PlayerPrefs.SetInt("ts", totalScore);
		PlayerPrefs.Save();
	}

	protected string Run(string command)
	{
		return host.Execute(command);
	}

	protected T Find<T>(string tag) where T : Component
	{
		return GameObject.FindGameObjectWithTag(tag).GetComponent<T>();
	}

	protected AC2_Interface Ui { get { return Find<AC2_Interface>("Interface"); } }
	protected AC2_GameManager Game { get { return Find<AC2_GameManager>("GameManagers"); } }
	protected PlayerKinematics Kinematics { get { return Find<PlayerKinematics>("Player"); } }
	protected AC2_CameraManager.CamStates CamState { get { return Find<AC2_CameraManager>("MainCamera").CamState; } }
	protected SBS.Core.TimeSource Clock { get { return TimeManager.Instance.MasterSource; } }

	protected static void Near(Vector3 expected, Vector3 actual, float tolerance = 0.05f)
	{
		Assert.True(Vector3.Distance(expected, actual) <= tolerance, "expected " + expected + ", was " + actual);
	}

	public void Dispose()
	{
		File.Delete(prefsFile);
	}
}
