using ALVITIA.Skia;
using ALVITIA.Skia.Text;
using Xamarin.Forms;
using Xunit;

namespace ALVITIA.Tests.Ui
{
    public class TextLayoutTests
    {
        /// <summary>
        /// WordWrap breaks a line longer than the width onto more lines; TailTruncation keeps one.
        /// </summary>
        [Fact]
        public void LongLineBreaksOnlyWhenTheLineBreakModeWraps()
        {
            var wrapper = new Wrapper();
            wrapper.Services.AddFromAssembly<TextPaint>();
            var paint = new TextPaint(wrapper, DrawColors.Red, 16);
            var text = new SimplifiedTextRendering(paint);
            const string line = "the quick brown fox jumps over the lazy dog again and again";
            var line_height = paint.GetLineHeight();

            var wrapped = text.GetDesiredSize(paint, line, LineBreakMode.WordWrap, TextAlignment.Start, TextAlignment.Start, 100, 1000, true, false);
            var truncated = text.GetDesiredSize(paint, line, LineBreakMode.TailTruncation, TextAlignment.Start, TextAlignment.Start, 100, 1000, true, false);

            Assert.True(wrapped.Height >= 3 * line_height, $"wrapped {wrapped}, line {line_height}");
            Assert.True(wrapped.Width <= 100);
            Assert.Equal(line_height, truncated.Height, 3);
            Assert.True(truncated.Width > 100);
        }

        /// <summary>
        /// A wrapped block is as wide as its widest line, also when its last line is short.
        /// </summary>
        [Fact]
        public void AWrappedBlockIsAsWideAsItsWidestLine()
        {
            var wrapper = new Wrapper();
            wrapper.Services.AddFromAssembly<TextPaint>();
            var paint = new TextPaint(wrapper, DrawColors.Red, 16);
            var text = new SimplifiedTextRendering(paint);
            var m = text.GetDesiredSize(paint, "m", LineBreakMode.TailTruncation, TextAlignment.Start, TextAlignment.Start, 100, 1000, true, false).Width;
            // one full line of m, then a line of one dot
            var line = new string('m', (int)(100 / m)) + ".";

            var wrapped = text.GetDesiredSize(paint, line, LineBreakMode.CharacterWrap, TextAlignment.Start, TextAlignment.Start, 100, 1000, true, false);

            Assert.Equal(2 * paint.GetLineHeight(), wrapped.Height, 3);
            Assert.True(wrapped.Width > 100 - m, $"wrapped {wrapped}, m {m}");
        }
    }
}
