using ALVITIA.Models;
using Newtonsoft.Json;
using Xunit;

namespace ALVITIA.Tests.Models
{
    public class TourTitleConverterTests
    {
        [Fact]
        public void ATitleIsReadTrimmed()
        {
            Assert.Equal(new TourTitle("Tour 7"), JsonConvert.DeserializeObject<TourTitle>("\"  Tour 7 \""));
            Assert.Equal("\"Tour 7\"", JsonConvert.SerializeObject(new TourTitle("Tour 7")));
        }

        [Fact]
        public void ABlankTitleIsRefusedAsNoTitle()
        {
            Assert.True(JsonConvert.DeserializeObject<TourTitle>("\"   \"").IsDefault);
        }
    }
}
