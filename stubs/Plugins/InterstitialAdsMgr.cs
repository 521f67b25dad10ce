// Stand-in for the interstitial (full-screen) ad service, which cannot run here: a shown ad prints and closes on the next frame.
using UnityEngine;

public class InterstitialAdsMgr : SingletonMono<InterstitialAdsMgr>
{
	// The frame the open ad was shown on; -1 when none is open.
	private int m_ShownFrame = -1;
	private bool m_Closed = false;

	/// <summary>
	/// An ad is ready from the first frame after this is made.
	/// </summary>
	public bool isLoadedInterstitial { get; private set; }

	public void ShowInterstitial()
	{
		m_Closed = false;
		m_ShownFrame = Time.frameCount;
		Debug.Log("Ads: interstitial shown");
	}

	/// <summary>
	/// True once a shown ad has closed.
	/// </summary>
	public bool IsClosedIntersticial()
	{
		return m_Closed;
	}

	private void Awake()
	{
		CheckAlreadyExists();
	}

	private void Start()
	{
		isLoadedInterstitial = true;
	}

	private void Update()
	{
		if(m_ShownFrame >= 0 && Time.frameCount > m_ShownFrame) {
			m_ShownFrame = -1;
			m_Closed = true;
			Debug.Log("Ads: interstitial closed");
		}
	}
}
