/*
 * Yes/no button pair whose Value can be true, false or null. Clicking a button sets Value to that
 * button's choice, or back to null if Value already holds it. The bindable property's change
 * callback then reports the new value through ValueChangedCommand and recolors the buttons,
 * marking the selected one as pressed and the other gray.
 */
using Xamarin.Forms;
using ALVITIA.Forms.Properties;

namespace ALVITIA.Forms
{
  public sealed class TriStateControl : Layout<View>
  {
    /// <summary>
    /// The callback runs only when the stored value actually changes. Setting Value from outside
    /// therefore also fires ValueChangedCommand.
    /// </summary>
    public static readonly BindableProperty ValueProperty =
      BindableProperty.Create(nameof(Value), typeof(bool?), typeof(TriStateControl), default(bool?), BindingMode.OneWay, propertyChanged: (bindable, oldValue, newValue) =>
      {
        var control = (TriStateControl)bindable;
        control.OnValueChanged((bool?)oldValue, (bool?)newValue);
      });

    readonly TextButton _button_true;
    readonly TextButton _button_false;

    public Command<bool?> ValueChangedCommand;

    public TriStateControl(IWindowContext window_context)
    {
      _button_true = new TextButton(window_context)
      {
        Text = "#yes".Translate(),
        ClickedCommand = new Command(() => { _sendValueChanged(true); }),
      };
      Children.Add(_button_true);

      _button_false = new TextButton(window_context)
      {
        Text = "#no".Translate(),
        ClickedCommand = new Command(() => { _sendValueChanged(false); }),
      };
      Children.Add(_button_false);
    }

    public bool? Value
    {
      get { return (bool?)GetValue(ValueProperty); }
      set { SetValue(ValueProperty, value); }
    }

    void OnValueChanged(bool? oldValue, bool? newValue)
    {
      ValueChangedCommand?.Execute(newValue);
      _updateVisibility(newValue);
    }

    void _sendValueChanged(bool? value)
    {
      // This makes each button a toggle. With Value true, clicking yes gives null and clicking no
      // gives false.
      if (value == Value)
      {
        value = null;
      }
      Value = value;
      // Recoloring here also covers the case where SetValue raises no change.
      _updateVisibility(value);
    }

    void _updateVisibility(bool? value)
    {
      _button_true.SetBackgroundColorNormal(value.HasValue && value.Value ? HardcodedStyles.ColorBlockPressed : Color.Gray);
      _button_false.SetBackgroundColorNormal(value.HasValue && !value.Value ? HardcodedStyles.ColorBlockPressed : Color.Gray);
    }

    protected override void LayoutChildren(double x, double y, double width, double height)
    {
      // Each button gets half the width minus 5, leaving a 10-unit gap. With a width of 200, yes
      // spans x to x+95 and no starts at x+105 with width 95.
      _button_true.Layout(new Rectangle(x, y, (width / 2) - 5, height));
      _button_false.Layout(new Rectangle(x + (width / 2) + 5, y, (width / 2) - 5, height));
    }
  }
}
