/*
 * Forwards each tracking call on iOS to C functions linked into the app binary, declared with
 * DllImport("__Internal"). Each public method passes its arguments straight to the matching nex8_
 * function. GetOptOutUrl is the only call that gets data back. It stores the caller's delegate in
 * a static field and hands the native side a static method as a function pointer. When the native
 * code reports the URL, that method runs the stored delegate once and then clears it. The field is
 * static, so all instances share it.
 */
using UnityEngine;
using System.Runtime.InteropServices;
using AOT;




namespace Nex8Tracking {
	namespace Internal {
		namespace Native {
			namespace IOS {

				class IOSTracking : ITracking
				{
					#region iOS C-methods

					/// <summary>
					/// "__Internal" binds to symbols in the app binary itself rather than to a
					/// separately loaded library.
					/// </summary>
					[DllImport("__Internal")]
					private static extern void nex8_initializeTracker(string key);

					[DllImport("__Internal")]
					private static extern void nex8_setTrackingMode(int trackingMode);

					[DllImport("__Internal")]
					private static extern void nex8_optOutTracking();

					/// <summary>
					/// Receives the NativeCallback delegate marshalled as a C function pointer.
					/// </summary>
					[DllImport("__Internal")]
					private static extern void nex8_getOptOutUrl(NativeCallback callback);


					[DllImport ("__Internal")]
					private static extern void nex8_openedApp();

					[DllImport ("__Internal")]
					private static extern void nex8_startSession();

					[DllImport ("__Internal")]
					private static extern void nex8_endSession();

					[DllImport ("__Internal")]
					private static extern void nex8_displayedItems(string jsonString);

					[DllImport ("__Internal")]
					private static extern void nex8_addedToShippingCart(string jsonString);

					[DllImport ("__Internal")]
					private static extern void nex8_boughtItems(string jsonString);

					[DllImport ("__Internal")]
					private static extern void nex8_registeredMember(string jsonString);

					[DllImport ("__Internal")]
					private static extern void nex8_loggedIn(string jsonString);

					[DllImport ("__Internal")]
					private static extern void nex8_pageView(string urlScheme);

					[DllImport ("__Internal")]
					private static extern void nex8_searchedItems(string keyWord);

					[DllImport ("__Internal")]
					private static extern void nex8_customEvent(string eventKey, string jsonString);
					
					#endregion




					#region ITracking Interface.
					
					//callback from native to unity
					internal delegate void NativeCallback(string url);

					//callback cache set before using callback.
					static System.Action<string> callback = null;

					public void InitializeTracker(string sdkKey) {
						nex8_initializeTracker(sdkKey);
					}
					
					public void SetTrackingMode(int trackingMode) {
						nex8_setTrackingMode ( trackingMode );
					}

					public void OpenedApp() {
						nex8_openedApp();
					}

					public void OptOutTracking() {
						nex8_optOutTracking();
					}

					public void GetOptOutUrl(System.Action<string> callback)
					{
						// The delegate is kept in a static field because the native side calls
						// back into a static method, which has no instance to reach.
						IOSTracking.callback = callback;
						// nex8_getOptOutUrl callback NativeCallback
						nex8_getOptOutUrl(OptOutUrlCallback);
					}

					public void StartSession() {
						nex8_startSession();
					}
					
					public void EndSession() {
						nex8_endSession();
					}

					public void DisplayedItems(string jsonString) {
						nex8_displayedItems(jsonString);
					}

					public void AddedToShippingCart(string jsonString) {
						nex8_addedToShippingCart(jsonString);
					}

					public void BoughtItems(string jsonString) {
						nex8_boughtItems(jsonString);
					}

					public void RegisteredMember(string jsonString) {
						nex8_registeredMember(jsonString);
					}

					public void LoggedIn(string jsonString) {
						nex8_loggedIn(jsonString);
					}

					public void PageView(string urlScheme) {
						nex8_pageView(urlScheme);
					}

					public void SearchedItems(string keyWord) {
						nex8_searchedItems(keyWord);
					}

					public void CustomEvent(string eventKey, string jsonString) {
						nex8_customEvent(eventKey, jsonString);
					}
					
					#endregion


					//make callback from native to C#
					[MonoPInvokeCallback(typeof(NativeCallback))]
					private static void OptOutUrlCallback(string url) {

						// This method is static and marked MonoPInvokeCallback because
						// AOT-compiled iOS code can call back into managed code only through such
						// methods. It runs the stored delegate once and clears it, so a later
						// report with no new GetOptOutUrl call does nothing.
						if (callback != null) {
							callback(url);
							callback = null;
						}
					}

				}

			}
		}
	}
}
