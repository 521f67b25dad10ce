using System.Collections.Generic;
using System.Text;


namespace Nex8Tracking {
	namespace Internal {
		namespace Serialize {
			/// <summary>
			/// Minimal JSON object writer for the tracking payloads. Keys and string values are
			/// written between quotes as given, with no escaping.
			/// </summary>
			public class JsonObject: IJsonSerializer {
		
				Dictionary<string, object> keyValuePairs;

				public JsonObject()
				{
					keyValuePairs = new Dictionary<string, object>();
				}

				internal void Put(string key, object value) {
					// Indexer assignment, so a repeated key overwrites the earlier value instead
					// of throwing.
					keyValuePairs [key] = value;	
				}

				public string ToJsonString()
				{
					// An empty object yields "" rather than "{}". Nested objects with no keys
					// therefore leave nothing after their "key: ".
					if (keyValuePairs.Count == 0)
					{
						return string.Empty;
					}

					StringBuilder builder = new StringBuilder();
				
					builder.Append("{");

					foreach(var pair in keyValuePairs)
					{
						builder.Append("\"" + pair.Key + "\"");
						builder.Append(": ");

						var val = pair.Value;
						
						// Only int, float and double are written bare. Other numeric types, bools
						// and nulls match no branch, so only the key and separator are written.
						if ( IsNumericValue( val ) ) {
							builder.Append( val );
						}
						else if (val is string) {
							builder.Append("\"" + val + "\"");
						}

						else if (val is IJsonSerializer) {
							builder.Append( ((IJsonSerializer)val).ToJsonString() );
						}
					
						builder.Append(",");
					}

					// Drops the trailing comma after the last pair. The Count check above
					// guarantees there is one.
					builder.Remove(builder.Length - 1, 1);
					builder.Append("}");

					return builder.ToString();
				}

				static bool IsNumericValue(object value) {
					if (value is int || value is float || value is double) {
						return true;
					}
					return false;
				}
			}

			/// <summary>
			/// Read-only JSON array of objects built from a list. An empty list yields "" rather
			/// than "[]".
			/// </summary>
			internal class JsonObjectArray : System.Collections.ObjectModel.ReadOnlyCollection<JsonObject>, IJsonSerializer {
				
				internal JsonObjectArray(List<JsonObject> list) : base(list) {}

				public string ToJsonString() {
					if (this.Count == 0) {
						return string.Empty;
					}
					StringBuilder builder = new StringBuilder();
					builder.Append ("[");
					foreach (JsonObject obj in this) {
						builder.Append(obj.ToJsonString());
						builder.Append(",");
					}
					builder.Remove(builder.Length - 1, 1);
					builder.Append ("]");
					return builder.ToString();
				}
			} 
		}
	}
}
