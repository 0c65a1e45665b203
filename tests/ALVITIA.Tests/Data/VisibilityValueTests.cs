using ALVITIA.Standard;
using Xunit;

namespace ALVITIA.Tests.Data
{
    public class VisibilityValueTests
    {
        [Fact]
        public void AnEmptyConditionMatchesEveryone()
        {
            VisibilityValue value = "";
            Assert.True(value.Match("anyone"));
        }

        [Fact]
        public void AListMatchesItsValuesOnly()
        {
            VisibilityValue value = "Sales, admin";
            Assert.True(value.Match(new[] { "guest", "SALES" }));
            Assert.False(value.Match("guest"));
        }
    }
}
