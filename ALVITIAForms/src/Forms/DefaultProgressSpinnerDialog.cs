/*
 * Shows a dialog with an animated loading image above a centred message, placed by hand through a
 * DelegateLayout callback rather than a grid.
 */
using Xamarin.Forms;
using ALVITIA.Forms.Properties;

namespace ALVITIA.Forms
{
    public sealed class DefaultProgressSpinnerDialog : DialogControl
    {
        private readonly DelegateLayout _layout;
        private readonly TextControl _text;
        private readonly AnimatedImageControl _image;
		private static readonly int _image_height=100;

        public DefaultProgressSpinnerDialog(IWindowContext window_context, string title, string message): base(window_context, title)
        {
            _image = new AnimatedImageControl(window_context) {
                WidthRequest = _image_height,
                HeightRequest = _image_height,
                Resource = AssetsForms.IMAGE_LOADING2
            };
            _text = new TextControl(window_context) { Text = message ?? string.Empty,FontSize= AppStyleBase.DefaultFontSize+2,HorizontalTextAlignment=TextAlignment.Center };
            DialogPlacement = DialogPlacement.Left | DialogPlacement.Right;
            _layout = new DelegateLayout(window_context, InternalLayoutChildren);
            _layout.Children.Add(_text);
			_layout.Children.Add(_image);
            Content = _layout;
        }

        /// <summary>
        /// Centres the 100-unit image at the top and gives the text the remaining height below a
        /// 10-unit gap; with width 300 and height 150 the image starts at x+100 and the text gets
        /// height 40.
        /// </summary>
        private void InternalLayoutChildren(double x, double y, double width, double height)
        {
            _image.Layout(new Rectangle(x + (width - _image_height) / 2, y, _image_height, _image_height));
            _text.Layout(new Rectangle(x, y + _image_height + 10, width, height - _image_height - 10));
        }

        /// <summary>
        /// Asks for 120 by 150 whatever the constraints are.
        /// </summary>
        protected override SizeRequest OnMeasure(double widthConstraint, double heightConstraint)
            => new SizeRequest(new Size(_image_height + 20, _image_height + 50));
    }
}
