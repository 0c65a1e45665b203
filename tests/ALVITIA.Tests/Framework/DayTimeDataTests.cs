using ALVITIA.Framework;
using Xunit;

namespace ALVITIA.Tests.Framework
{
    public class DayTimeDataTests
    {
        [Fact]
        public void OpeningHoursSurviveTheirHexFormAndFormatAsRanges()
        {
            var data = new DayTimeData(string.Empty);
            data[Weekday.All[0], Halfhour.All[16]] = true;
            data[Weekday.All[0], Halfhour.All[17]] = true;

            var back = new DayTimeData(data.ToHexString());

            Assert.True(back[Weekday.All[0], Halfhour.All[17]]);
            Assert.False(back[Weekday.All[1], Halfhour.All[17]]);
            Assert.Equal("Montag: 08:00 bis 09:00", back.FormatLocal("DE"));
        }

        [Fact]
        public void EmptyOrInvalidTextHasNothingSet()
        {
            Assert.False(DayTimeData.IsAnythingSet(string.Empty));
            Assert.False(DayTimeData.IsAnythingSet("zz"));
            Assert.True(DayTimeData.IsAnythingSet("01"));
        }
    }
}
