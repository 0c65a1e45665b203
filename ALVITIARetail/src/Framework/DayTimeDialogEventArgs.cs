namespace ALVITIA.Framework
{
	using System;

	/// <summary>
	/// The daytime dialog event args.
	/// </summary>
	public class DayTimeDialogEventArgs : EventArgs
	{
		/// <summary>
		/// Gets or sets the daytime data.
		/// </summary>
		public DayTimeData Data { get; set; }

		/// <summary>
		/// Initializes a new instance of the <see cref="DayTimeDialogEventArgs"/> class with the specified values.
		/// </summary>
		/// <param name="data">The daytime data represented by this instance.</param>
		public DayTimeDialogEventArgs(DayTimeData data) => this.Data = data;
	}
}
