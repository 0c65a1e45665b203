using Newtonsoft.Json;

namespace ALVITIA.Framework
{
	public struct GeotrackingReason
	{
		[JsonProperty("table_name")]
		public string TableName { get; set; }

		[JsonProperty("reason_text")]
		public string ReasonText { get; set; }

		/// <summary>
		/// Values are inserted without JSON escaping.
		/// </summary>
		public override string ToString()
		{
			return "{ \"table_name\": \"" + this.TableName + "\", \"reason_text\": \"" + this.ReasonText + "\" }";
		}
	}
}
