using System.Diagnostics;

namespace ALVITIA.Skia
{
	/// <summary>
	/// Tells whether a click follows the previous one closely enough to be a double click.
	/// </summary>
	public sealed class DoubleClickRecognizer
	{
		public const long DOUBLE_CLICK_MILLISECONDS = 500;

		private readonly Stopwatch _stopwatch = Stopwatch.StartNew();
		private long? _last_click;

		/// <summary>
		/// Call on each click. A double click consumes both clicks, so a third quick click starts
		/// a new pair.
		/// </summary>
		public bool CheckIsDoubleClick()
		{
			var now = _stopwatch.ElapsedMilliseconds;
			if (_last_click.HasValue && now - _last_click.Value <= DOUBLE_CLICK_MILLISECONDS)
			{
				_last_click = null;
				return true;
			}
			_last_click = now;
			return false;
		}
	}
}
