// Stand-in for the banner ad service, which cannot run here: it prints each banner it is asked to show or hide.
using System;
using UnityEngine;

public class BannerAdsMgr : SingletonMono<BannerAdsMgr>
{
	public enum Type {
		BannerTop,
		BannerBottom,
		Rectangle,
	}

	private Func<bool> m_CheckNoAds = null;

	/// <summary>
	/// The banners are ready from the first frame after this is made.
	/// </summary>
	public bool isLoaded { get; private set; }

	/// <summary>
	/// While the function returns true, Show shows nothing.
	/// </summary>
	public void SetCheckNoAdsFunction(Func<bool> checkNoAds)
	{
		m_CheckNoAds = checkNoAds;
	}

	public void Show(Type type)
	{
		if(m_CheckNoAds != null && m_CheckNoAds()) {
			Debug.Log("Ads: banner " + type + " not shown (no ads)");
			return;
		}
		Debug.Log("Ads: banner " + type + " shown");
	}

	public void Hide(Type type)
	{
		Debug.Log("Ads: banner " + type + " hidden");
	}

	private void Awake()
	{
		CheckAlreadyExists();
	}

	private void Start()
	{
		isLoaded = true;
	}
}
