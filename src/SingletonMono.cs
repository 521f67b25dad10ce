using UnityEngine;

/// <summary>
/// One instance of T per run. Instance is the registered one, else one found in the loaded scenes,
/// else a new GameObject named after T with a T added. A destroyed instance compares equal to null,
/// so it is looked up again after a reset.
/// </summary>
public class SingletonMono<T> : MonoBehaviour where T : MonoBehaviour
{
	private static T m_Instance = null;

	public static T Instance {
		get {
			if(m_Instance == null) {
				m_Instance = FindObjectOfType<T>();
			}
			if(m_Instance == null) {
				// The new component's Awake runs inside AddComponent and may register it first.
				T created = new GameObject(typeof(T).Name).AddComponent<T>();
				if(m_Instance == null) {
					m_Instance = created;
				}
			}
			return m_Instance;
		}
	}

	public static T I()
	{
		return Instance;
	}

	/// <summary>
	/// Registers this and keeps it across scene loads when no other instance is registered, and
	/// returns false; destroys this GameObject and returns true when another one is.
	/// </summary>
	protected bool CheckAlreadyExists()
	{
		if(m_Instance == null || m_Instance == this) {
			m_Instance = this as T;
			DontDestroyOnLoad(gameObject);
			return false;
		}
		Destroy(gameObject);
		return true;
	}

	protected void DestroyOnAwake()
	{
		Destroy(gameObject);
	}
}
