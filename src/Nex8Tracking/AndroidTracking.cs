/*
 * Forwards each tracking call on Android to a Java plugin object through Unity's JNI bridge. The
 * constructor creates one plugin instance, and each method calls the Java method of the matching
 * name on it, passing its arguments unchanged. InitializeTracker is the only call that adds
 * anything: it also passes the running activity.
 */
using UnityEngine;


namespace Nex8Tracking {
	namespace Internal {
		namespace Native {
			namespace Android {

				class AndroidTracking : ITracking
				{
					/// <summary>
					/// These are fully qualified Java class names, which JNI looks up when the
					/// objects are created.
					/// </summary>
					const string UnityPlayerClassName = "com.unity3d.player.UnityPlayer";
					const string Nex8TrackingUnityPluginClassName = "net.nex8.tracking.unity.Tracker";

					/// <summary>
					/// One Java-side plugin instance, created per AndroidTracking and used by every
					/// call.
					/// </summary>
					AndroidJavaObject plugin;

					internal AndroidTracking() {
						plugin = new AndroidJavaObject (Nex8TrackingUnityPluginClassName);
					}

					public void InitializeTracker(string sdkKey) {
						// Reads the static currentActivity field of the Unity player class, so the
						// plugin gets the running Android activity along with the key.
						AndroidJavaClass unityPlayer = new AndroidJavaClass(UnityPlayerClassName);
						AndroidJavaObject currentActivity = unityPlayer.GetStatic<AndroidJavaObject>("currentActivity");
						plugin.Call ("initializeTracker", currentActivity, sdkKey);
					}

					public void SetTrackingMode(int trackingMode) {
						plugin.Call ("setTrackingMode", trackingMode);
					}

					public void OpenedApp() {
						plugin.Call ("openedApp");
					}

					public void OptOutTracking() {
						plugin.Call ("optOutTracking");
					}

					/// <summary>
					/// The URL is not returned here; it arrives later through the proxy's callback
					/// method.
					/// </summary>
					public void GetOptOutUrl(System.Action<string> callback)
					{
						//getOptOutUrl(Callback) needed, so have to use Proxy.
						plugin.Call("getOptOutUrl", new OptOutUrlCallback(callback));
					}

					public void StartSession() {
						plugin.Call ("startSession");
					}

					public void EndSession() {
						plugin.Call ("endSession");
					}

					public void DisplayedItems(string jsonString) {
						plugin.Call ("displayedItems", jsonString);
					}

					public void AddedToShippingCart(string jsonString) {
						plugin.Call ("addedToShippingCart", jsonString);
					}

					public void BoughtItems(string jsonString) {
						plugin.Call ("boughtItems", jsonString);
					}

					public void RegisteredMember(string jsonString) {
						plugin.Call ("registeredMember", jsonString);
					}

					public void LoggedIn(string jsonString) {
						plugin.Call ("loggedIn", jsonString);
					}

					public void PageView(string urlScheme) {
						plugin.Call ("pageView", urlScheme);
					}

					public void SearchedItems(string keyWord) {
						plugin.Call ("searchedItems", keyWord);
					}

					public void CustomEvent(string eventKey, string jsonString) {
						plugin.Call ("customEvent", eventKey, jsonString);
					}
				}
			}
		}
	}
}
