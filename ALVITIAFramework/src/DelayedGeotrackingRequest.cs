using Newtonsoft.Json;
using System;

namespace ALVITIA.Framework
{
	/// <summary>
	/// A tracking request stored as text until it is carried out.
	/// </summary>
	public sealed class DelayedGeotrackingRequest
	{
		[JsonProperty("request_issue_timestamp")]
		public UnixTimestamp RequestTimestamp { get; set; }


		[JsonProperty("delay_since_request")]
		public long DelaySeconds => UnixTimestamp.Now.UnixTimeSeconds - RequestTimestamp.UnixTimeSeconds;

		[JsonProperty("is_expired")]
		public bool IsExpired => DelaySeconds > 30 * Seconds.PerMinute;

		[JsonProperty("reason")]
		public GeotrackingReason Reason { get; set; }


		public override string ToString()
		{
			return $"{{ \"request_issue_timestamp\": \"{RequestTimestamp}\", \"delay_since_request\": {DelaySeconds}, \"is_expired\": {IsExpired}, \"reason\": {Reason} }}";
		}


		private readonly static string _separator = "------DelayedGeotrackingRequest------";

		/// <summary>
		/// Text form is timestamp, table name and reason text joined by the separator; a reason
		/// containing the separator text cannot round-trip in the first two fields.
		/// </summary>
		public string Serialize()
		{
			return new string[]
			{
				RequestTimestamp.UnixTimeSeconds.ToString(),
				Reason.TableName,
				Reason.ReasonText,
			}
			.Join(_separator);
		}
		public static DelayedGeotrackingRequest Deserialize(string value)
		{
			// The limit of 3 keeps any separator inside the reason text within the last part.
			string[] separated = value.Split(new string[] { _separator }, 3, StringSplitOptions.None);
			if (separated.Length != 3)
			{
				// Returns null for text that does not have all three parts.
				return null;
			}

			return new DelayedGeotrackingRequest
			{
				RequestTimestamp = UnixTimestamp.FromUnixTimeSeconds(separated[0].ToLong(0)),
				Reason = new GeotrackingReason
				{
					TableName = separated[1],
					ReasonText = separated[2],
				},
			};
		}
	}
}
