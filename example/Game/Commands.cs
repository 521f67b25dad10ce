using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// The typed commands: the player's hand on the device. Every input command takes one frame, as a
/// touch or a key press is seen by the frame that follows it.
/// </summary>
public static partial class GameHost
{
	public const string Usage =
		"wait SECONDS | tap PATH | dialog ok|cancel | scroll N | key NAME | click | show [PATH] | " +
		"set language NAME | set network on|off | set signin on|off | quit";

	/// <summary>
	/// Runs one typed command, echoing it as "> command" and writing what it has to say to output.
	/// Returns false when the command is quit.
	/// </summary>
	public static bool Execute(string line, TextWriter output)
	{
		line = line.Trim();
		if(line.Length == 0) {
			return true;
		}
		output.WriteLine("> " + line);

		string[] words = line.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
		string arg = line.Substring(words[0].Length).Trim();
		switch(words[0]) {
		case "quit":
			return false;
		case "wait":
			float seconds;
			if(!float.TryParse(arg, NumberStyles.Float, CultureInfo.InvariantCulture, out seconds) || seconds < 0f) {
				output.WriteLine("wait: seconds expected");
				break;
			}
			Host.Run(seconds);
			break;
		case "tap":
			Tap(arg, output);
			break;
		case "dialog":
			if(arg != "ok" && arg != "cancel") {
				output.WriteLine("dialog: ok or cancel expected");
				break;
			}
			if(!PlatformDialog.isOpen) {
				output.WriteLine("dialog: none open");
				break;
			}
			PlatformDialog.Press(arg == "ok");
			Host.Frame();
			break;
		case "scroll":
			Scroll(arg, output);
			break;
		case "key":
			KeyCode key;
			if(!Enum.TryParse(arg, out key)) {
				output.WriteLine("key: unknown key " + arg);
				break;
			}
			Host.HoldKey(key);
			Host.Frame();
			break;
		case "click":
			Host.Click();
			Host.Frame();
			break;
		case "show":
			Show(arg, output);
			break;
		case "set":
			Set(words, output);
			break;
		default:
			output.WriteLine("unknown command; commands: " + Usage);
			break;
		}
		return true;
	}

	private static void Tap(string path, TextWriter output)
	{
		string reason = Host.Tap(FindPath(path));
		if(reason != null) {
			output.WriteLine("tap: " + reason);
			return;
		}
		Host.Frame();
	}

	// A drag of the shop's scroll view that lets go with page N in the middle; its snap takes over.
	private static void Scroll(string arg, TextWriter output)
	{
		ScrollSnapSelector snap = UnityEngine.Object.FindObjectOfType<ScrollSnapSelector>();
		if(snap == null) {
			output.WriteLine("scroll: no scroll view");
			return;
		}
		int page;
		if(!int.TryParse(arg, out page) || page < 0 || page >= snap.horizontalPages) {
			output.WriteLine("scroll: page 0 to " + (snap.horizontalPages - 1) + " expected");
			return;
		}
		ScrollRect scroll = snap.GetComponent<ScrollRect>();
		scroll.horizontalNormalizedPosition = snap.horizontalPages > 1 ? (float)page / (snap.horizontalPages - 1) : 0f;
		Host.Frame();
	}

	private static void Set(string[] words, TextWriter output)
	{
		string what = words.Length > 1 ? words[1] : "";
		string value = words.Length > 2 ? words[2] : "";
		switch(what) {
		case "language":
			SystemLanguage language;
			if(!Enum.TryParse(value, out language)) {
				output.WriteLine("set: unknown language " + value);
				return;
			}
			Host.language = language;
			break;
		case "network":
			if(value != "on" && value != "off") {
				output.WriteLine("set: on or off expected");
				return;
			}
			Host.network = value == "on" ? NetworkReachability.ReachableViaLocalAreaNetwork : NetworkReachability.NotReachable;
			break;
		case "signin":
			if(value != "on" && value != "off") {
				output.WriteLine("set: on or off expected");
				return;
			}
			SingletonMono<ElnebexGameCenter.ElnebexGameCenter>.I().signInAllowed = value == "on";
			break;
		default:
			output.WriteLine("set: language, network or signin expected");
			break;
		}
	}

	//-- the screen

	/// <summary>
	/// Prints every active object of the loaded scenes (under PATH when given), one line each: its
	/// path, its Text, its NumImgCtrl number, its sprite and whether its Button or Toggle can be
	/// tapped (else why not).
	/// </summary>
	public static void Show(string path, TextWriter output)
	{
		if(!string.IsNullOrEmpty(path)) {
			GameObject from = FindPath(path);
			if(from == null) {
				output.WriteLine("show: not found");
				return;
			}
			ShowTree(from.transform, path.TrimEnd('/'), output);
			return;
		}
		List<GameObject> roots = Roots();
		foreach(GameObject root in roots) {
			ShowTree(root.transform, "/" + PathName(root.transform, roots), output);
		}
	}

	private static void ShowTree(Transform t, string path, TextWriter output)
	{
		if(!t.gameObject.activeInHierarchy) {
			return;
		}
		output.WriteLine(path + Describe(t.gameObject));
		var siblings = new List<GameObject>();
		for(int i = 0; i < t.childCount; ++i) {
			siblings.Add(t.GetChild(i).gameObject);
		}
		foreach(GameObject child in siblings) {
			ShowTree(child.transform, path + "/" + PathName(child.transform, siblings), output);
		}
	}

	private static string Describe(GameObject go)
	{
		var text = new StringBuilder();
		Text label = go.GetComponent<Text>();
		if(label != null && label.enabled) {
			text.Append(" text=\"" + label.text + "\"");
		}
		NumImgCtrl number = go.GetComponent<NumImgCtrl>();
		if(number != null) {
			text.Append(" number=" + number.m_CurrentNumber);
			if(number.m_AimNumber != number.m_CurrentNumber) {
				text.Append("->" + number.m_AimNumber);
			}
		}
		Image image = go.GetComponent<Image>();
		SpriteRenderer sprite = go.GetComponent<SpriteRenderer>();
		if(image != null && image.enabled && image.sprite != null) {
			text.Append(" sprite=" + image.sprite.name);
		} else if(sprite != null && sprite.sprite != null) {
			text.Append(" sprite=" + sprite.sprite.name);
		}
		Toggle toggle = go.GetComponent<Toggle>();
		if(go.GetComponent<Button>() != null) {
			text.Append(" [button" + TapState(go) + "]");
		} else if(toggle != null) {
			text.Append(" [toggle " + (toggle.isOn ? "on" : "off") + TapState(go) + "]");
		}
		return text.ToString();
	}

	// ": reason" when a tap would not reach the object's Button or Toggle, as Host.Tap decides.
	private static string TapState(GameObject go)
	{
		string reason = Host.TapBlock(go);
		return reason == null ? "" : ": " + reason;
	}

	//-- paths

	/// <summary>
	/// The object at a path as Show prints it: names from a scene root down, inactive objects
	/// included; a name shared by siblings takes its place among them as "name[i]".
	/// </summary>
	public static GameObject FindPath(string path)
	{
		string[] parts = path.Trim().Trim('/').Split('/');
		if(parts.Length == 0 || parts[0].Length == 0) {
			return null;
		}
		GameObject current = Pick(Roots(), parts[0]);
		for(int i = 1; i < parts.Length && current != null; ++i) {
			var children = new List<GameObject>();
			for(int c = 0; c < current.transform.childCount; ++c) {
				children.Add(current.transform.GetChild(c).gameObject);
			}
			current = Pick(children, parts[i]);
		}
		return current;
	}

	private static GameObject Pick(List<GameObject> candidates, string part)
	{
		string name = part;
		int index = 0;
		int open = part.LastIndexOf('[');
		if(open > 0 && part.EndsWith("]") && int.TryParse(part.Substring(open + 1, part.Length - open - 2), out index)) {
			name = part.Substring(0, open);
		}
		foreach(GameObject go in candidates) {
			if(go.name == name) {
				if(index == 0) {
					return go;
				}
				--index;
			}
		}
		return null;
	}

	private static string PathName(Transform t, List<GameObject> siblings)
	{
		int index = 0;
		int count = 0;
		foreach(GameObject go in siblings) {
			if(go.name == t.name) {
				if(go == t.gameObject) {
					index = count;
				}
				++count;
			}
		}
		return count > 1 ? t.name + "[" + index + "]" : t.name;
	}

	// The root objects of every loaded scene, inactive ones too, scenes in the order their objects
	// were made (the objects kept across loads come first).
	private static List<GameObject> Roots()
	{
		var scenes = new List<Scene>();
		foreach(Transform t in UnityEngine.Object.FindObjectsOfType<Transform>()) {
			Scene scene = t.gameObject.scene;
			if(scene.IsValid() && !scenes.Contains(scene)) {
				scenes.Add(scene);
			}
		}
		foreach(string name in m_SceneNames) {
			Scene scene = SceneManager.GetSceneByName(name);
			if(scene.isLoaded && !scenes.Contains(scene)) {
				scenes.Add(scene);
			}
		}
		var roots = new List<GameObject>();
		foreach(Scene scene in scenes) {
			roots.AddRange(scene.GetRootGameObjects());
		}
		return roots;
	}
}
