/*
 * Picks the ITracking implementation for the running platform from Application.platform and
 * returns a native bridge on Android and iOS. Every other platform, including the Unity editor,
 * gets a Stub. The Stub only writes each call and its arguments to the Unity console, so tracking
 * code can run without a device.
 */
using UnityEngine;
using System;
using Nex8Tracking.Internal.Native.Android;
using Nex8Tracking.Internal.Native.IOS;


namespace Nex8Tracking {
	namespace Internal {
		namespace Native { 
			class TrackingInterfaceFactory
			{
				/// <summary>
				/// Android gets AndroidTracking, iOS gets IOSTracking, any other platform the Stub.
				/// </summary>
				internal static ITracking CreateTrackingInterface()
				{
					// Application.platform reports where the code is actually running, so an
					// editor session whose build target is Android still gets the Stub.
					switch (Application.platform) {
					case RuntimePlatform.Android:
						return new AndroidTracking ();
					case RuntimePlatform.IPhonePlayer:
						return new IOSTracking ();
					default:
						return new Stub ();
					}
				}

				/// <summary>
				/// Stub.
				/// </summary>
				class Stub : ITracking
				{
					internal Stub() { }

					public void InitializeTracker(string sdkKey) {
						Debug.Log("InitializeTracker: " + sdkKey);
					}

					public void SetTrackingMode(int trackingMode) {
						Debug.Log( "SetTrackingMode: " + trackingMode );
					}

					public void OpenedApp () {
						Debug.Log("OpenedApp");
					}

					public void OptOutTracking () {
						Debug.Log("OptOutTracking");
					}

					/// <summary>
					/// The callback is never invoked, so code waiting for an opt-out URL gets no
					/// answer on platforms other than Android and iOS.
					/// </summary>
					public void GetOptOutUrl(System.Action<string> callback)
					{
						Debug.Log("GetOptOutUrl");
					}

					public void StartSession () {
						Debug.Log("StartSession");
					}

					public void EndSession () {
						Debug.Log("EndSession");
					}

					public void DisplayedItems(string jsonString) {
						Debug.Log("DisplayedItems: " + jsonString);
					}

					public void AddedToShippingCart(string jsonString) {
						Debug.Log("AddedToShippingCart: " + jsonString);
					}

					public void BoughtItems(string jsonString) {
						Debug.Log("BoughtItems: " + jsonString);
					}

					public void RegisteredMember(string jsonString) {
						Debug.Log("RegisteredMember: " + jsonString);
					}

					public void LoggedIn(string jsonString) {
						Debug.Log("LoggedIn: " + jsonString);
					}

					public void PageView(string urlScheme) {
						Debug.Log("PageView: " + urlScheme);
					}

					public void SearchedItems (string keyWord) {
						Debug.Log("SearchedItems: " + keyWord);
					}

					/// <summary>
					/// The event key and the parameter JSON are logged as two separate console
					/// lines.
					/// </summary>
					public void CustomEvent(string eventKey, string jsonString) {
						Debug.Log("CustomEvent_eventKey: " + eventKey);
						Debug.Log("CustomEvent_params: " + jsonString);
					}
						 
				}

			}
		}
	}
}
