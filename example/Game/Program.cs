using System;
using System.IO;
using UnityEngine;

/// <summary>
/// Starts the game as a Unity player would: the first scene, then one typed command a line from
/// standard input until quit or the end of input.
/// Usage: Game [SCENE] [--data DIR]  (SCENE defaults to Boot, DIR to "save").
/// </summary>
public static class Program
{
	public static int Main(string[] args)
	{
		string scene = "Boot";
		string data = "save";
		bool sceneGiven = false;
		for(int i = 0; i < args.Length; ++i) {
			if(args[i] == "--data" && i + 1 < args.Length) {
				data = args[++i];
			} else if(!args[i].StartsWith("--") && !sceneGiven) {
				scene = args[i];
				sceneGiven = true;
			} else {
				Console.Error.WriteLine("usage: Game [SCENE] [--data DIR]");
				return 2;
			}
		}

		GameHost.Register();
		if(!GameHost.sceneNames.Contains(scene)) {
			Console.Error.WriteLine("unknown scene: " + scene);
			return 2;
		}
		// The device's save folder always exists.
		Host.dataPath = Path.GetFullPath(data);
		Directory.CreateDirectory(Host.dataPath);

		GameHost.LoadFirstScene(scene);

		string line;
		while((line = Console.ReadLine()) != null) {
			if(!GameHost.Execute(line, Console.Out)) {
				break;
			}
		}
		return 0;
	}
}
