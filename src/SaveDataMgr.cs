using System.IO;
using System.Text.Json;
using System.Text.Json.Serialization;
using UnityEngine;

/// <summary>
/// One save file in Application.persistentDataPath, written as JSON with public fields included.
/// </summary>
public static class SaveDataMgr
{
	private static string m_FileName = "savedata";

	// Replace: a loaded list takes the place of the one the constructor made instead of being
	// appended to it.
	private static readonly JsonSerializerOptions m_Options = new JsonSerializerOptions {
		IncludeFields = true,
		PreferredObjectCreationHandling = JsonObjectCreationHandling.Replace,
	};

	private static string path {
		get {
			return Path.Combine(Application.persistentDataPath, m_FileName);
		}
	}

	public static void SetFileName(string fileName)
	{
		m_FileName = fileName;
	}

	public static void Save<T>(T data)
	{
		string dir = Path.GetDirectoryName(path);
		if(!string.IsNullOrEmpty(dir)) {
			Directory.CreateDirectory(dir);
		}
		File.WriteAllText(path, JsonSerializer.Serialize(data, m_Options));
	}

	/// <summary>
	/// new T() when there is no file.
	/// </summary>
	public static T Load<T>() where T : new()
	{
		if(!File.Exists(path)) {
			return new T();
		}
		return JsonSerializer.Deserialize<T>(File.ReadAllText(path), m_Options);
	}
}
