/*
 * Green debug text strip, with at most one instance per window id, obtained through Get. Its
 * visibility is not kept in a field but is read back from the "debugtext.visible" setting that
 * SetVisible writes. The shown text combines one main text with keyed additional texts, and the
 * label is updated on the main thread after each SetText.
 */
using System;
using System.Collections.Immutable;
using System.Linq;
using ALVITIA.Assets;
using ALVITIA.Exceptions;
using ALVITIA.Extensions;
using ALVITIA.Logging;
using ALVITIA.Resources;
using ALVITIA.Standard;
using ALVITIA.Utils;
using Xamarin.Forms;

namespace ALVITIA.Forms
{
  /// <summary>
  /// This control shows a floating debug text field.
  /// There can be only one instance per window.
  /// </summary>
  public sealed class DebugTextControl : Layout<View>
  {
    /// <summary>
    /// DetailLayout reserves this many units at the bottom of the page whenever the strip is
    /// visible.
    /// </summary>
    public static readonly int DefaultHeight = 120;

    private string _text_main = null;
    /// <summary>
    /// Setting the same key again replaces its earlier value. Entries whose value is null or empty
    /// are left out of the shown text.
    /// </summary>
    private ImmutableDictionary<string, string> _additional_texts = ImmutableDictionary<string, string>.Empty;

    private readonly IWindowContext _window_context;
    private readonly Wrapper _wrapper;

    private readonly TextControl _text_control;

    private DebugTextControl(IWindowContext window_context) : base()
    {
      _window_context = window_context;
      _wrapper = window_context.Wrapper;

      this.InputTransparent = true;
      this.BackgroundColor = Color.FromHex("#39c278");
      // The label uses a smaller font than the toolbar text (0.6 of ToolbarFontSize) and wraps
      // words so that several debug lines fit in the fixed height.
      _text_control = new TextControl(window_context)
      {
        LineBreakMode = LineBreakMode.WordWrap,
        TextColorNormal = AppStyleBase.ToolbarForegroundColor,
        FontSize = AppStyleBase.ToolbarFontSize * 0.6,
        FontAttributes = AppStyleBase.ToolbarFontAttributes,
      };

      this.Children.Add(_text_control);

      this._updateVisibility();
    }

    public void SetVisible(bool value = true)
    {
      // The flag is written to the wrapper settings first, so that _updateVisibility reads the new
      // value.
      _window_context.Wrapper.Settings().Set((SettingsKey)"debugtext.visible", (SettingsValue)value);
      this._updateVisibility();
    }

    private void _updateVisibility()
    {
      this.IsVisible = (bool)_window_context.Wrapper.Settings().Get((SettingsKey)"debugtext.visible");
    }

    // ----------------------------------------------------------------------------
    private static ImmutableDictionary<long, DebugTextControl> _instances = ImmutableDictionary<long, DebugTextControl>.Empty;
    public static DebugTextControl Get(IWindowContext window_context)
    {
      var id = window_context.GetId();
      if (_instances.TryGetValue(id, out var viewer))
      {
        return viewer;
      }
      viewer = new DebugTextControl(window_context);
      _instances = _instances.SetItem(id, viewer);
      return viewer;
    }

    // ----------------------------------------------------------------------------
    protected override void LayoutChildren(double x, double y, double width, double height)
    {
      // The single label is inset 10 units on each side and uses the full height.
      _text_control.Layout(new Rectangle(x + 10, y, width - 20, height));
    }

    public void SetText(string value)
    {
      _text_main = value;
      this._updateText();
    }
    public void SetText(SettingsKey key, string value)
    {
      // For example, SetText(a, "x") followed by SetText(a, "y") leaves only "y" for key a.
      _additional_texts = _additional_texts.SetItem((string)key, value);
      this._updateText();
    }
    private void _updateText()
    {
      // The assignment is posted with BeginInvokeOnMainThread, so the label changes after SetText
      // returns rather than inside it.
      MainThread.Of(_wrapper).BeginInvokeOnMainThread(() =>
      {
        // A null main text concatenates as empty, and Trim removes leading and trailing
        // whitespace. As a result, no main text or no additional entries leaves no stray line
        // break at either end.
        _text_control.Text = (_text_main + "\n" + _additional_texts.Where(o => !string.IsNullOrEmpty(o.Value)).Join("\n")).Trim();
      });
    }
  }
}
