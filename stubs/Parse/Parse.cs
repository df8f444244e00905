// Stand-in for the Parse SDK and its server: the server is a JSON file that maps class names to rows.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Threading.Tasks;

namespace Parse {
	public static class ParseClient {
		public class Configuration {
			/// <summary>
			/// In this stub Server holds the path of a JSON data file, which FirstAsync reads; the
			/// Parse SDK takes the URL of a server here.
			/// </summary>
			public string Server;
		}

		internal static Configuration configuration;

		public static void Initialize(Configuration configuration) {
			ParseClient.configuration = configuration;
		}
	}

	public class ParseObject {
		private Dictionary<string, object> fields = new Dictionary<string, object>();

		public ParseObject(string className) {
			this.ClassName = className;
		}

		public string ClassName { get; private set; }

		public object this[string key] {
			set { this.fields[key] = value; }
		}

		// A missing key, or a value not convertible to T, gives false and default(T); numbers convert.
		public bool TryGetValue<T>(string key, out T result) {
			object value;
			result = default(T);
			if(!this.fields.TryGetValue(key, out value))
				return false;
			if(value is T)
				result = (T)value;
			else if(value != null && IsNumber(value.GetType()) && IsNumber(typeof(T)))
				result = (T)Convert.ChangeType(value, typeof(T));
			else
				return false;
			return true;
		}

		static bool IsNumber(Type type) {
			TypeCode code = Type.GetTypeCode(type);
			return code >= TypeCode.SByte && code <= TypeCode.Decimal;
		}

		public static ParseQuery<ParseObject> GetQuery(string className) {
			return new ParseQuery<ParseObject>(className);
		}
	}

	public class ParseQuery<T> where T : ParseObject {
		private string className;

		public ParseQuery(string className) {
			this.className = className;
		}

		// Faults when the server can't be read or the class has no row.
		public Task<T> FirstAsync() {
			Task<T> task = new Task<T>(() => {
				string server = Path.GetFullPath(ParseClient.configuration.Server);
				using(JsonDocument document = JsonDocument.Parse(File.ReadAllText(server))) {
					JsonElement row = document.RootElement.GetProperty(this.className).EnumerateArray().First();
					return (T)this.Read(row, new Uri(server));
				}
			});
			// The query runs to its end before FirstAsync returns, so the task comes back already
			// completed or faulted; the Parse SDK's query goes over the network and completes
			// later.
			task.RunSynchronously();
			return task;
		}

		object Read(JsonElement element, Uri server) {
			switch(element.ValueKind) {
				case JsonValueKind.String: return element.GetString();
				case JsonValueKind.Number: return element.TryGetInt64(out long number) ? (object)number : element.GetDouble();
				case JsonValueKind.True: return true;
				case JsonValueKind.False: return false;
				case JsonValueKind.Array: return element.EnumerateArray().Select(item => this.Read(item, server)).ToList();
				case JsonValueKind.Object:
					JsonElement type;
					if(element.TryGetProperty("__type", out type) && type.GetString() == "File")
						return new ParseFile(new Uri(server, element.GetProperty("url").GetString()));
					ParseObject parseObject = new ParseObject(this.className);
					foreach(JsonProperty property in element.EnumerateObject())
						parseObject[property.Name] = this.Read(property.Value, server);
					return parseObject;
				default: return null;
			}
		}
	}

	public class ParseFile {
		public ParseFile(Uri url) {
			this.Url = url;
		}

		public Uri Url { get; private set; }
	}
}
