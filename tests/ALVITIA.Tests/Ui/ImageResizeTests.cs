using System.Linq;
using ALVITIA.Rendering;
using ALVITIA.Skia;
using Xunit;

namespace ALVITIA.Tests.Ui
{
    public class ImageResizeTests
    {
        /// <summary>
        /// A grey image of one level (a predefined font's glyph scaled to a text size) keeps that
        /// level in every pixel, also between the input's columns and rows.
        /// </summary>
        [Fact]
        public void AnEvenGreyImageStaysEvenWhenScaledDown()
        {
            var input = new GreyImageBuffer(new GreyImageData { ByteArray = Enumerable.Repeat((byte)100, 4 * 4).ToArray() }, 4, 4);
            var output = new GreyImageBuffer(new GreyImageData { ByteArray = new byte[3 * 3] }, 3, 3);

            ImageResize.Resize(input, output);

            Assert.All(output.Data.ByteArray, value => Assert.Equal(100, value));
        }
    }
}
