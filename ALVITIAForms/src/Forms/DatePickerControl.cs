/*
 * Lets the user pick a date from day, month and year pickers, with Cancel and OK buttons below
 * them. Every picker selection reruns _validate, which tries to build a DateTime. On success it
 * stores _result_date and forces the scheduled display update at once; on failure it only
 * schedules that update. The update enables or disables OK from _result_is_valid on the main
 * thread.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace ALVITIA.Forms
{
  public sealed class DatePickerControl : Xamarin.Forms.Grid
  {
    private readonly IWindowContext _window_context;
    private readonly PickerControl _day_picker;
    private readonly PickerControl _month_picker;
    private readonly PickerControl _year_picker;
    private readonly TextButton _button_cancel;
    private readonly TextButton _button_ok;
    private Date _result_date;
    private bool _result_is_valid;
    private readonly ScheduledExecutionDelegateToken _scheduledInvalidation;
    /// <summary>
    /// Set by the caller; Cancel runs with a null parameter and Done with the chosen date.
    /// </summary>
    public Xamarin.Forms.Command Cancel;
    public Xamarin.Forms.Command<Date> Done;
    public DatePickerControl(IWindowContext window_context, DateControl control, Date? startDate = null)
    {
      _window_context = window_context;

      RowSpacing = 10;
      ColumnSpacing = 10;

      // Row 0, 200 high, holds the pickers; row 1, 32 high, holds the buttons; each of the three
      // columns is 100 wide.
      RowDefinitions.Add(new RowDefinition() { Height = new GridLength(200) });
      RowDefinitions.Add(new RowDefinition() { Height = new GridLength(32) });

      ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(100) });
      ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(100) });
      ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(100) });

      _day_picker = new PickerControl(window_context) { OptionSelectedCommand = new Xamarin.Forms.Command(_validate), HorizontalTextAlignment = TextAlignment.Center };
      // Days 1 to 31 are offered for every month; impossible combinations are rejected in
      // _validate.
      _day_picker.Source = OptionSource.Create(() => Enumerable.Range(1, 31).Select(i => Option.From((OptionKey)i.ToString(), _formatDay(i))));

      SetColumn(_day_picker, 0);
      SetRow(_day_picker, 0);

      _month_picker = new PickerControl(window_context) { OptionSelectedCommand = new Xamarin.Forms.Command(_validate), HorizontalTextAlignment = TextAlignment.Center };
      _month_picker.Source = OptionSource.Create(() => _getMonthOptions());

      SetColumn(_month_picker, 1);
      SetRow(_month_picker, 0);

      _year_picker = new PickerControl(window_context) { OptionSelectedCommand = new Xamarin.Forms.Command(_validate), HorizontalTextAlignment = TextAlignment.Center };
      // Years run from 2000 through the current year inclusive, since the count is the current
      // year minus 2000 plus one.
      _year_picker.Source = OptionSource.Create(() => Enumerable.Range(2000, UnixTimestamp.Now.Date.Year - 2000 + 1).Select(i => Option.From((OptionKey)i.ToString(), i.ToString())));

      SetColumn(_year_picker, 2);
      SetRow(_year_picker, 0);

      Date initial_date;
      // The start date is the argument if given, else the control's non-null Date, else today.
      if (startDate is not null)
      {
        initial_date = startDate.GetValueOrDefault();
      }
      else if (control.Date.IsNotNull())
      {
        initial_date = control.Date;
      }
      else
      {
        initial_date = Date.Today;
      }
      _day_picker.SelectedOption = Option.From((OptionKey)initial_date.Day.ToString(), _formatDay(initial_date.Day));
      _month_picker.SelectedOption = Option.From((OptionKey)initial_date.Month.ToString(), _formatMonth(initial_date.Month));
      _year_picker.SelectedOption = Option.From((OptionKey)initial_date.Year.ToString(), initial_date.Year.ToString());

      _button_cancel = new TextButton(window_context) { Text = "#cancel".Translate(), ClickedCommand = new Xamarin.Forms.Command((Action)(() => Cancel?.Execute(null))) };

      // Cancel takes column 0 and OK column 2, leaving the middle of the button row empty.
      SetColumn(_button_cancel, 0);
      SetRow(_button_cancel, 1);

      // Polls each picker every 50 ms until none is busy, then reads _result_date, so a selection
      // still settling when OK is pressed is in the date handed to Done.
      _button_ok = new TextButton(window_context) { Text = "#ok".Translate(), ClickedCommand = new Xamarin.Forms.Command(async () =>
      {
        while (_day_picker.IsBusy)
        {
          await Task.Delay(50);
        }
        while (_month_picker.IsBusy)
        {
          await Task.Delay(50);
        }
        while (_year_picker.IsBusy)
        {
          await Task.Delay(50);
        }
        Date result_date = _result_date;
        Done?.Execute(result_date);
      }) };

      SetColumn(_button_ok, 2);
      SetRow(_button_ok, 1);

      Children.Add(_day_picker);
      Children.Add(_month_picker);
      Children.Add(_year_picker);
      Children.Add(_button_cancel);
      Children.Add(_button_ok);

      // The token is named per instance by the grid's Id, and its delegate marshals
      // _validateDisplay onto the main thread.
      _scheduledInvalidation = new ScheduledExecutionDelegateToken($"{nameof(DatePickerControl)}-{Id}", TimeSpan.FromSeconds(2), () =>
      {
        Device.BeginInvokeOnMainThread(_validateDisplay);
      });

      _validate();
    }
    private String _formatDay(int i)
    {
      // When "#LANGUAGE" translates to "DE", a suffix is chosen from the last digit, so 22 gives
      // "22nd" and 5 gives "5th"; otherwise a period is appended, as in "22.".
      if ("#LANGUAGE".Translate() == "DE")
      {
        String text = $"{i}";
        if (text.EndsWith("1"))
        {
          text += "st";
        }
        else if (text.EndsWith("2"))
        {
          text += "nd";
        }
        else if (text.EndsWith("3"))
        {
          text += "rd";
        }
        else
        {
          text += "th";
        }
        return text;
      }
      else
      {
        return $"{i}.";
      }
    }
    private String _formatMonth(int month)
    {
      return $"month_{month}_long".Translate();
    }
    private Option[] _getMonthOptions()
    {
      Option[] options = new Option[12];
      for (int i = 1; i <= options.Length; i++)
      {
        options[i - 1] = Option.From((OptionKey)i.ToString(), _formatMonth(i));
      }
      return options;
    }
    private void _validate()
    {
      try
      {
        int day = (int)_day_picker.SelectedOption.Key;
        int month = (int)_month_picker.SelectedOption.Key; ;
        int year = (int)_year_picker.SelectedOption.Key; ;

        // The DateTime constructor throws ArgumentOutOfRangeException for impossible dates, such
        // as day 31 with month 4, which sends control to the catch.
        DateTime dt = new DateTime(year, month, day);
        _result_date = Date.FromDateTime(dt);
        _result_is_valid = true;
        // The null check covers calls that arrive before the token is assigned near the end of the
        // constructor.
        _scheduledInvalidation?.ForceNow();
      }
      catch (Exception exc)
      {
        // Out-of-range dates are expected and not logged; any other failure is logged as fatal.
        if (!(exc is ArgumentOutOfRangeException))
        {
          Log.Fatal(exc);
        }

        // The previous _result_date is kept, but OK is disabled once the scheduled update runs.
        _result_is_valid = false;
        _scheduledInvalidation?.Schedule();
      }
    }
    private void _validateDisplay()
    {
      Properties.ValidationScope.IsEnabled[_button_ok] = _result_is_valid;
    }
  }
}
