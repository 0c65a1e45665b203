#region

using ALVITIA.Forms;
using Xamarin.Forms;

#endregion

namespace ALVITIA.Framework
{

/**
\brief
Provides container for form headlines suitable for cells which hold key (e.g. upper) data area.
*/

public sealed class ResponsiveFormHeadlineCell : ResponsiveCell
{

/**
\brief
Initializes component.
*/

public ResponsiveFormHeadlineCell(IWindowContext window_context)
    : base(window_context)
{
    S = 100;
    M = 100;
    L = 100;
    label     = new FormHeadline(window_context);
    Content   = label;
    // Headline heights vary with Level, so the content is measured instead of estimated.
    IsMeasureContentAllowed = true;
}

/**
\brief
Gets or sets text to show in the headline.
*/

public string Text
{ get => label.Text ?? string.Empty; set => label.Text = value ?? string.Empty; }

/**
\brief
Headline level (size category) - must be between 1 and FormHeadline.LEVELS inclusive - and defines
headline typing.
*/

public int Level
{ get => label.Level; set => label.Level = value; }


public void SetTextFromXaml(string value) => Text = value;

public void SetLevelFromXaml(int value) => Level = value;

private readonly FormHeadline label;

}                             // ResponsiveFormHeadlineCell

}
