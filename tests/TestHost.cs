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

	protected void Start(string level = "level_1")
	{
		host = new ExampleHost(level);
		Run("wait 5");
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

	public void Dispose()
	{
		File.Delete(prefsFile);
	}
}
