/*
 * Text box that shows a bindable Date as formatted text. Each Date change rewrites Text using
 * NormalFormat, or EmptyText when the date is null, raises DateSelected and starts validation.
 * Validation counts the control valid only while Date is non-null. SendOpenDialog hands the
 * control to the date picker dialog service.
 */
using System;
using Xamarin.Forms;

namespace ALVITIA.Forms
{
  public class DateControl : TextBoxBaseControl, Properties.IValidatableView
  {
    public static readonly BindableProperty DateProperty = BindableProperty.Create("Date", typeof(Date), typeof(DateControl), Date.Default, BindingMode.TwoWay, null, null, null, null, null);

    /// <summary>
    /// Static hook run by every constructor; replace it to style all date controls.
    /// </summary>
    public static Action<DateControl> DefaultStyle = Events.Empty<DateControl>;

    public String NormalFormat = "#yyyy-MM-dd".Translate();

    public String EmptyText = "   ";

    public DateControl(IWindowContext window_context)
      : base(window_context)
    {
      HorizontalOptions = Xamarin.Forms.LayoutOptions.FillAndExpand;
      VerticalOptions = Xamarin.Forms.LayoutOptions.Fill;

      // Style is applied before the initial Date assignment so Text is set from the styled format.
      // When Date already holds the default, its change is raised so that Text is set all the same.
      DefaultStyle(this);
      if (Equals(Date, Date.Default))
        OnPropertyChanged(DateProperty.PropertyName);
      else
        Date = Date.Default;
    }

    public event EventHandler<DateChangedEventArgs> DateSelected;
    public Date Date
    {
      get => (Date)GetValue(DateProperty);
      set => SetValue(DateProperty, value);
    }

    protected override void OnPropertyChanged(String propertyName = null)
    {
      // The literal must match the name registered for DateProperty.
      if (propertyName == "Date")
      {
        Date date = Date;
        if (date.IsNotNull())
        {
          Text = date.DateTime.ToString(NormalFormat);
        }
        else
        {
          Text = EmptyText;
        }
        // A throwing DateSelected handler is logged and shown in a message box instead of escaping
        // the property change.
        try
        {
          DateSelected?.Invoke(this, new DateChangedEventArgs(date));
        }
        catch (Exception exc)
        {
          Log.Fatal(exc);

          Dialogs.OpenMessageBox(_window_context, exc);
        }
        // Validation is started without being awaited, so it may finish after this method returns.
        Properties.ViewValidation.TriggerValidationAsync(this, Properties.ValidationReason.CHANGED).Forget();
      }
      base.OnPropertyChanged(propertyName);
    }
    public void SendOpenDialog()
    {
      Wrapper.Get<IDatePickerDialogService>().OpenDialog(_window_context, this);
    }
    bool Properties.IValidatableView.ComputeIsValid()
    {
      return Date.IsNotNull();
    }
  }
}
