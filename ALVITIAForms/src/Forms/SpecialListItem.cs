namespace ALVITIA.Forms
{
	/// <summary>
	/// List entries that show no row: a message, spacing between groups, padding at the top and
	/// bottom of the list. Each kind has its own cell (InternalUnifiedTemplateSelector).
	/// </summary>
	public abstract class SpecialListItem : Item
	{
		private object _payload;

		public override object Payload => _payload;

		protected void _setPayload(object value) => _payload = value;

		/// <summary>
		/// A line of text in the list (translated when shown).
		/// </summary>
		public sealed class Message : SpecialListItem
		{
			public Message()
			{
				IsSearchable = ItemSearchability.Always;
			}

			public new string Payload
			{
				get => (string)base.Payload;
				set => _setPayload(value);
			}
		}

		public sealed class EmptySpaceSmall : SpecialListItem
		{
		}

		public sealed class EmptySpaceMedium : SpecialListItem
		{
		}

		public sealed class EmptySpaceLarge : SpecialListItem
		{
		}

		/// <summary>
		/// Room at the top of the list, the page's padding high.
		/// </summary>
		public sealed class PagePadding : SpecialListItem
		{
		}

		/// <summary>
		/// Room under the last entry, so a floating button does not cover it.
		/// </summary>
		public sealed class BottomPadding : SpecialListItem
		{
		}
	}

	/// <summary>
	/// A page that folds and unfolds the groups of its grouped list when a header is tapped.
	/// </summary>
	public interface IGroupedHeaderTapHandler
	{
		void OnHeaderTapped(IHeaderItem key);
		bool IsHeaderExpanded(IHeaderItem key);
	}
}
