// Stand-in for the studio's panel of its other apps, which cannot run here: it opens, prints, and closes on its close button.
using UnityEngine;

public class MetroAds : MonoBehaviour
{
	private bool m_Open = false;

	/// <summary>
	/// True until the panel is shown and again once it is closed.
	/// </summary>
	public bool isHidden {
		get {
			return !m_Open;
		}
	}

	public void Show()
	{
		m_Open = true;
		Debug.Log("MetroAds: panel shown");
	}

	/// <summary>
	/// For the panel's close button.
	/// </summary>
	public void Close()
	{
		m_Open = false;
		Debug.Log("MetroAds: panel closed");
	}
}
