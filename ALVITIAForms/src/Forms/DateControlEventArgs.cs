using System;

namespace ALVITIA.Forms
{
	/// <summary>
	/// A date control's date was set (DateControl.DateSelected).
	/// </summary>
	public sealed class DateChangedEventArgs : EventArgs
	{
		public Date NewDate { get; }

		public DateChangedEventArgs(Date new_date)
		{
			NewDate = new_date;
		}
	}

	/// <summary>
	/// A time control's time was set (TimeControl.TimeSelected).
	/// </summary>
	public sealed class TimeOfDayChangedEventArgs : EventArgs
	{
		public TimeOfDay NewTime { get; }

		public TimeOfDayChangedEventArgs(TimeOfDay new_time)
		{
			NewTime = new_time;
		}
	}

	/// <summary>
	/// A date-and-time control's timestamp changed (DateTimeControl.UnixTimestampSelected).
	/// </summary>
	public sealed class UnixTimestampChangedEventArgs : EventArgs
	{
		public UnixTimestamp OldValue { get; }
		public UnixTimestamp NewValue { get; }

		public UnixTimestampChangedEventArgs(UnixTimestamp old_value, UnixTimestamp new_value)
		{
			OldValue = old_value;
			NewValue = new_value;
		}
	}
}
