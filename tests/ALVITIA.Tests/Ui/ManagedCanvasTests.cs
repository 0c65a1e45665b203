using ALVITIA.Skia;
using ALVITIA.Skia.Managed;
using Xunit;

namespace ALVITIA.Tests.Ui
{
    public class ManagedCanvasTests
    {
        /// <summary>
        /// The opaque fill writes its first row as colours and copies it down as bytes: the rows
        /// below only get the colour if both arrays of ImageData are the same BGRA memory.
        /// </summary>
        [Fact]
        public void OpaqueFillCopiesTheFirstRowDownThroughTheSharedBytes()
        {
            const int size = 4;
            var buffer = new ImageBuffer(new ImageData { ByteArray = new byte[size * size * 4] }, size, size);
            var canvas = new ManagedCanvas(null, null, size, size, buffer);

            canvas.DrawRectFill(new DrawRect(1, 1, 3, 3), DrawColors.Red);

            var pixel = (2 * size + 1) * 4;
            Assert.Equal(new byte[] { 0, 0, 255, 255 }, buffer.Data.ByteArray[pixel..(pixel + 4)]);
            Assert.Equal(DrawColors.Red, buffer.Data.ColorArray[2 * size + 1]);
            Assert.Equal(default, buffer.Data.ColorArray[0]);
        }

        /// <summary>
        /// The opaque fill covers its right column in every row, as the translucent fill does.
        /// </summary>
        [Fact]
        public void OpaqueFillCoversTheRightColumnOfEveryRow()
        {
            const int size = 4;
            var buffer = new ImageBuffer(new ImageData { ByteArray = new byte[size * size * 4] }, size, size);
            var canvas = new ManagedCanvas(null, null, size, size, buffer);

            canvas.DrawRectFill(new DrawRect(1, 1, 3, 3), DrawColors.Red);

            Assert.Equal(DrawColors.Red, buffer.Data.ColorArray[3 * size + 3]);
            Assert.Equal(default, buffer.Data.ColorArray[3 * size]);
        }
    }
}
