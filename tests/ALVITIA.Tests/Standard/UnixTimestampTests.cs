using ALVITIA.Standard;
using ALVITIA.Standard.JsonConverters;
using Newtonsoft.Json;
using Xunit;

namespace ALVITIA.Tests.Standard
{
    public class UnixTimestampTests
    {
        private sealed class Row
        {
            [JsonProperty("time_plain")]
            public UnixTimestamp time_plain { get; set; }

            [JsonProperty("time_written_out"), JsonConverter(typeof(UnixTimestampWrittenOutConverter))]
            public UnixTimestamp time_written_out { get; set; }
        }

        [Fact]
        public void TimestampsSurviveAJsonRoundTrip()
        {
            var time = UnixTimestamp.FromUnixTimeSeconds(1700000000);
            var json = JsonConvert.SerializeObject(new Row { time_plain = time, time_written_out = time });

            Assert.Equal("{\"time_plain\":1700000000,\"time_written_out\":\"2023-11-14 22:13:20\"}", json);
            var row = JsonConvert.DeserializeObject<Row>(json);
            Assert.Equal(time, row.time_plain);
            Assert.Equal(time, row.time_written_out);
        }

        [Fact]
        public void NullTimeIsWrittenOutAsNullAndReadBackAsEpoch()
        {
            var json = JsonConvert.SerializeObject(new Row());

            Assert.Contains("\"time_written_out\":null", json);
            Assert.True(JsonConvert.DeserializeObject<Row>(json).time_written_out.IsNull());
        }
    }
}
