using System.Collections.Generic;
using System.Text.Json;

namespace Json
{
	/// <summary>
	/// Reads the servers' JSON objects as flat string pairs: a string member gives its text, any
	/// other member its JSON text.
	/// </summary>
	public class JsonSerializer
	{
		public static Dictionary<string, string> DeserializeJSONLaunchingInfo(string json)
		{
			Dictionary<string, string> pairs = new Dictionary<string, string>();
			using (JsonDocument document = JsonDocument.Parse(json))
			{
				foreach (JsonProperty member in document.RootElement.EnumerateObject())
				{
					pairs[member.Name] = member.Value.ValueKind == JsonValueKind.String ? member.Value.GetString() : member.Value.GetRawText();
				}
			}
			return pairs;
		}

		public static Dictionary<string, string> DeserializeTicketRenewalData(string json)
		{
			return DeserializeJSONLaunchingInfo(json);
		}
	}
}
