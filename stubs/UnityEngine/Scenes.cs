// Stand-in for the Unity engine, which does not run here: scenes, built by the host's registered builders.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class AsyncOperation : YieldInstruction
	{
		public bool isDone { get; internal set; }
		public float progress { get; internal set; }
		public bool allowSceneActivation { get; set; } = true;
		internal bool m_Seen;
	}
}

namespace UnityEngine.SceneManagement
{
	public enum LoadSceneMode {
		Single = 0,
		Additive = 1,
	}

	// One loaded, loading or unloaded scene; Scene is a handle to it, so its state reads live.
	internal class SceneData
	{
		internal string m_Name;
		internal bool m_Valid = true;
		internal bool m_Loaded;
		internal bool m_Unloading;
	}

	public struct Scene
	{
		internal SceneData m_Data;
		internal Scene(SceneData data) { m_Data = data; }

		public string name { get { return m_Data == null ? null : m_Data.m_Name; } }
		public bool isLoaded { get { return m_Data != null && m_Data.m_Loaded; } }
		public bool IsValid() { return m_Data != null && m_Data.m_Valid; }

		/// <summary>
		/// This stub never throws for a scene that is not loaded or not valid; it just returns the
		/// root objects whose scene data matches. Unity throws an ArgumentException in that case.
		/// </summary>
		public GameObject[] GetRootGameObjects()
		{
			var list = new List<GameObject>();
			foreach(GameObject go in Engine.Objects) {
				if(go.transform.parent == null && go.m_Scene == m_Data) {
					list.Add(go);
				}
			}
			return list.ToArray();
		}
	}

	public static class SceneManager
	{
		class Request
		{
			internal SceneData m_Scene;
			internal LoadSceneMode m_Mode;
			internal AsyncOperation m_Op;
			internal bool m_Unload;
		}

		internal static Dictionary<string, Action> Builders = new Dictionary<string, Action>();
		internal static SceneData DontDestroyScene = new SceneData { m_Name = "DontDestroyOnLoad", m_Loaded = true };
		internal static SceneData ActiveSceneData;
		static List<SceneData> s_Scenes = new List<SceneData>();
		static List<Request> s_Requests = new List<Request>();

		public static Scene GetSceneByName(string name)
		{
			for(int i = s_Scenes.Count - 1; i >= 0; --i) {
				if(s_Scenes[i].m_Name == name && s_Scenes[i].m_Valid) {
					return new Scene(s_Scenes[i]);
				}
			}
			return new Scene();
		}

		// Loading completes at the start of the next frame, as Unity's does.
		public static void LoadScene(string sceneName, LoadSceneMode mode = LoadSceneMode.Single)
		{
			AsyncOperation op = LoadSceneAsync(sceneName, mode);
			if(op != null) {
				op.m_Seen = true;
			}
		}

		public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode = LoadSceneMode.Single)
		{
			if(!Builders.ContainsKey(sceneName)) {
				Debug.LogError("Scene '" + sceneName + "' couldn't be loaded because it has not been added to the build settings.");
				return null;
			}
			var data = new SceneData { m_Name = sceneName };
			s_Scenes.Add(data);
			var op = new AsyncOperation();
			s_Requests.Add(new Request { m_Scene = data, m_Mode = mode, m_Op = op });
			return op;
		}

		public static AsyncOperation UnloadSceneAsync(string sceneName) { return UnloadSceneAsync(GetSceneByName(sceneName)); }
		public static AsyncOperation UnloadSceneAsync(Scene scene)
		{
			// The only loaded scene can be queued for unloading here. Unity does not support
			// unloading the last loaded scene and returns no operation for it.
			if(!scene.IsValid() || scene.m_Data.m_Unloading) {
				return null;
			}
			scene.m_Data.m_Unloading = true;
			var op = new AsyncOperation();
			s_Requests.Add(new Request { m_Scene = scene.m_Data, m_Op = op, m_Unload = true });
			return op;
		}

		// Called by the frame loop at the start of each frame: a request seen for one frame stands at 0.9 and then
		// loads once its activation is allowed.
		internal static void Process()
		{
			foreach(Request req in s_Requests.ToArray()) {
				if(!req.m_Op.m_Seen) {
					req.m_Op.m_Seen = true;
					req.m_Op.progress = 0.9f;
					continue;
				}
				if(req.m_Unload) {
					s_Requests.Remove(req);
					Unload(req.m_Scene);
					Done(req.m_Op);
				} else if(req.m_Op.allowSceneActivation) {
					s_Requests.Remove(req);
					Load(req.m_Scene, req.m_Mode);
					Done(req.m_Op);
				}
			}
		}

		static void Done(AsyncOperation op)
		{
			op.progress = 1f;
			op.isDone = true;
		}

		static void Load(SceneData data, LoadSceneMode mode)
		{
			if(mode == LoadSceneMode.Single) {
				foreach(SceneData other in s_Scenes.ToArray()) {
					if(other != data && other.m_Loaded) {
						Unload(other);
					}
				}
				Time.s_LevelLoadTime = Time.time;
			}
			data.m_Loaded = true;
			if(mode == LoadSceneMode.Single || ActiveSceneData == null || !ActiveSceneData.m_Loaded) {
				ActiveSceneData = data;
			}
			Engine.Build(() => { Builders[data.m_Name](); return null; }, data);
		}

		static void Unload(SceneData data)
		{
			foreach(GameObject go in Engine.Objects.ToArray()) {
				if(go.transform.parent == null && go.m_Scene == data) {
					Engine.DestroyNow(go);
				}
			}
			data.m_Loaded = false;
			data.m_Valid = false;
			s_Scenes.Remove(data);
			if(ActiveSceneData == data) {
				ActiveSceneData = null;
				foreach(SceneData other in s_Scenes) {
					if(other.m_Loaded) {
						ActiveSceneData = other;
					}
				}
			}
		}

		internal static void Clear()
		{
			s_Scenes.Clear();
			s_Requests.Clear();
			ActiveSceneData = null;
			DontDestroyScene = new SceneData { m_Name = "DontDestroyOnLoad", m_Loaded = true };
		}
	}
}
