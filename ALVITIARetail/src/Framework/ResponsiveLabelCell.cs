using Xamarin.Forms;
using ALVITIA.Forms;


namespace ALVITIA.Framework
{

/**
\brief
Provides container for label.
*/

public sealed class ResponsiveLabelCell : ResponsiveDataCell
{

public ResponsiveLabelCell(IWindowContext window_context)
    : base(window_context)
{
    label = new Label()
    {
        VerticalTextAlignment = TextAlignment.Center
    };

    // The label is wrapped in a ValidatableElementLayout by the ResponsiveDataCell Content setter.
    Content = label;
}

/**
\brief
Gets or sets text to show in the label.
*/

public string Text
{ get => label.Text ?? string.Empty; set => label.Text = value ?? string.Empty; }

public void SetTextFromXaml(string value) => Text = value;

private readonly Label label;

} // ResponsiveLabelCell

}
