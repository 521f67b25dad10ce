using System.IO;
using System.Text.Json;
using UnityEngine;

/// <summary>
/// One save file in Application.persistentDataPath, written as JSON with public fields included.
/// </summary>
public static class SaveDataMgr
{
	private static string m_FileName = "savedata";

	private static readonly JsonSerializerOptions m_Options = new JsonSerializerOptions {
		IncludeFields = true,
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
