/*
 * Option cell with a cached image on the left and the title beside it, on a fixed 56-high row. The
 * image slot width comes from its WidthRequest of 64. SetupCell loads the image from the option's
 * ImageResource param, names the label after the option key and applies the same luminosity-based
 * coloring as the other option cells.
 */
using ALVITIA.Forms;
using ALVITIA.Forms.Properties;
using ALVITIA.Forms.ViewModels;
using Xamarin.Forms;

namespace ALVITIA.Framework
{
    public class SelectCellWithImage : CellTypedLayout<Option>
    {
        readonly bool _images_enabled;
        readonly TextControl _label;
        readonly CachedImageControl _image;

        public SelectCellWithImage
        (
            IWindowContext window_context
        )
            : base(window_context)
        {
            _images_enabled = true;

            // label

            var label = new TextControl(window_context);
            label.FontSize = 16d;
            label.VerticalTextAlignment = TextAlignment.Center;
            label.LineBreakMode = LineBreakMode.WordWrap;
            _label = label;

            // image

            var image = new CachedImageControl(window_context);
            image.HeightRequest = 56;
            image.WidthRequest = 64;
            // The image is decoded at view size, is not retried on failure, and shows the same
            // placeholder while loading and on error.
            image.DownsampleToViewSize = true;
            image.RetryCount = 0;
            image.RetryDelay = 250;
            image.BitmapOptimizations = true;
            image.ErrorPlaceholderResource = AssetsSyvonex.IMAGE_MISSING;
            image.LoadingPlaceholderResource = AssetsSyvonex.IMAGE_MISSING;
            _image = image;

            // add

            this.Children.Add(_label);
            this.Children.Add(_image);

            // setup height and padding

            this.HeightRequest = 56;
            this.Padding = new Thickness(0, 0, 0, 0);
        }

        protected override SizeRequest OnMeasure(double widthConstraint, double heightConstraint)
        {
            return new SizeRequest(new Size(200, 56));
        }

        protected override void LayoutChildren(double x, double y, double width, double height)
        {
            if (_image?.IsVisible ?? false)
            {
                // The slot width comes from WidthRequest, not HeightRequest: for width 360 the
                // image takes 64 and the label starts at x+84, 276 wide. A hidden image leaves the
                // label at x+20.
                var icon_size = _image.WidthRequest;
                _image?.Layout(new Rectangle(x, y, icon_size, height));
                _label?.Layout(new Rectangle(x + icon_size + 20, y, width - icon_size - 20, height));
            }
            else
            {
                _label?.Layout(new Rectangle(x + 20, y, width - 20, height));
            }
        }

        protected override void SetupCell()
        {
            var item = this.BindingContext;
            if (item != null)
            {
                // Gives each label an id built from the option key; for example, key 7 yields
                // option_7.
                _label.StyleId = "option_" + item.Key;
                _label.Text = item.Title;

                if (item.Color != null)
                {
                    this.BackgroundColor = item.Color.ToXamarinColor();
                    _label.TextColorNormal = this.BackgroundColor.Luminosity > .5f ? AppStyle.ItemForegroundColor : Color.White;
                }
                else
                {
                    this.BackgroundColor = Color.Default;
                    _label.TextColorNormal = AppStyle.ItemForegroundColor;
                }

                // image

                if(_image != null)
                {
                    // Resource is set only when the option has an ImageResource param, and the
                    // image is made visible whenever it exists.
                    if (item.GetParam<ImageResource>() != null && _images_enabled)
                    {
                        _image.Resource = item.GetParam<ImageResource>();
                    }

                    ValidationScope.IsVisible[_image] = true;
                }
            }
        }
    }
}
