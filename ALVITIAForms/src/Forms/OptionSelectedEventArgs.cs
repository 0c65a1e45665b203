using System;

namespace ALVITIA.Forms
{
	public sealed class OptionSelectedEventArgs : EventArgs
	{
		public Option OldOption { get; }
		public Option NewOption { get; }

		public OptionSelectedEventArgs(Option old_option, Option new_option)
		{
			OldOption = old_option ?? Option.EmptyOption;
			NewOption = new_option ?? Option.EmptyOption;
		}

		public OptionKey OldOptionKey => OldOption.Key;
		public OptionKey NewOptionKey => NewOption.Key;
	}
}
