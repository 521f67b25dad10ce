using System.Collections.Generic;
using System.Text;


namespace Nex8Tracking {
	namespace Internal {
		namespace Serialize {
			/// <summary>
			/// Minimal JSON object writer for the tracking payloads. Keys and string values are
			/// written between quotes, with quotes, backslashes and control characters escaped.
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
					// An empty object yields "" rather than "{}"; a nested one is written as "{}"
					// or "[]" below.
					if (keyValuePairs.Count == 0)
					{
						return string.Empty;
					}

					StringBuilder builder = new StringBuilder();
				
					builder.Append("{");

					foreach(var pair in keyValuePairs)
					{
						builder.Append("\"" + Escape(pair.Key) + "\"");
						builder.Append(": ");

						var val = pair.Value;
						
						// Numbers are written bare with a decimal point whatever the device's
						// locale, bools as true or false and nulls as null.
						if ( IsNumericValue( val ) ) {
							builder.Append( System.Convert.ToString( val, System.Globalization.CultureInfo.InvariantCulture ) );
						}
						else if (val is string) {
							builder.Append("\"" + Escape((string)val) + "\"");
						}
						else if (val is bool) {
							builder.Append( (bool)val ? "true" : "false" );
						}
						else if (val == null) {
							builder.Append( "null" );
						}

						else if (val is IJsonSerializer) {
							string nested = ((IJsonSerializer)val).ToJsonString();
							builder.Append( nested.Length > 0 ? nested : (val is JsonObjectArray ? "[]" : "{}") );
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
					if (value is int || value is long || value is float || value is double) {
						return true;
					}
					return false;
				}

				static string Escape(string value) {
					StringBuilder escaped = new StringBuilder();
					foreach (char c in value) {
						if (c == '"' || c == '\\') {
							escaped.Append('\\').Append(c);
						} else if (c < ' ') {
							escaped.Append("\\u" + ((int)c).ToString("x4"));
						} else {
							escaped.Append(c);
						}
					}
					return escaped.ToString();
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
