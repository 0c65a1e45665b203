/*
 * Builds a time picker as a grid with an hour wheel (0 to 23) and a minute wheel (0 to 59)
 * separated by a colon, plus Cancel and OK buttons underneath. Each wheel selection runs
 * _validate, which reads both selected keys into _result_time and sets _result_is_valid. The
 * scheduled token later copies that flag onto the OK button's enabled state on the main thread. OK
 * waits until neither wheel is busy and then passes _result_time to Done, while Cancel only
 * forwards to the Cancel command. When parsing fails, _result_time keeps its last successful
 * value.
 */
using Xamarin.Forms;
using System;
using System.Linq;
using System.Collections.Generic;
using System.Threading.Tasks;
using ALVITIA.Forms.Properties;

namespace ALVITIA.Forms
{
  /// <summary>
  /// A control for picking a single time
  /// </summary>
  public sealed class TimePickerControl : Grid
  {
    readonly IWindowContext _window_context;
    readonly PickerControl _hour_picker;
    readonly PickerControl _minute_picker;

    readonly TextButton _button_cancel;
    readonly TextButton _button_ok;

    TimeOfDay _result_time;
    bool _result_is_valid;

    /// <summary>
    /// Carries the validity flag to the OK button: _validate calls ForceNow on success and Schedule
    /// on failure, and the callback is built with a two-second span.
    /// </summary>
    readonly ScheduledExecutionDelegateToken _scheduledInvalidation;

    public Command Cancel;
    public Command<TimeOfDay> Done;

    /// <summary>
    /// The start time is chosen in this order: startTime if it has a value, else control.Time when
    /// IsNotNull holds for it, else the current time.
    /// </summary>
    public TimePickerControl(IWindowContext window_context, TimeControl control, TimeOfDay? startTime = null)
    {
      _window_context = window_context;

      RowSpacing = 10;
      ColumnSpacing = 10;

      RowDefinitions.Add(new RowDefinition { Height = new GridLength(200) });
      RowDefinitions.Add(new RowDefinition { Height = new GridLength(32) });

      ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(100) });
      ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(10) });
      ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(100) });

      _hour_picker = new PickerControl(window_context)
      {
        OptionSelectedCommand = new Command(_validate),
        HorizontalTextAlignment = TextAlignment.Center,
      };
      // Keys are the plain decimal index and the shown text is zero-padded, so hour 7 has key "7"
      // and text "07".
      _hour_picker.Source = OptionSource.Create(() => { return Enumerable.Range(0, 24).Select(i => Option.From((OptionKey)i.ToString(), _formatHours(i))); });
      SetColumn(_hour_picker, 0);
      SetRow(_hour_picker, 0);

      var label_colon = new TextControl(window_context)
      {
        Text = ":",
        HorizontalTextAlignment = TextAlignment.Center,
        FontSize = 22,
      };
      SetColumn(label_colon, 1);
      SetRow(label_colon, 0);

      _minute_picker = new PickerControl(window_context)
      {
        OptionSelectedCommand = new Command(_validate),
        HorizontalTextAlignment = TextAlignment.Center,
      };
      _minute_picker.Source = OptionSource.Create(() =>
      {
        return Enumerable.Range(0, 60).Select(i => Option.From((OptionKey)i.ToString(), _formatMinutes(i)));
      });
      SetColumn(_minute_picker, 2);
      SetRow(_minute_picker, 0);

      TimeOfDay time;

      {
        var s = startTime;
        if (s.HasValue)
        {
          time = s.GetValueOrDefault();
        }
        else
        {
          if (control.Time.IsNotNull())
          {
            time = control.Time;
          }
          else
          {
            time = TimeOfDay.Now;
          }
        }
      }

      // The selected options use the same key and text as the source entries, so 9:05 selects keys
      // "9" and "5", shown as "09" and "05".
      _hour_picker.SelectedOption = Option.From((OptionKey)time.Hours.ToString(), _formatHours(time.Hours));
      _minute_picker.SelectedOption = Option.From((OptionKey)time.Minutes.ToString(), _formatMinutes(time.Minutes));


      _button_cancel = new TextButton(window_context)
      {
        Text = "#cancel".Translate(),
        ClickedCommand = new Command(() =>
        {
          Cancel?.Execute(null);
        })
      };
      SetColumn(_button_cancel, 0);
      SetRow(_button_cancel, 1);

      _button_ok = new TextButton(window_context)
      {
        Text = "#ok".Translate(),
        ClickedCommand = new Command(async () =>
        {
          // The loops below delay Done until both wheels stop being busy, polling every 50 ms;
          // the result is read after them, so a wheel still settling at the click is included.
          while (_hour_picker.IsBusy)
          {
            await Task.Delay(50);
          }

          while (_minute_picker.IsBusy)
          {
            await Task.Delay(50);
          }

          var result_time = _result_time;
          Done?.Execute(result_time);
        })
      };
      SetColumn(_button_ok, 2);
      SetRow(_button_ok, 1);


      Children.Add(_hour_picker);
      Children.Add(label_colon);
      Children.Add(_minute_picker);
      Children.Add(_button_cancel);
      Children.Add(_button_ok);

      // The name combines the type name and this element's Id. The callback is sent to the main
      // thread because it changes the enabled state of a button.
      _scheduledInvalidation = new ScheduledExecutionDelegateToken(
        $"{nameof(TimePickerControl)}-{Id}",
        TimeSpan.FromSeconds(2),
        () =>
        {
          Device.BeginInvokeOnMainThread(_validateDisplay);
        });

      // Runs after the token is assigned, so this first validation can reach the token. The ?. in
      // _validate covers any call made before that.
      _validate();
    }

    string _formatHours(int hours)
    {
      // The "00" format pads to two digits: 5 becomes "05" and 23 stays "23".
      return $"{hours:00}";
    }

    string _formatMinutes(int minutes)
    {
      return $"{minutes:00}";
    }

    void _validate()
    {
      try
      {
        // Casting the option keys to int can throw. Any exception from here on is caught below and
        // marks the result invalid.
        var hh = (int)_hour_picker.SelectedOption.Key;
        var mm = (int)_minute_picker.SelectedOption.Key;

        _result_time = new TimeOfDay(hh, mm, 0);
        _result_is_valid = true;

        _scheduledInvalidation?.ForceNow();
      }
      catch (Exception e)
      {
        Log.Fatal(e);
        _result_is_valid = false;
        _scheduledInvalidation?.Schedule();
      }
    }

    void _validateDisplay()
    {
      ValidationScope.IsEnabled[_button_ok] = _result_is_valid;
    }
  }
}
