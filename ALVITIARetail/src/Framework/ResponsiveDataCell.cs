using System;
using ALVITIA.Forms;
using Xamarin.Forms;

namespace ALVITIA.Framework
{

/**
\brief
Provides base class for cells which act as data channels - that is class dedicated to such cells should
be used. The view written inside it (in XAML too) is its Content, wrapped for validation.
*/

[ContentProperty(nameof(Content))]
public class ResponsiveDataCell : ResponsiveCell
{

/**
\brief
Initializes component.
*/

public ResponsiveDataCell(IWindowContext window_context)
    : base(window_context)
{
    // Data cells default to 65 in M and 75 in L, leaving room for a header cell of 35 or 25 on the
    // same row.
    S = 100;
    M = 65;
    L = 75;
}


/**
\brief
Gets or sets content of the cell.
*/

public override View Content
{
    get
    {
        // Content is whatever sits inside the ValidatableElementLayout wrapper; with no wrapper it
        // reads as null.
        if (DirectContent is ValidatableElementLayout vel)
            return vel.Content;

        return null;
    }

    set
    {
        if (DirectContent is ValidatableElementLayout vel)
            vel.Content = value;
        else
        {
            // The first assignment creates the wrapper so every data view gets validation; later
            // assignments swap only the inner content.
            vel = new ValidatableElementLayout(_window_context);

            vel.Content = value;

            DirectContent = vel;
        }
    }
}

/**
\brief
Gets simplified estimation of content height if current mode used.
*/

public override double GetSimplifiedMeasureHeight(double width, double default_height, bool allow_measure)
{
    // Measure the wrapper only when allowed, the wrapper is collapsed and the inner view has no
    // explicit height over 1; otherwise use the base estimate.
    if (allow_measure)
        if (DirectContent is ValidatableElementLayout vel)
            if (!vel.IsExpanded && !(vel.Content?.HeightRequest > 1))
                return DirectContent.Measure(width, Double.PositiveInfinity, MeasureFlags.IncludeMargins).Request.Height;

    return base.GetSimplifiedMeasureHeight(width, default_height, allow_measure);
}

}                             // ResponsiveDataCell

}
