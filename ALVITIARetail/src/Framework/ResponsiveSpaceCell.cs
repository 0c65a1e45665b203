using Xamarin.Forms;
using ALVITIA.Forms;


namespace ALVITIA.Framework
{

/**
\brief
Provides empty container for responsive tables.
*/

public sealed class ResponsiveSpaceCell : ResponsiveCell
{

/**
\brief
Initializes component.
*/

public ResponsiveSpaceCell(IWindowContext window_context)
    : base(window_context)
{ }

/**
\brief
Gets simplified estimation of content width if current mode used.
*/

public override double GetSimplifiedMeasureWidth(bool allow_measure) => 10;

/**
\brief
Gets simplified estimation of content height if current mode used.
*/

public override double GetSimplifiedMeasureHeight(
    double width,
    double default_height,
    bool   allow_measure
    ) => 10;

} // ResponsiveSpaceCell

}
