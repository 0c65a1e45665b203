using ALVITIA.Forms;
using Xamarin.Forms;

namespace ALVITIA.Framework
{

/**
\brief
Provides container for section title used in forms.
*/

public sealed class SectionTitle : TextControl
{
    /**
    \brief
    Initializes component.
    */

    public SectionTitle(IWindowContext window_context)
        : base(window_context)
    {
        TextColorNormal       = AppStyle.DefaultFloatingActionButtonColor;
        FontSize              = 14;
        HorizontalOptions     = LayoutOptions.Fill;
        VerticalOptions       = LayoutOptions.Fill;
        // The fixed height of 36 plus bottom text alignment keeps the title sitting on the 10-unit
        // bottom margin.
        HeightRequest         = 36;
        VerticalTextAlignment = TextAlignment.End;
        Margin                = new Thickness( 0, 0, 0, 10 );
    }

    /**
    \brief
    Gets or sets section title.
    */

    public string Title
    {
        // The getter returns the trimmed text, not the stored text.
        get => Text?.Trim() ?? string.Empty;
        // The value is translated before display, so the getter returns translated text, not the
        // key that was set.
        set => Text = value.Translate();
    }
}
}
