// Stand-in for the rewarded video ad services (AdColony, Unity Ads), which cannot run here: a video plays to its end at once.
using System;
using UnityEngine;

public class VideoAdsDispatcher
{
	public enum AdsServiceType {
		None,
		AdColony,
		UnityAds,
	}

	private bool m_Enabled;

	/// <summary>
	/// Called with true when a video has played to its end.
	/// </summary>
	public Action<bool> onVideoFinish;

	public VideoAdsDispatcher(bool enabled)
	{
		m_Enabled = enabled;
	}

	/// <summary>
	/// None when not enabled; AdColony while its daily count allows, else Unity Ads.
	/// </summary>
	public AdsServiceType adsServiceType {
		get {
			if(!m_Enabled) {
				return AdsServiceType.None;
			}
			if(SingletonMono<UserData>.I().CheckAuth_AdColony()) {
				return AdsServiceType.AdColony;
			}
			return AdsServiceType.UnityAds;
		}
	}

	public void Play(int placement)
	{
		AdsServiceType type = adsServiceType;
		if(type == AdsServiceType.None) {
			Debug.Log("Ads: video (placement " + placement + ") not available");
			return;
		}
		if(type == AdsServiceType.AdColony) {
			SingletonMono<UserData>.I().UpdateAdColonyUsedCount();
		}
		Debug.Log("Ads: video (" + type + ", placement " + placement + ") played to its end");
		if(onVideoFinish != null) {
			onVideoFinish(true);
		}
	}
}
