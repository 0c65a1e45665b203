/*
 * Builds button types on LayoutButton that pair an icon or an image, alone or with a text label,
 * plus the icon view they share. Each button creates its child controls in its constructor and
 * places them in the base class's FillControl or LeftControl slots. It then runs a static
 * DefaultStyle delegate for its type, shared by every instance and run again through
 * ApplyDefaultStyle. Most button properties keep no state of their own and forward to a child
 * control. IconControl turns one SizeRequest into matching width, height and font size, and
 * IconTextButton rescales icon and text when its named size changes.
 */
namespace ALVITIA.Forms
{
    using System;
    using Xamarin.Forms;

    public class IconButton : LayoutButton
    {
        /// <summary>
        /// Protected so a subclass that passes use_default_fillcontrol as false can still reach the
        /// icon and place it elsewhere.
        /// </summary>
        protected readonly IconControl _control_icon;

        public IconControl IconControl => _control_icon;

        public IconButton(IWindowContext window_context, bool use_default_fillcontrol = true)
            : base(window_context)
        {
            // Sets padding to an empty Thickness; OnMeasure below reports only the icon's size in
            // any case.
            this.Padding = default;

            // Created before DefaultStyle runs, so the style delegate can reach the icon through
            // IconControl.
            _control_icon = new IconControl(window_context);

            // When false, the icon exists but this constructor puts it in no slot.
            if (use_default_fillcontrol)
                FillControl = _control_icon;

            // Runs last so the shared delegate sees a fully built button.
            DefaultStyle(this);
        }

        protected override void ApplyDefaultStyle()
        {
            DefaultStyle(this);
        }

        /// <summary>
        /// Static, so one assignment styles every IconButton built or restyled afterwards; the
        /// initial delegate does nothing, leaving constructor values in place.
        /// </summary>
        public static Action<IconButton> DefaultStyle = v => { };

        public FontIcon FontIcon
        {
            get => _control_icon.FontIcon;
            set => _control_icon.FontIcon = value;
        }

        /// <summary>
        /// Forwards to IconControl.SizeRequest, which also sets the icon's width, height and font
        /// size; setting FontSize afterwards changes only the font size.
        /// </summary>
        public int SizeRequest
        {
            get => _control_icon.SizeRequest;
            set => _control_icon.SizeRequest = value;
        }

        public double FontSize
        {
            get => _control_icon.FontSize;
            set => _control_icon.FontSize = value;
        }

        #region XAML support

        public void SetSizeRequestFromXaml(int value) => SizeRequest = value;

        #endregion

        /// <summary>
        /// Ignores both constraints and reports the icon's requested width and height as the
        /// button's size; those requests are written by IconControl when its SizeRequest changes.
        /// </summary>
        protected override Xamarin.Forms.SizeRequest OnMeasure(double widthConstraint, double heightConstraint)
        {
            return new Xamarin.Forms.SizeRequest(new Size(_control_icon.WidthRequest, _control_icon.HeightRequest));
        }
    }

    public class IconControl : View, IStyledControl
    {
        public FontIcon FontIcon
        {
            get => (FontIcon)GetValue(FontIconProperty);
            set => SetValue(FontIconProperty, value);
        }
        public static readonly BindableProperty FontIconProperty =
            BindableProperty.Create("FontIcon", typeof(FontIcon), typeof(IconControl), default(FontIcon),
                propertyChanged: (bindable, oldValue, newValue) => ((IconControl)bindable).OnFontIconChanged((FontIcon)oldValue, (FontIcon)newValue));
        /// <summary>
        /// Reads the FontIcon property, which already holds newValue here; the glyph text goes to
        /// the attached text property and the icon color becomes the normal text color.
        /// </summary>
        void OnFontIconChanged(FontIcon oldValue, FontIcon newValue)
        {
            Properties.TextProperties.SetText(this, FontIcon.CompiledText);
            Properties.ColorProperties.SetTextColorNormal(this, FontIcon.Color);
        }

        public int SizeRequest
        {
            get => (int)GetValue(SizeRequestProperty);
            set => SetValue(SizeRequestProperty, value);
        }
        /// <summary>
        /// Default is 24; the changed callback runs only when a value different from the current
        /// one is set, so width, height and font size stay untouched until SizeRequest is assigned.
        /// </summary>
        public static readonly BindableProperty SizeRequestProperty =
            BindableProperty.Create("SizeRequest", typeof(int), typeof(IconControl), 24,
                propertyChanged: (bindable, oldValue, newValue) => ((IconControl)bindable).OnSizeRequestChanged((int)oldValue, (int)newValue));
        /// <summary>
        /// Makes a square box whose font size equals its side: 32 gives a 32 by 32 request with
        /// font size 32.
        /// </summary>
        void OnSizeRequestChanged(int oldValue, int newValue)
        {
            WidthRequest = SizeRequest;
            HeightRequest = SizeRequest;
            FontSize = SizeRequest;
        }

        /// <summary>
        /// Kept in the attached TextProperties rather than a field, so it is read back from the
        /// same place the size handler writes it.
        /// </summary>
        public double FontSize
        {
            get => Properties.TextProperties.GetFontSize(this);
            set => Properties.TextProperties.SetFontSize(this, value);
        }

        public double IconOpacity
        {
            get => (double)GetValue(IconOpacityProperty);
            set => SetValue(IconOpacityProperty, value);
        }
        public static readonly BindableProperty IconOpacityProperty =
            BindableProperty.Create("IconOpacity", typeof(double), typeof(IconTextButton), 1.0);

        #region Construction

        public IconControl(IWindowContext window_context)
        {
            _window_context = window_context;
            // Wrapper is read once at construction.
            _wrapper = window_context.Wrapper;
        }

        #endregion

        #region IStyledControl

        public Color GetBackgroundColor(ControlInteractionState state) => Color.Transparent;
        /// <summary>
        /// Background and border are transparent in every interaction state; text falls back to
        /// black when no FontIcon is set.
        /// </summary>
        public Color GetTextColor(ControlInteractionState state) => (FontIcon == null) ? Color.Black : FontIcon.Color;
        public Color GetBorderColor(ControlInteractionState state) => Color.Transparent;

        #endregion

        protected readonly IWindowContext _window_context;
        protected readonly Wrapper _wrapper;
    }

    public class IconTextButton : LayoutButton
    {
        readonly IconControl _control_icon;
        readonly TextControl _control_text;

        public IconControl IconControl => _control_icon;
        public TextControl TextControl => _control_text;

        public static Action<IconTextButton> DefaultStyle = v => { };

        public IconTextButton(IWindowContext window_context)
            : base(window_context)
        {
            // Icon goes in the left slot and text fills the rest, start-aligned and vertically
            // centered.
            LeftControl = _control_icon = new IconControl(window_context);
            FillControl = _control_text = new TextControl(window_context)
            {
                HorizontalTextAlignment = Xamarin.Forms.TextAlignment.Start,
                VerticalTextAlignment = Xamarin.Forms.TextAlignment.Center
            };

            DefaultStyle(this);
        }

        protected override void ApplyDefaultStyle()
        {
            DefaultStyle(this);
        }

        public bool CacheEnabled
        {
            get => (bool)GetValue(CacheEnabledProperty);
            set => SetValue(CacheEnabledProperty, value);
        }
        public static readonly BindableProperty CacheEnabledProperty =
            BindableProperty.Create("CacheEnabled", typeof(bool), typeof(IconTextButton), true);

        /// <summary>
        /// These properties store nothing on the button; each reads and writes the child icon or
        /// text control directly.
        /// </summary>
        public FontIcon FontIcon
        {
            get => _control_icon.FontIcon;
            set => _control_icon.FontIcon = value;
        }

        public string Text
        {
            get => _control_text.Text;
            set => _control_text.Text = value;
        }

        public Color TextColorNormal
        {
            get => _control_text.TextColorNormal;
            set => _control_text.TextColorNormal = value;
        }

        public double FontSize
        {
            get => _control_text.FontSize;
            set => _control_text.FontSize = value;
        }

        public string FontFamily
        {
            get => _control_text.FontFamily;
            set => _control_text.FontFamily = value;
        }

        public FontAttributes FontAttributes
        {
            get => _control_text.FontAttributes;
            set => _control_text.FontAttributes = value;
        }

        #region XAML support

        /// <summary>
        /// Intended for XAML use only.
        /// </summary>
        public void SetTextFromXaml(string value) => Text = value;

        /// <summary>
        /// Intended for XAML use only.
        /// </summary>
        public void SetTextColorNormalFromXaml(Color value) => TextColorNormal = value;

        /// <summary>
        /// Intended for XAML use only.
        /// </summary>
        public void SetFontSizeFromXaml(double value) => FontSize = value;

        /// <summary>
        /// Intended for XAML use only.
        /// </summary>
        public void SetFontFamilyFromXaml(string value) => FontFamily = value;

        /// <summary>
        /// Intended for XAML use only.
        /// </summary>
        public void SetFontAttributesFromXaml(FontAttributes value) => FontAttributes = value;

        #endregion

        /// <summary>
        /// Rescales icon and label from the style's sizes by a factor per named size, truncating to
        /// whole numbers.
        /// </summary>
        protected override void _handleNamedSizeChanged(NamedSize oldValue, NamedSize newValue)
        {
            // Reapplying the style first is what lets each change start from the style's values;
            // if DefaultStyle does not assign these sizes, successive changes compound on the
            // already scaled ones.
            ApplyDefaultStyle();
            base._handleNamedSizeChanged(oldValue, newValue);

            switch (newValue)
            {
                case NamedSize.Micro:
                    // Halves both: an icon size of 24 becomes 12, and a font size of 15 becomes
                    // (int)7.5, which is 7.
                    _control_icon.SizeRequest = (int)(_control_icon.SizeRequest * 0.5);
                    _control_text.FontSize = (int)(_control_text.FontSize * 0.5);
                    break;

                case NamedSize.Small:
                    // With 24 and 15: icon 18, font (int)11.25, which is 11.
                    _control_icon.SizeRequest = (int)(_control_icon.SizeRequest * 0.75);
                    _control_text.FontSize = (int)(_control_text.FontSize * 0.75);
                    break;

                // Medium keeps the styled sizes; with no default case, any other NamedSize value
                // also leaves them as they are.
                case NamedSize.Medium:
                    break;

                case NamedSize.Large:
                    // With 24 and 15: icon 36, font (int)22.5, which is 22.
                    _control_icon.SizeRequest = (int)(_control_icon.SizeRequest * 1.5);
                    _control_text.FontSize = (int)(_control_text.FontSize * 1.5);
                    break;
            }
        }
    }

    public class ImageButton : LayoutButton
    {
        readonly ImageControl _control_image;

        public ImageControl ImageControl => _control_image;

        public ImageButton(IWindowContext window_context)
            : base(window_context)
        {
            // Empty padding, so the image fills the button.
            this.Padding = default;

            FillControl = _control_image = new ImageControl(window_context);

            DefaultStyle(this);
        }

        protected override void ApplyDefaultStyle()
        {
            DefaultStyle(this);
        }

        public ImageResource Resource
        {
            get => (ImageResource)GetValue(ResourceProperty);
            set => SetValue(ResourceProperty, value);
        }
        public static readonly BindableProperty ResourceProperty =
            BindableProperty.Create("Resource", typeof(ImageResource), typeof(ImageButton), default(ImageResource),
                propertyChanged: (bindable, oldValue, newValue) => ((ImageButton)bindable).OnResourceChanged((ImageResource)oldValue, (ImageResource)newValue));
        /// <summary>
        /// Forwards each change to the child image, which rebuilds its Source from the resource.
        /// </summary>
        void OnResourceChanged(ImageResource oldValue, ImageResource newValue)
        {
            _control_image.Resource = newValue;
        }

        public int SizeRequest
        {
            get => (int)GetValue(SizeRequestProperty);
            set => SetValue(SizeRequestProperty, value);
        }
        public static readonly BindableProperty SizeRequestProperty =
            BindableProperty.Create("SizeRequest", typeof(int), typeof(ImageButton), 24,
                propertyChanged: (bindable, oldValue, newValue) => ((ImageButton)bindable).OnSizeRequestChanged((int)oldValue, (int)newValue));
        /// <summary>
        /// Sets the button and its image to the same square request, for example 40 gives both 40
        /// by 40; like the icon size, nothing is set while the default 24 stands.
        /// </summary>
        void OnSizeRequestChanged(int oldValue, int newValue)
        {
            WidthRequest = SizeRequest;
            HeightRequest = SizeRequest;

            _control_image.HeightRequest = newValue;
            _control_image.WidthRequest = newValue;
        }

        public static Action<ImageButton> DefaultStyle = v => { };
    }

    public class ImageTextButton : LayoutButton
    {
        readonly ImageControl _control_image;
        readonly TextControl _control_text;

        public ImageControl ImageControl => _control_image;
        public TextControl TextControl => _control_text;

        public static Action<ImageTextButton> DefaultStyle = v => { };

        public ImageTextButton(IWindowContext window_context)
            : base(window_context)
        {
            // Same layout as IconTextButton, with an image in the left slot.
            LeftControl = _control_image = new ImageControl(window_context);
            FillControl = _control_text = new TextControl(window_context)
            {
                HorizontalTextAlignment = Xamarin.Forms.TextAlignment.Start,
                VerticalTextAlignment = Xamarin.Forms.TextAlignment.Center
            };

            DefaultStyle(this);
        }

        protected override void ApplyDefaultStyle()
        {
            DefaultStyle(this);
        }

        public bool CacheEnabled
        {
            get => (bool)GetValue(CacheEnabledProperty);
            set => SetValue(CacheEnabledProperty, value);
        }
        public static readonly BindableProperty CacheEnabledProperty =
            BindableProperty.Create("CacheEnabled", typeof(bool), typeof(ImageTextButton), true);

        /// <summary>
        /// Unlike ImageButton.Resource this is not bindable; it reads and writes the image's own
        /// bindable Resource.
        /// </summary>
        public ImageResource Resource
        {
            get => _control_image.Resource;
            set => _control_image.Resource = value;
        }
    }
}
