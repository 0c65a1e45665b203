using ALVITIA.Forms;
using Xamarin.Forms;
using Xunit;

namespace ALVITIA.Tests.Ui
{
    public class LayoutButtonTests
    {
        /// <summary>
        /// Each ColorType has a colour of its own: a Danger button is red, not the Accent colour,
        /// and a Secondary one grey, not the Success green.
        /// </summary>
        [Fact]
        public void EachColorTypeKeepsItsOwnColour()
        {
            Assert.Equal(Color.FromHex("#dc3545"), LayoutButton.ColorTypeMapping.Get(ColorType.Danger, Color.Black));
            Assert.Equal(Color.FromHex("#6c757d"), LayoutButton.ColorTypeMapping.Get(ColorType.Secondary, Color.Black));
        }
    }
}
