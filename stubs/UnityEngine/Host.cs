// Stand-in for the Unity engine, which does not run here: the host's side of it (what a Unity player does for a game
// and does not show to scripts): registering scenes and assets, setting serialized fields, the frame loop, taps and
// device settings.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace UnityEngine
{
	public static class Host
	{
		public const float FrameTime = 1f / 60f;
		static float s_FixedTime;

		public static SystemLanguage language = SystemLanguage.English;
		public static NetworkReachability network = NetworkReachability.ReachableViaLocalAreaNetwork;
		public static RuntimePlatform platform = RuntimePlatform.Android;
		public static string dataPath = "save";

		public static void RegisterScene(string name, Action build) { SceneManager.Builders[name] = build; }
		public static void RegisterAsset(string path, Object asset) { Resources.Assets[path] = asset; }
		public static void RegisterPrefab(string path, Func<GameObject> build)
		{
			int slash = path.LastIndexOf('/');
			GameObject template = Engine.MakeTemplate(path.Substring(slash + 1));
			template.m_PrefabBuilder = build;
			Resources.Assets[path] = template;
		}

		// Sets a field as a scene file would, private ones and those of base classes included.
		public static void SetField(object target, string field, object value)
		{
			foreach(MemberInfo m in Members(target.GetType(), field)) {
				if(m is FieldInfo fi) {
					fi.SetValue(target, value);
					return;
				}
			}
			throw new MissingFieldException(target.GetType().Name, field);
		}

		// The instance members of that name, whatever their visibility, on the type and then on each base type.
		internal static IEnumerable<MemberInfo> Members(Type type, string name)
		{
			for(Type t = type; t != null; t = t.BaseType) {
				foreach(MemberInfo m in t.GetMember(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) {
					yield return m;
				}
			}
		}

		public static void SetDefaultState(Animator animator, string state) { animator.defaultState = state; }
		public static void AddAnimationEvent(Animator animator, string state, string method, float normalizedTime)
		{
			animator.AddEvent(state, method, normalizedTime);
		}

		public static void LoadFirstScene(string name)
		{
			SceneManager.LoadScene(name);
			Frame();
		}

		// One frame as a Unity player runs it: scene loads, Start, fixed steps with physics, Update, coroutines,
		// engine components, end-of-frame destroys.
		public static void Frame()
		{
			Time.frameCount++;
			Time.deltaTime = FrameTime;
			Time.time += FrameTime;
			SceneManager.Process();

			foreach(MonoBehaviour mb in Object.Live<MonoBehaviour>()) {
				if(mb.enabled && !mb.m_Started && mb.m_Awoken) {
					mb.m_Started = true;
					Engine.Call(mb, "Start", null);
				}
			}
			s_FixedTime += FrameTime;
			while(s_FixedTime >= Time.fixedDeltaTime - 1e-5f) {
				s_FixedTime -= Time.fixedDeltaTime;
				foreach(MonoBehaviour mb in Object.Live<MonoBehaviour>()) {
					if(mb.enabled && mb.m_Started) {
						Engine.Call(mb, "FixedUpdate", null);
					}
				}
				Physics2D.Simulate(Time.fixedDeltaTime);
			}
			foreach(MonoBehaviour mb in Object.Live<MonoBehaviour>()) {
				if(mb.enabled && mb.m_Started && !mb.m_Destroyed) {
					Engine.Call(mb, "Update", null);
				}
			}
			Engine.RunCoroutines();
			foreach(Component c in Object.Live<Component>()) {
				if(!(c is Behaviour b) || b.enabled) {
					c.EngineTick(FrameTime);
				}
			}
			Engine.FlushDestroys();
			Input.s_MouseDown = false;
			Input.s_Keys.Clear();
		}

		public static void Run(float seconds)
		{
			int frames = (int)Math.Round(seconds / FrameTime);
			for(int i = 0; i < frames; ++i) {
				Frame();
			}
		}

		public static void Click() { Input.s_MouseDown = true; }
		public static void HoldKey(KeyCode key) { Input.s_Keys.Add(key); }

		// Presses a Button or Toggle as a tap would, when the tap can reach it; else says why not.
		public static string Tap(GameObject target)
		{
			string reason = TapBlock(target);
			if(reason != null) {
				return reason;
			}
			Button button = target.GetComponent<Button>();
			if(button != null) {
				button.onClick.Invoke();
			} else {
				Toggle toggle = target.GetComponent<Toggle>();
				toggle.isOn = !toggle.isOn;
			}
			return null;
		}

		// Why a tap would not reach the Button or Toggle on target, or null when it would.
		public static string TapBlock(GameObject target)
		{
			if(target == null) {
				return "not found";
			}
			Button button = target.GetComponent<Button>();
			Toggle toggle = target.GetComponent<Toggle>();
			if(button == null && toggle == null) {
				return "no button";
			}
			if(!target.activeInHierarchy) {
				return "inactive";
			}
			if(button != null ? !button.interactable : !toggle.interactable) {
				return "not interactable";
			}
			Canvas canvas = target.GetComponentInParent<Canvas>();
			GraphicRaycaster raycaster = canvas == null ? null : canvas.GetComponent<GraphicRaycaster>();
			if(raycaster == null || !raycaster.enabled) {
				return "input off";
			}
			return null;
		}

		// A fresh world: every scene and object gone, the clock and input back at zero (tests).
		public static void Reset()
		{
			Engine.Clear();
			SceneManager.Clear();
			Time.time = 0f;
			Time.frameCount = 0;
			Time.s_LevelLoadTime = 0f;
			s_FixedTime = 0f;
			Input.s_MouseDown = false;
			Input.s_Keys.Clear();
		}
	}
}
