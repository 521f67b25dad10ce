using Nex8Tracking.Internal.Serialize;


namespace Nex8Tracking {
	/// <summary>
	/// One key and string value sent with Tracker.CustomEvent.
	/// </summary>
	public sealed class CustomParameter : JsonObject {

		public CustomParameter(string key, string value) {
			Put(key, value);
		}
	}
}
