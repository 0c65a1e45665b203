using ALVITIA.Forms;
using Xamarin.Forms;
using ALVITIA.Retail;


namespace ALVITIA.Framework
{

/**
\brief
Provides container for label, used for cells containing headers.
*/

public sealed class ResponsiveHeaderCell : ResponsiveCell, IHelpElement
{

public ResponsiveHeaderCell(IWindowContext window_context)
    : base(window_context)
{
    // With M 35 and L 25, a header leaves room for a data cell of 65 or 75 on the same row.
    S = 100;
    M = 35;
    L = 25;
    // Headers always start a new row.
    Clear = true;
    label = new TextControl(window_context)
    {
        FontAttributes = FontAttributes.Bold,
        VerticalTextAlignment = TextAlignment.Center,
        LineBreakMode = LineBreakMode.WordWrap
    };

    Content = label;
}


/**
\brief
Optional help "Question"-Icon next to the header, only visible if "helpText" is set.
*/
private HelpIconButton helpIcon = null;

/**
\brief
Gets or sets text for header.
*/

public string Text
{ get => label.Text ?? string.Empty; set => label.Text = value ?? string.Empty; }

/**
\brief
Gets or sets color on text for header.
*/

public Color TextColorNormal
{ get => label.TextColorNormal; set => label.TextColorNormal = value; }

/**
\brief
Gets or sets text handling type for header.
*/

public LineBreakMode LineBreakMode
{ get => label.LineBreakMode; set => label.LineBreakMode = value; }

public void SetTextFromXaml(string value) => Text = value;

public void SetTextColorNormalFromXaml(Color value) => TextColorNormal = value;

public void SetLineBreakModeFromXaml(LineBreakMode value) => LineBreakMode = value;

private readonly TextControl label;

public void TryEnableHelp(PageType page_name, ControlName style_id)
{
    // Help is attached at most once per cell; later calls are ignored once the icon exists.
    if (helpIcon is null)
    {
        var (helpTitle, helpText, helpIconColor) = Wrapper.Get<AppHelpService>().GetHelpText(page_name, style_id);

        if (!string.IsNullOrEmpty(helpText))
        {
            this.EnableHelp(helpTitle, helpText, helpIconColor);
        }
    }
}

public void EnableHelp(string helpTitle, string helpText, string helpIconColor = null)
{
    if (!string.IsNullOrEmpty(helpText))
    {
        // Content measurement is switched on because the label-plus-icon row has no single height
        // request to estimate from.
        IsMeasureContentAllowed = true;

        helpIcon = new HelpIconButton(_window_context, helpTitle, helpText, helpIconColor, 20);
        helpIcon.BackgroundColorNormal = AppStyle.PageBackgroundColor;

        // Label should fill all available space
        label.HorizontalOptions = LayoutOptions.Fill;

        // Horizontal StackLayout with (label, helpIcon)
        var container = new StackLayout() { Orientation = StackOrientation.Horizontal };
        // The content is replaced before label is added to the container, so label is detached
        // from its old parent first.
        this.Content = container;

        container.Children.Add(label);
        container.Children.Add(helpIcon);
    }
}

} // ResponsiveHeaderCell

}
