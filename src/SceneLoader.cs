using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Scene loads through SceneManager. LoadAsync and LoadAdditiveAsync hold activation until
/// TransScene; the TransitionImmediately forms activate as soon as the scene is ready.
/// </summary>
public static class SceneLoader
{
	public const string Title = "Title";

	// The most recent load; isLoaded and TransScene refer to it.
	private static AsyncOperation m_Loading = null;
	// The scene last asked to unload and its operation, so a repeated Unload can be told apart.
	private static Scene m_UnloadingScene;
	private static AsyncOperation m_Unloading = null;

	/// <summary>
	/// The pending load is ready to activate (or has activated).
	/// </summary>
	public static bool isLoaded {
		get {
			return m_Loading != null && m_Loading.progress >= 0.9f;
		}
	}

	public static void LoadAsync(string name)
	{
		Load(name, LoadSceneMode.Single, false);
	}

	public static void LoadAdditiveAsync(string name)
	{
		Load(name, LoadSceneMode.Additive, false);
	}

	public static void LoadAsyncTransitionImmediately(string name)
	{
		Load(name, LoadSceneMode.Single, true);
	}

	public static void LoadAdditiveAsyncTransitionImmediately(string name)
	{
		Load(name, LoadSceneMode.Additive, true);
	}

	public static void TransScene()
	{
		if(m_Loading != null) {
			m_Loading.allowSceneActivation = true;
		}
	}

	/// <summary>
	/// A second call while the scene is still going does nothing.
	/// </summary>
	public static void Unload(string name)
	{
		Scene scene = SceneManager.GetSceneByName(name);
		if(!scene.IsValid()) {
			return;
		}
		if(m_Unloading != null && !m_Unloading.isDone && scene.Equals(m_UnloadingScene)) {
			return;
		}
		AsyncOperation op = SceneManager.UnloadSceneAsync(scene);
		if(op != null) {
			m_UnloadingScene = scene;
			m_Unloading = op;
		}
	}

	private static void Load(string name, LoadSceneMode mode, bool activate)
	{
		m_Loading = SceneManager.LoadSceneAsync(name, mode);
		if(m_Loading != null) {
			m_Loading.allowSceneActivation = activate;
		}
	}
}
