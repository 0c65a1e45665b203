using Xamarin.Forms;
using ALVITIA.Forms;
using ALVITIA.Standard;


namespace ALVITIA.Framework
{

/**
\brief
Provides container for label. Such cells should be used when label data is presented, e.g. when aggregating info.
*/

public sealed class ResponsiveTextCell : ResponsiveDataCell
{

public ResponsiveTextCell(IWindowContext window_context)
    : base(window_context)
{
    _label = new TextControl(window_context)
    {
        FontAttributes  = FontAttributes.None,
        VerticalTextAlignment = TextAlignment.Center,
        LineBreakMode   = LineBreakMode.WordWrap
    };

    // Stored inside a ValidatableElementLayout through the base Content setter, so
    // TextHeightRequest applies to the inner label.
    Content = _label;
}

/**
\brief
Gets or sets text to show in the label.
*/

public string Text
{ get => _label.Text ?? string.Empty; set => _label.Text = value ?? string.Empty; }

/**
\brief
Gets or sets font attributes of the content.
*/

public FontAttributes FontAttributes
{ get => _label.FontAttributes; set => _label.FontAttributes = value; }

/**
\brief
Height request for the label.
*/


public double TextHeightRequest
{ get => _label.HeightRequest; set => _label.HeightRequest = value; }

public void SetTextFromXaml(string value) => Text = value;

public void SetFontAttributesFromXaml(FontAttributes value) => FontAttributes = value;

/// <summary>
/// A value more than 1 away from -1 acts as an explicit height for the simplified estimate.
/// </summary>
public void SetTextHeightRequestFromXaml(double value) => TextHeightRequest = value;

private readonly TextControl _label;

} // ResponsiveTextCell

}
