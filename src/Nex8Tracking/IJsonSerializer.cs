namespace Nex8Tracking {
	namespace Internal {
		namespace Serialize {
			/// <summary>
			/// A payload that writes itself as a JSON string.
			/// </summary>
			public interface IJsonSerializer
			{
				string ToJsonString();
			}
		}
	}
}
