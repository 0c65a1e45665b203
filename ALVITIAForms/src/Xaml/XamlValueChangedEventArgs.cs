/*
 * Event data carrying an immutable pair of values from before and after a change.
 */
using System;

namespace ALVITIA.Xaml
{
	public class XamlValueChangedEventArgs<TValue> : EventArgs
	{
		public readonly TValue OldValue;
		public readonly TValue NewValue;

		public XamlValueChangedEventArgs(TValue oldValue, TValue newValue)
		{
			OldValue = oldValue;
			NewValue = newValue;
		}
	}
}
