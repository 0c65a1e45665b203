using System;
using Android.App;
using ALVITIA.Standard;

namespace ALVITIA.Forms
{
    /// <summary>
    /// A date or time control's dialog on Android: the native picker opens with the control's value
    /// (or now, when it has none) and the picked value is written back to the control on the main
    /// thread.
    /// </summary>
    public abstract class PickerDialogService<TControl> : BaseService
    {
        protected abstract void OpenDialog(IWindowContext window_context, TControl control, DateTime value);

        protected abstract void Submit(TControl control, DateTime value);

        protected void CallSubmit(TControl control, DateTime value)
        {
            Xamarin.Forms.Device.BeginInvokeOnMainThread(() => Submit(control, value));
        }
    }

    public partial class TimePickerDialogService : PickerDialogService<TimeControl>, ITimePickerDialogService
    {
        void ITimePickerDialogService.OpenDialog(IWindowContext window_context, TimeControl control)
        {
            var time = control?.Time ?? TimeOfDay.Default;
            OpenDialog(window_context, control, time.IsNull() ? DateTime.Now : DateTime.Today + time.TimeSpan);
        }

        protected override void Submit(TimeControl control, DateTime value)
            => control.Time = new TimeOfDay(value.Hour, value.Minute, 0);
    }

    public partial class DatePickerDialogService : PickerDialogService<DateControl>, IDatePickerDialogService
    {
        void IDatePickerDialogService.OpenDialog(IWindowContext window_context, DateControl control)
        {
            var date = control?.Date ?? Date.Default;
            OpenDialog(window_context, control, date.IsNull() ? DateTime.Now : date.DateTime);
        }

        protected override void Submit(DateControl control, DateTime value)
            => control.Date = Date.FromDateTime(value.Date);
    }

    /// <summary>
    /// Hands the time picked in a TimePickerDialog to a callback.
    /// </summary>
    public class MyTimeSetListener : Java.Lang.Object, TimePickerDialog.IOnTimeSetListener
    {
        private readonly Action<DateTime> _on_set;
        private readonly Action _on_cancel;

        public MyTimeSetListener(Action<DateTime> on_set, Action on_cancel)
        {
            _on_set = on_set;
            _on_cancel = on_cancel;
        }

        public void OnTimeSet(Android.Widget.TimePicker view, int hour_of_day, int minute)
            => _on_set?.Invoke(DateTime.Today.AddHours(hour_of_day).AddMinutes(minute));

        public void OnCancel() => _on_cancel?.Invoke();
    }

    /// <summary>
    /// Hands the date picked in a DatePickerDialog to a callback (the month counts from 0 there).
    /// </summary>
    public class ListOnDateSetListener : Java.Lang.Object, global::Android.App.DatePickerDialog.IOnDateSetListener
    {
        private readonly Action<DateTime> _on_set;
        private readonly Action _on_cancel;

        public ListOnDateSetListener(Action<DateTime> on_set, Action on_cancel)
        {
            _on_set = on_set;
            _on_cancel = on_cancel;
        }

        public void OnDateSet(Android.Widget.DatePicker view, int year, int month, int day_of_month)
            => _on_set?.Invoke(new DateTime(year, month + 1, day_of_month));

        public void OnCancel() => _on_cancel?.Invoke();
    }

    /// <summary>
    /// The date picker shown as a dialog fragment, starting at <see cref="TheValue"/>; the date set
    /// goes to <see cref="Listener"/>.
    /// </summary>
    public class DatePickerFragment : AndroidX.Fragment.App.DialogFragment
    {
        public DateTime TheValue { get; set; } = DateTime.Today;

        public global::Android.App.DatePickerDialog.IOnDateSetListener Listener { get; set; }

        public override Dialog OnCreateDialog(Android.OS.Bundle savedInstanceState)
            => new global::Android.App.DatePickerDialog(Activity, Listener, TheValue.Year, TheValue.Month - 1, TheValue.Day);
    }

    public static class WindowContextActivityExtensions
    {
        /// <summary>
        /// The activity in front (the window context's own activity on Android).
        /// </summary>
        public static AndroidX.AppCompat.App.AppCompatActivity GetCurrentActivity(this IWindowContext window_context)
            => global::Platform.Android.CurrentActivity as AndroidX.AppCompat.App.AppCompatActivity;
    }
}
