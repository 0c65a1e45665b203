using System;
using System.Collections.Generic;
using ALVITIA.Forms;
using ALVITIA.Standard;
using Xamarin.Forms;

namespace ALVITIA.Framework
{

#region ResponsiveCell

/**
\brief
Provides base class for cells attached to ResponsiveTable.
*/

public class ResponsiveCell : Layout<View>, IResponsiveTableChild
{

/**
\brief
Gets or sets minimum number of cells taken in width for Small form mode.

Default is 100 (one per row).
*/

public int S { get; set; } = 100;

/**
\brief
Gets or sets minimum number of cells taken in width for Medium form mode.

Default is 100 (one per row).
*/

public int M { get; set; } = 100;

/**
\brief
Gets or sets minimum number of cells taken in width for Large form mode.

Default is 100 (one per row).
*/

public int L { get; set; } = 100;

/**
\brief
Gets or sets sets if cell within table is visible.
*/

public bool IsCellVisible { get; set; } = true;

/**
\brief
Initializes the component.
*/

public ResponsiveCell(IWindowContext window_context)
{
    _window_context = window_context;
    _wrapper = _window_context.Wrapper;
}

/**
\brief
Direct child/content of the layout.
*/

public View DirectContent
{
    get => _direct_content;

    set
    {
        // Removing the old view first keeps at most one content view in Children; assigning the
        // same view again removes and reinserts it.
        if (_direct_content != null) Children.Remove(_direct_content);

        _direct_content = value;

        // Inserted at index 0 so the content stays the first child ahead of anything else added to
        // Children.
        if (_direct_content != null) Children.Insert(0, _direct_content);

        _handleContentChanged();
    }
}

/**
\brief
Gets or sets the content to render inside.
*/

public virtual View Content
{
    get => DirectContent;

    set => DirectContent = value;
}

/**
\brief
Specifies that a child has been added.
*/

protected override bool ShouldInvalidateOnChildAdded(View child)
{
    return true;
}

/**
\brief
Specifies that a child has been removed.
*/

protected override bool ShouldInvalidateOnChildRemoved(View child)
{
    return true;
}

/**
\brief
Override to perform tasks when Content has changed.
*/

protected virtual void _handleContentChanged()
{
    InvalidateLayout();
}

/**
\brief
This method must be called on child, so it is added to parent and so the cell is rendered properly.
*/

public void RegisterAsParent(ResponsiveTable parent)
{
    parent.Children.Add(this);
    RenderIfNecessary();
}

/**
\brief
Specifies that a new line is necessary before this child.
*/

public bool Clear { get; set; }

/**
\brief
Specifies that the content may be measured to estimate the cell height.
*/

public bool IsMeasureContentAllowed { get; set; }

/**
\brief
Gets parent table.
*/

public ResponsiveTable Table => Parent as ResponsiveTable;

/**
\brief
Sets positions and sizes of the direct content.
*/

protected override void LayoutChildren(double x, double y, double width, double height)
{
    _direct_content?.Layout(new Rectangle(x, y, width, height));
}

/**
\brief
Forces container to measure it's direct content.
*/

protected override SizeRequest OnMeasure(double widthConstraint, double heightConstraint)
{
    // With no content the cell still asks for a 10 by 10 size, so an empty cell never measures as
    // zero.
    return _direct_content?.Measure(widthConstraint, heightConstraint) ?? new SizeRequest(new Size(10, 10));
}

/**
\brief
Gets simplified estimation of content width if current mode used.
*/

public virtual double GetSimplifiedMeasureWidth(bool allow_measure)
{
    if (_direct_content == null) return 0;

    if (Content is ISimplifiedMeasureControl simplified)
    {
        return simplified.SimplifiedMeasureWidth;
    }
    // A WidthRequest of -1 means unset; anything more than 1 away from -1, such as 0 or 120,
    // counts as an explicit width.
    if (Math.Abs(_direct_content.WidthRequest - (-1)) > 1)
        return _direct_content.WidthRequest;

    if (_direct_content.MinimumWidthRequest > 0)
        return _direct_content.MinimumWidthRequest;

    return 0;
}

/**
\brief
Gets simplified estimation of content height if current mode used.
*/

public virtual double GetSimplifiedMeasureHeight(double width, double default_height, bool allow_measure)
{
    if (_direct_content == null) return 0;

    if (Content is ISimplifiedMeasureControl simplified)
    {
        return simplified.SimplifiedMeasureHeight;
    }
    // Same unset test as for width: only a HeightRequest more than 1 away from -1 is returned as
    // is.
    if (Math.Abs(_direct_content.HeightRequest - (-1)) > 1)
        return _direct_content.HeightRequest;

    // Full measurement runs only when the cell opts in, because measuring with unbounded height
    // costs more than reading requests.
    if (IsMeasureContentAllowed)
    {
        return _direct_content.Measure(width, Double.PositiveInfinity, MeasureFlags.IncludeMargins).Request.Height;
    }

    if (_direct_content.MinimumHeightRequest > 0)
        return _direct_content.MinimumHeightRequest;

    return 0;
}

/**
\brief
Should we try to compact the cell vertically?
*/

public virtual bool IsCompactVertical
{
    get
    {
        if (_direct_content == null)
        {
            // An empty cell is always treated as compactable.
            return true;
        }

        var cnt = Content;

        return cnt is Label || cnt is TextControl;
    }
}

private static ResponsiveIdiom _getCachedIdiom(IWindowContext window_context)
{
    // The idiom is computed once per process and shared by every cell; ClearFormMode resets it so
    // the next call recomputes it.
    if (_cachedIdiom != ResponsiveIdiom.None)
        return _cachedIdiom;

    // window_context is dereferenced here before the null check further down, so that check is
    // never reached with null.
    var responsive_form_mode = (ResponsiveFormMode)(long)window_context.Wrapper.Settings().Get(FrameworkSettings.ResponsiveFormMode);

    // iOS always gets M, whatever the setting or screen size.
    if (global::Platform.Is(OperatingSystem.iOS))
        _cachedIdiom = ResponsiveIdiom.M;
    else if (responsive_form_mode == ResponsiveFormMode.S)
        _cachedIdiom = ResponsiveIdiom.S;
    else if (responsive_form_mode == ResponsiveFormMode.M)
        _cachedIdiom = ResponsiveIdiom.M;
    else if (responsive_form_mode == ResponsiveFormMode.L)
        _cachedIdiom = ResponsiveIdiom.L;
    else if (window_context is null)
        _cachedIdiom = ResponsiveIdiom.M;
    else
    {
        var bounds = window_context.GetPageBounds();
        // The smaller side decides, so rotating the device gives the same idiom: 1280x720 gives
        // 720, which is M.
        var dim    = Math.Min(bounds.Width, bounds.Height);

        // Over 800 gives L, over 350 up to 800 gives M, and 350 or below gives S.
        if (dim > 800)
            _cachedIdiom = ResponsiveIdiom.L;
        else if (dim > 350)
            _cachedIdiom = ResponsiveIdiom.M;
        else _cachedIdiom = ResponsiveIdiom.S;
    }

    return _cachedIdiom;
}

/**
\brief
Gets current responsive idiom.
*/

public static ResponsiveIdiom GetResponsiveIdiom(IWindowContext window_context) => _getCachedIdiom(window_context);

/// <summary>
/// Clears current responsive idiom cache so mode can be changed without restart.
/// </summary>
public static void ClearFormMode() => _cachedIdiom = ResponsiveIdiom.None;

/**
\brief
If cell should react to changes.
*/

public virtual void RenderIfNecessary()
{ }

/**
\brief
Gets or sets minimum number of cells taken in width for all form modes.
*/

public int Always
{ set { M = S = L = value; } }

/**
\brief
Gets minimum cell count to take in current form mode.
*/

public int GetSpan()
{
    var idiom = _getCachedIdiom(_window_context);

    switch (idiom)
    {
        case ResponsiveIdiom.L: return L;
        case ResponsiveIdiom.M: return M;
    }

    // S also covers any idiom other than L or M, including None.
    return S;
}

internal void SetAlwaysFromXaml(int value) => Always = value;

internal void SetSFromXaml(int value) => S = value;

internal void SetMFromXaml(int value) => M = value;

internal void SetLFromXaml(int value) => L = value;

internal void SetClearFromXaml(bool value) => Clear = value;

internal void SetIsMeasureContentAllowedFromXaml(bool value) => IsMeasureContentAllowed = value;

internal void SetContentFromXaml(View child) => Content = child;

protected readonly IWindowContext _window_context;

protected readonly Wrapper _wrapper;

protected Wrapper Wrapper => _wrapper;

private View _direct_content;

private static ResponsiveIdiom _cachedIdiom = ResponsiveIdiom.None;

}                             // ResponsiveCell

#endregion                    // ResponsiveCell

}
