/*
 * Combines a DateControl and a TimeControl, laid out side by side, into one two-way UnixTimestamp
 * value. A change in either child recomputes the timestamp from local date and time, stores it,
 * and raises UnixTimestampSelected and the bound command. Setting UnixTimestamp from outside
 * splits it into local date and time and pushes them into the children. The isEventProcessing flag
 * shared by both paths keeps each from re-entering the other while it writes.
 */
using System;
using System.ComponentModel;
using System.Windows.Input;
using Xamarin.Forms;

namespace ALVITIA.Forms
{
  public class DateTimeControl : Xamarin.Forms.Layout<Xamarin.Forms.View>
  {
    private readonly DateControl _control_date;
    private readonly TimeControl _control_time;
    /// <summary>
    /// Set while either sync path runs; the other path, and nested calls of the same one, then do
    /// nothing.
    /// </summary>
    private Boolean isEventProcessing = false;

    /// <summary>
    /// Registered under the name UnixTimestampSelectedCommand, the property it backs.
    /// </summary>
    public static readonly BindableProperty TextChangedCommandProperty = BindableProperty.Create(nameof(UnixTimestampSelectedCommand), typeof(ICommand), typeof(DateTimeControl), null, BindingMode.TwoWay);
    /// <summary>
    /// Its name string equals the CLR property name, which the PropertyChanged handler checks with
    /// nameof.
    /// </summary>
    public static readonly BindableProperty DateTimeProperty = BindableProperty.Create("UnixTimestamp", typeof(UnixTimestamp), typeof(DateTimeControl), UnixTimestamp.Epoch, BindingMode.TwoWay);

    public DateControl DateControl => _control_date;
    public TimeControl TimeControl => _control_time;

    public DateTimeControl(IWindowContext window_context)
    {
      _control_date = new DateControl(window_context);
      _control_time = new TimeControl(window_context);

      HorizontalOptions = Xamarin.Forms.LayoutOptions.FillAndExpand;
      VerticalOptions = Xamarin.Forms.LayoutOptions.Fill;

      Children.Add(DateControl);
      Children.Add(TimeControl);

      Properties.BindingProperties.AddMasterSlaveBinding(DateControl, this);
      Properties.BindingProperties.AddMasterSlaveBinding(TimeControl, this);

      DateControl.DateSelected += DateControl_DateSelected;
      TimeControl.TimeSelected += TimeControl_TimeSelected;

      PropertyChanged += DateTimeControl_PropertyChanged;
    }

    private void TimeControl_TimeSelected(object sender, TimeOfDayChangedEventArgs e)
    {
      _updateDateTime();
    }

    private void DateControl_DateSelected(object sender, DateChangedEventArgs e)
    {
      _updateDateTime();
    }
    private void _updateDateTime()
    {
      if (!isEventProcessing)
      {
        isEventProcessing = true;
        UnixTimestamp previousValue = UnixTimestamp;

        UnixTimestamp newValue;
        // A missing date gives Epoch whatever the time holds.
        if ((DateControl.Date.IsNull() && TimeControl.Time.IsNull()) ||
            (DateControl.Date.IsNull() && TimeControl.Time.IsNotNull()))
        {
          newValue = UnixTimestamp.Epoch;
        }
        else if (DateControl.Date.IsNotNull() && TimeControl.Time.IsNull())
        {
          newValue = DateControl.Date.UnixTimestamp;
        }
        else if (DateControl.Date.IsNotNull() && TimeControl.Time.IsNotNull())
        {
          Date date = DateControl.Date;
          TimeOfDay time = TimeControl.Time;

          // Fields are read as local time and converted to UTC, the inverse of the ToLocalTime
          // split in DateTimeControl_PropertyChanged, so a round trip keeps the same wall-clock
          // values.
          DateTime dateTime = new DateTime(date.Year, date.Month, date.Day, time.Hours, time.Minutes, time.Seconds, DateTimeKind.Local);
          newValue = UnixTimestamp.FromDateTime(dateTime.ToUniversalTime());

        }
        else
        {
          newValue = UnixTimestamp.Epoch;
        }
        // Setting the property raises PropertyChanged, which the handler ignores because the flag
        // is set.
        UnixTimestamp = newValue;
        // The args carry the value from before this update and the new one; the event fires before
        // the command.
        UnixTimestampChangedEventArgs args = new UnixTimestampChangedEventArgs(previousValue, newValue);
        UnixTimestampSelected?.Invoke(this, args);
        UnixTimestampSelectedCommand?.Execute(args);

        isEventProcessing = false;
      }
    }
    private void DateTimeControl_PropertyChanged(object sender, PropertyChangedEventArgs e)
    {
      if (!isEventProcessing)
      {
        isEventProcessing = true;
        Log.Native("DateTimeControl_PropertyChanged: " + e.PropertyName + " = " + UnixTimestamp);

        // Any property change sets the flag, but only UnixTimestamp changes reach the children.
        if (e.PropertyName == nameof(UnixTimestamp))
        {
          UnixTimestamp unix_timestamp = UnixTimestamp;
          if (unix_timestamp.IsNull())
          {
            DateControl.Date = Date.Default;
            TimeControl.Time = TimeOfDay.Default;
          }
          else
          {
            DateTime date_time = unix_timestamp.DateTime.ToLocalTime();
            // Setting DateControl.Date raises DateSelected, and the resulting call back into
            // _updateDateTime is skipped because the flag is set.
            DateControl.Date = Date.FromDateTime(date_time);
            TimeControl.Time = TimeOfDay.FromTimeSpan(date_time.TimeOfDay);
          }
        }
        isEventProcessing = false;
      }
    }

    public event EventHandler<UnixTimestampChangedEventArgs> UnixTimestampSelected;

    public ICommand UnixTimestampSelectedCommand
    {
      get => (ICommand)GetValue(TextChangedCommandProperty);
      set => SetValue(TextChangedCommandProperty, value);
    }

    public UnixTimestamp UnixTimestamp
    {
      get => (UnixTimestamp)GetValue(DateTimeProperty);
      set => SetValue(DateTimeProperty, value);
    }
    #region layout

    protected override void LayoutChildren(Double x, Double y, Double width, Double height)
    {
      // Hidden children and children of other types are not positioned.
      foreach (View child in Children)
      {
        if (child.IsVisible)
        {
          if (child is DateControl)
          {
            // Each child gets half the width less 4, and the time starts 4 past the middle.
            // Example: a width of 200 places the date at x with width 96 and the time at x + 104
            // with width 96, leaving an 8 gap.
            Rectangle desiredSize = new Rectangle(
              x,
              y,
              width / 2 - 3 - 1,
              height);

            child.Layout(desiredSize);
          }
          else if (child is TimeControl)
          {
            Rectangle desiredSize = new Rectangle(
              x + width / 2 + 6 - 2,
              y,
              width / 2 - 3 - 1,
              height);

            child.Layout(desiredSize);
          }
        }
      }
    }

    protected override SizeRequest OnMeasure(double widthConstraint, double heightConstraint)
    {
      // Requests a fixed 100 by BaseElementHeight as both the request and the minimum, ignoring
      // the constraints.
      return new SizeRequest(new Size(100, AppStyleBase.BaseElementHeight), new Size(100, AppStyleBase.BaseElementHeight));
    }
    #endregion
  }
}
