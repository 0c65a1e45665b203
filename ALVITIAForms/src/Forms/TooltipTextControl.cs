/*
 * Word-wrapping text control for tooltips, where a null text is shown as empty.
 */
using System;

namespace ALVITIA.Forms
{
  public sealed class TooltipTextControl : TextControl
  {
    public TooltipTextControl(IWindowContext window_context, string text) : base(window_context)
    {
      Text = text ?? String.Empty;
      LineBreakMode = Xamarin.Forms.LineBreakMode.WordWrap;
    }
  }
}
