/*
 * Each method hands a fixed address to Application.OpenURL. The review page uses a market: scheme
 * address, and the others use web addresses.
 */
using UnityEngine;

public class URLSupport
{
	public static void JumpToArtistPage()
	{
		Application.OpenURL("http://www.studio.example/mobile/index.html");
	}
	public static void JumpToReviewPage()
	{
		Application.OpenURL("market://details?id=com.example.hole");
	}
	public static void JumpToFacebook()
	{
		Application.OpenURL("https://www.facebook.com/example.studio");
	}
	public static void JumpToWebPage()
	{
		Application.OpenURL("http://studio.example/mobile/hole");
	}
	public static void JumpToTokusyohou()
	{
		Application.OpenURL("http://studio.example/mobile/hole/tokutei.html");
	}
}
