using Xamarin.Forms;

namespace ALVITIA.Forms.Properties
{
    /// <summary>
    /// Attachable text settings of the framework's text controls (TextControl, TextButton, the
    /// editors, icons). The property names match those the renderers watch ("Text", "FontSize").
    /// </summary>
    public static class TextProperties
    {
        public const double DEFAULT_FONT_SIZE = 14;

        public static readonly BindableProperty TextProperty =
            BindableProperty.Create("Text", typeof(string), typeof(TextProperties), default(string));

        public static string GetText(BindableObject bindable) => (string)bindable.GetValue(TextProperty);
        public static void SetText(BindableObject bindable, string value) => bindable.SetValue(TextProperty, value);

        public static readonly BindableProperty PlaceholderProperty =
            BindableProperty.Create("Placeholder", typeof(string), typeof(TextProperties), default(string));

        public static string GetPlaceholder(BindableObject bindable) => (string)bindable.GetValue(PlaceholderProperty);
        public static void SetPlaceholder(BindableObject bindable, string value) => bindable.SetValue(PlaceholderProperty, value);

        public static readonly BindableProperty FontSizeProperty =
            BindableProperty.Create("FontSize", typeof(double), typeof(TextProperties), DEFAULT_FONT_SIZE);

        public static double GetFontSize(BindableObject bindable) => (double)bindable.GetValue(FontSizeProperty);
        public static void SetFontSize(BindableObject bindable, double value) => bindable.SetValue(FontSizeProperty, value);

        public static readonly BindableProperty FontFamilyProperty =
            BindableProperty.Create("FontFamily", typeof(string), typeof(TextProperties), default(string));

        public static string GetFontFamily(BindableObject bindable) => (string)bindable.GetValue(FontFamilyProperty);
        public static void SetFontFamily(BindableObject bindable, string value) => bindable.SetValue(FontFamilyProperty, value);

        public static readonly BindableProperty FontAttributesProperty =
            BindableProperty.Create("FontAttributes", typeof(FontAttributes), typeof(TextProperties), FontAttributes.None);

        public static FontAttributes GetFontAttributes(BindableObject bindable) => (FontAttributes)bindable.GetValue(FontAttributesProperty);
        public static void SetFontAttributes(BindableObject bindable, FontAttributes value) => bindable.SetValue(FontAttributesProperty, value);
    }
}
