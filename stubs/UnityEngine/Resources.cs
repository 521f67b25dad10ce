// Stand-in for the Unity engine, which does not run here: Resources, holding the assets and prefabs the host registers.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public static class Resources
	{
		internal static Dictionary<string, Object> Assets = new Dictionary<string, Object>();

		public static T Load<T>(string path) where T : Object { return Load(path) as T; }
		public static Object Load(string path)
		{
			Object asset;
			return Assets.TryGetValue(path, out asset) ? asset : null;
		}

		// Every asset of that type directly under the folder, in the order the host registered them.
		public static T[] LoadAll<T>(string path) where T : Object
		{
			var list = new List<T>();
			foreach(KeyValuePair<string, Object> pair in Assets) {
				int slash = pair.Key.LastIndexOf('/');
				string folder = slash < 0 ? "" : pair.Key.Substring(0, slash);
				if(folder == path && pair.Value is T t) {
					list.Add(t);
				}
			}
			return list.ToArray();
		}

		public static Object GetBuiltinResource(Type type, string path)
		{
			var asset = (Object)Activator.CreateInstance(type, true);
			asset.name = path;
			return asset;
		}

		public static AsyncOperation UnloadUnusedAssets() { return new AsyncOperation { isDone = true, progress = 1f }; }
	}
}
