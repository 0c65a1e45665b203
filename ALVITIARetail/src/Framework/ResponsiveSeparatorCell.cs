/*
 * A full-width table cell that holds a separator line: spans are 100 for all three form modes and
 * the content is a FormSeparator.
 */
using Xamarin.Forms;
using ALVITIA.Forms;


namespace ALVITIA.Framework
{

/**
\brief
Provides container for separator line.
*/

public sealed class ResponsiveSeparatorCell : ResponsiveCell
{

public ResponsiveSeparatorCell(IWindowContext window_context)
    : base(window_context)
{
    S = 100;
    M = 100;
    L = 100;

    var sep = new FormSeparator();

    Content = sep;
}

} // ResponsiveSeparatorCell

}
