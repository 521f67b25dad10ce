using System;
using System.IO;
using UnityEngine;
using Xunit;

// The engine and the game keep their state in statics, as Unity's do: the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// A fresh run of the game for one test: the engine reset, the host's scenes and assets registered,
/// a new save folder, and everything printed kept for the test to read.
/// </summary>
public sealed class World : IDisposable
{
	readonly StringWriter m_Out = new StringWriter();
	readonly TextWriter m_OldOut = Console.Out;
	public readonly string DataDir = Path.Combine(Path.GetTempPath(), "hole-test-" + Guid.NewGuid().ToString("N"));

	public World()
	{
		Host.Reset();
		Host.language = SystemLanguage.English;
		Host.network = NetworkReachability.ReachableViaLocalAreaNetwork;
		Host.platform = RuntimePlatform.Android;
		Directory.CreateDirectory(DataDir);
		Host.dataPath = DataDir;
		UserData.developStageScreenShotMode = false;
		AutoScreenShot.crStageNo = STAGE.TUTORIAL1;
		GameHost.Register();
		Console.SetOut(m_Out);
	}

	/// <summary>Everything printed since the world was made (or since the last Clear).</summary>
	public string Output { get { return m_Out.ToString(); } }
	public void ClearOutput() { m_Out.GetStringBuilder().Clear(); }

	public void Start(string scene = "Boot") { GameHost.LoadFirstScene(scene); }

	/// <summary>Runs typed commands as the host example reads them.</summary>
	public void Do(params string[] commands)
	{
		foreach(string command in commands) {
			GameHost.Execute(command, m_Out);
		}
	}

	public void Wait(float seconds) { Host.Run(seconds); }

	/// <summary>Taps the button at that path; the tap must reach it.</summary>
	public void Tap(string path)
	{
		Assert.Null(Host.Tap(GameHost.FindPath(path)));
		Host.Frame();
	}

	/// <summary>Boots a fresh save and waits on the title menu.</summary>
	public void ToTitleMenu()
	{
		Start();
		Wait(8f);
	}

	public static GameObject Find(string path) { return GameHost.FindPath(path); }
	public static bool Active(string path) { GameObject go = GameHost.FindPath(path); return go != null && go.activeInHierarchy; }

	public void Dispose()
	{
		Console.SetOut(m_OldOut);
		Host.Reset();
		try {
			Directory.Delete(DataDir, true);
		} catch(IOException) {
		}
	}
}
