/*
 * Public entry point of the tracking API. It is a lazily created singleton that turns typed
 * arguments into JSON strings and forwards them to the platform ITracking chosen when the instance
 * is first made. Item and parameter lists go through ToJsonObjectArray, while a Member serializes
 * itself. Plain-string events pass straight through.
 */
using System.Collections.Generic;
using UnityEngine;
using Nex8Tracking.Internal.Native;
using Nex8Tracking.Internal.Serialize;


namespace Nex8Tracking {
	public sealed class Tracker {
		
		public enum Mode {
			Release = 0,
			Debug = 1
		}
		
		ITracking IMPL;
		
		Tracker() {
			IMPL = TrackingInterfaceFactory.CreateTrackingInterface();
		}
		
		#region Tracker Singleton
		
		static Tracker instance = null;
		
		public static Tracker Instance {
			get {
				// The instance is created on first access, and that is also when the platform
				// implementation is picked.
				if (instance == null) {
					instance = new Tracker();
				}
				return instance;
			}
		}
		
		#endregion
		
		public void Initialize(string sdkKey) {
			IMPL.InitializeTracker (sdkKey);			
		}		
		public void SetTrackingMode(Mode mode) {
			IMPL.SetTrackingMode ((int)mode);
		}
		public void OpenedApp () {
			IMPL.OpenedApp ();
		}		
		public void OptOutTracking () {
			IMPL.OptOutTracking ();
		}		
		public void GetOptOutUrl(System.Action<string> callback)
		{
			IMPL.GetOptOutUrl(callback);
		}		
		public void StartSession () {
			IMPL.StartSession ();
		}		
		public void EndSession () {
			IMPL.EndSession ();
		}		
		/// <summary>
		/// An empty list sends an empty string rather than [], because JsonObjectArray writes
		/// nothing for zero items. A null list throws from ConvertAll.
		/// </summary>
		public void DisplayedItems(List<Item> items) {
			IMPL.DisplayedItems ( ToJsonObjectArray(items).ToJsonString() );
		}		
		public void AddedToShippingCart(List<Item> items) {
			IMPL.AddedToShippingCart ( ToJsonObjectArray(items).ToJsonString() );
		}		
		public void BoughtItems(string order, double amountPrice, double discountPrice, double shippingPrice, double taxPrice, List<Item> items) {
			// Order totals are written as doubles. The item array is nested under "items"; with no
			// items that key holds [].
			JsonObject obj = new JsonObject ();
			obj.Put ("eo", order);
			obj.Put ("ez", amountPrice);
			obj.Put ("ed", discountPrice);
			obj.Put ("ef", shippingPrice);
			obj.Put ("et", taxPrice);
			obj.Put ("items", ToJsonObjectArray(items));
			IMPL.BoughtItems ( obj.ToJsonString() );
		}		
		public void RegisteredMember(Member member) {
			IMPL.RegisteredMember ( member.ToJsonString() );
		}
		public void LoggedIn(Member member) {
			IMPL.LoggedIn ( member.ToJsonString () );
		}	
		public void PageView(string urlScheme) {
			IMPL.PageView ( urlScheme );
		}		
		public void SearchedItems (string keyWord) {
			IMPL.SearchedItems ( keyWord );
		}		
		public void CustomEvent(string eventKey, List<CustomParameter> items) {
			// A null list sends an empty parameter string without serializing. An empty list also
			// ends up as an empty string, through JsonObjectArray.
			if (items == null) {
				IMPL.CustomEvent(eventKey, string.Empty);
			} else {
				IMPL.CustomEvent(eventKey, ToJsonObjectArray(items).ToJsonString());
			}
		}        

		/// <summary>
		/// Upcasts each element so that the typed list fits JsonObjectArray's
		/// List&lt;JsonObject&gt; constructor; the array wraps the new list that ConvertAll
		/// returns.
		/// </summary>
		private static JsonObjectArray ToJsonObjectArray<T>(List<T> list) where T : JsonObject {
			return new JsonObjectArray ( list.ConvertAll<JsonObject> ( c => ( (JsonObject) c ) ) );
		}
	}
}
