using ALVITIA.Logging;

using Log = ALVITIA.Logging.Logging;

namespace ALVITIA.Forms
{
    using System;

    using Standard;

    using Xamarin.Forms;

    using Properties;

    /// <summary>
    /// A control in which the user can alter the time.
    /// </summary>
    public class TimeControl : TextBoxBaseControl, IValidatableView
    {
        /// <summary>
        /// The normal format.
        /// </summary>
        public readonly string NormalFormat = "HH:mm";

        /// <summary>
        /// The string to set if the <c>Time</c> is <c>null</c>.
        /// </summary>
        public readonly string EmptyText = "   ";

        /// <summary>
        /// Initializes a new instance of the <c>TimeControl</c> class.
        /// </summary>
        /// <param name="window_context">The window context.</param>
        public TimeControl(IWindowContext window_context) : base(window_context)
        {
            this.HorizontalOptions = LayoutOptions.FillAndExpand;
            this.VerticalOptions = LayoutOptions.Fill;

            // DefaultStyle runs before Time is assigned, so a style that sets Time is overridden
            // by TimeOfDay.Default.
            DefaultStyle(this);

            // Assigning Time here, or raising its change when it already holds the default, makes
            // OnPropertyChanged fill in Text, raise TimeSelected and trigger validation during construction.
            if (Equals(Time, TimeOfDay.Default))
                OnPropertyChanged(TimeProperty.PropertyName);
            else
                Time = TimeOfDay.Default;
        }

        /// <summary>
        /// Raised when the time of the control changes.
        /// </summary>
        public event EventHandler<TimeOfDayChangedEventArgs> TimeSelected;

        /// <summary>
        /// See <c>TimeProperty</c>.
        /// </summary>
        /// <value>The time.</value>
        public TimeOfDay Time
        {
            get { return (TimeOfDay) GetValue(TimeProperty); }
            set { SetValue(TimeProperty, value); }
        }

        /// <summary>
        /// Updates the displayed text, notifies listeners and triggers validation when <see cref="Time"/> changes.
        /// </summary>
        /// <param name="propertyName">Name of the property.</param>
        protected override void OnPropertyChanged(string propertyName = null)
        {
            if (propertyName == TimeProperty.PropertyName)
            {
                var time = Time;
                if (time.IsNotNull())
                {
                    // Anchoring the time to today lets the DateTime format string produce hours
                    // and minutes, e.g. 9 h 5 min shows as "09:05".
                    var dt = DateTime.Today;
                    dt = dt.Add(time.TimeSpan);
                    Text = dt.ToString(NormalFormat);
                }
                else
                    Text = EmptyText;
                try
                {
                    // A throwing TimeSelected handler is logged and shown to the user, so Text has
                    // already been updated and validation below still runs.
                    TimeSelected?.Invoke(this, new TimeOfDayChangedEventArgs(time));
                }
                catch(Exception e)
                {
                    Log.Fatal(e);

                    Dialogs.OpenMessageBox(_window_context, e);
                }                

                // Validation runs in the background and is not awaited, so ComputeIsValid may
                // report after this method returns.
                Tasks.Forget(ViewValidation.TriggerValidationAsync(this, ValidationReason.CHANGED));
            }

            // The base call comes after the text update, so other listeners of the Time change see
            // the new Text.
            base.OnPropertyChanged(propertyName);
        }

        /// <summary>
        /// Backing store for <see cref="Time"/>.
        /// </summary>
        public static readonly BindableProperty TimeProperty = BindableProperty.Create(nameof(Time), typeof(TimeOfDay), typeof(TimeControl),
            defaultValue: TimeOfDay.Default,
            defaultBindingMode: BindingMode.OneWay);

        /// <summary>
        /// Sends the message to open the associated dialog with the control.
        /// </summary>
        public void SendOpenDialog()
        {
            Wrapper.Get<ITimePickerDialogService>().OpenDialog(_window_context, this);
        }

        /// <summary>
        /// Default style for TimeControl
        /// </summary>
        public static Action<TimeControl> DefaultStyle = Events.Empty<TimeControl>;

        // IValidatableView

        /// <summary>
        /// Returns a value indicating whether a time is set.
        /// </summary>
        bool IValidatableView.ComputeIsValid()
        {
            // Valid only when a time is set; a null Time shows EmptyText and fails validation.
            return Time.IsNotNull();
        }
    }
}
