using ALVITIA.Forms;
using ALVITIA.PlatformAndroid;
using global::Android.Views;
using global::Android.Views.InputMethods;
using global::Android.Widget;
using Xunit;

namespace ALVITIA.Tests.Android
{
    [Collection(nameof(AndroidHostFixture))]
    public class TextEditControlRendererTests
    {
        private readonly AndroidHostFixture _android;

        public TextEditControlRendererTests(AndroidHostFixture android) => _android = android;

        /// <summary>
        /// Done on the keyboard of a focused field completes it once; the element's font family
        /// stays on the native field.
        /// </summary>
        [Fact]
        public void DoneCompletesOnceAndTheFontStays()
        {
            var field = new TextEditControl(null) { FontFamily = "serif" };
            var renderer = new TextEditControlRenderer_Android(_android.Activity);
            var completed = 0;
            field.Completed += (sender, e) => completed++;

            _android.Host.RunOnMainSync(() =>
            {
                renderer.SetElement(field);
                renderer.Control.RequestFocus();
                ((TextView.IOnEditorActionListener)renderer).OnEditorAction(renderer.Control, ImeAction.Done, null);
            });

            Assert.Equal(1, completed);
            Assert.Equal("serif", renderer.Control.Typeface.Family);
        }

        /// <summary>
        /// The back key on a focused multi-line field's keyboard completes it once; its font family
        /// stays.
        /// </summary>
        [Fact]
        public void BackOnAMultilineFieldCompletesOnceAndTheFontStays()
        {
            var field = new TextEditMultilineControl(null) { FontFamily = "serif" };
            var renderer = new TextEditMultilineControlRenderer_Android(_android.Activity);
            var completed = 0;
            field.Completed += (sender, e) => completed++;

            _android.Host.RunOnMainSync(() =>
            {
                renderer.SetElement(field);
                renderer.Control.RequestFocus();
                renderer.Control.OnKeyPreIme(Keycode.Back, new KeyEvent(KeyEventActions.Down, Keycode.Back));
            });

            Assert.Equal(1, completed);
            Assert.Equal("serif", renderer.Control.Typeface.Family);
        }
    }
}
