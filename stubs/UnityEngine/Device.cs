// Stand-in for the Unity engine, which does not run here: time, input, the device (application, screen), camera and log.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public static class Time
	{
		internal static float s_LevelLoadTime;
		public static float deltaTime { get; internal set; }
		public static float time { get; internal set; }
		public static float fixedDeltaTime { get; } = 0.02f;
		public static int frameCount { get; internal set; }
		public static float timeSinceLevelLoad { get { return time - s_LevelLoadTime; } }
	}

	public enum KeyCode {
		Space = 32,
	}

	public static class Input
	{
		internal static bool s_MouseDown;
		internal static HashSet<KeyCode> s_Keys = new HashSet<KeyCode>();
		public static bool simulateMouseWithTouches { get; set; } = true;
		/// <summary>
		/// Only button 0 can read as down here; Unity also reports buttons 1 and 2.
		/// </summary>
		public static bool GetMouseButtonDown(int button) { return button == 0 && s_MouseDown; }
		public static bool GetKey(KeyCode key) { return s_Keys.Contains(key); }
	}

	public enum SystemLanguage {
		Afrikaans, Arabic, Basque, Belarusian, Bulgarian, Catalan, Chinese, Czech, Danish, Dutch, English, Estonian,
		Faroese, Finnish, French, German, Greek, Hebrew, Hugarian, Icelandic, Indonesian, Italian, Japanese, Korean,
		Latvian, Lithuanian, Norwegian, Polish, Portuguese, Romanian, Russian, SerboCroatian, Slovak, Slovenian, Spanish,
		Swedish, Thai, Turkish, Ukrainian, Vietnamese, ChineseSimplified, ChineseTraditional, Unknown,
	}

	public enum NetworkReachability {
		NotReachable = 0,
		ReachableViaLocalAreaNetwork = 2,
	}

	public enum RuntimePlatform {
		IPhonePlayer = 8,
		Android = 11,
		LinuxPlayer = 13,
	}

	public static class Application
	{
		public static SystemLanguage systemLanguage { get { return Host.language; } }
		public static NetworkReachability internetReachability { get { return Host.network; } }
		public static RuntimePlatform platform { get { return Host.platform; } }
		public static string persistentDataPath { get { return Host.dataPath; } }
		public static int targetFrameRate { get; set; } = -1;
		/// <summary>
		/// Only logs the link; Unity opens it on the device.
		/// </summary>
		public static void OpenURL(string url) { Debug.Log("OpenURL: " + url); }
	}

	// A phone's portrait screen, in pixels.
	public static class Screen
	{
		public static int width { get { return 750; } }
		public static int height { get { return 1334; } }
	}

	public class Camera : Behaviour
	{
		// The enabled camera of an active object tagged MainCamera.
		public static Camera main {
			get {
				foreach(Camera cam in Object.Live<Camera>()) {
					if(cam.enabled && cam.CompareTag("MainCamera")) {
						return cam;
					}
				}
				return null;
			}
		}

		// One world unit is one screen pixel; the camera's x and y are at the screen centre.
		public Vector3 WorldToScreenPoint(Vector3 p)
		{
			Vector3 c = transform.position;
			// The camera's rotation and projection are ignored here, unlike Unity: a point 100
			// units right of the camera gives x = 375 + 100 = 475.
			return new Vector3(p.x - c.x + Screen.width * 0.5f, p.y - c.y + Screen.height * 0.5f, p.z - c.z);
		}
		public Vector3 WorldToViewportPoint(Vector3 p)
		{
			Vector3 s = WorldToScreenPoint(p);
			return new Vector3(s.x / Screen.width, s.y / Screen.height, s.z);
		}
	}

	public static class Debug
	{
		public static void Log(object message) { Console.Out.WriteLine(message); }
		public static void LogWarning(object message) { Console.Out.WriteLine(message); }
		public static void LogError(object message) { Console.Error.WriteLine(message); }
	}
}
