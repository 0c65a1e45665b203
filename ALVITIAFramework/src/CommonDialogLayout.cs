using System;
using System.Collections.Immutable;
using ALVITIA.Forms;
using Xamarin.Forms;

namespace ALVITIA.Framework
{
	/// <summary>
	/// CommonDialogLayout is the common layout for dialogs.
	/// </summary>
	public sealed class CommonDialogLayout : Layout<View>
	{
		/// <summary>
		/// The window context.
		/// </summary>
		private readonly IWindowContext _window_context;
		/// <summary>
		/// The buttons.
		/// </summary>
		private ImmutableArray<TextButton> _buttons = ImmutableArray<TextButton>.Empty;
		/// <summary>
		/// The title.
		/// </summary>
		private TextControl? _title;
		/// <summary>
		/// The content.
		/// </summary>
		private View? _content;

		/// <summary>
		/// Gets or sets the column spacing.
		/// </summary>
		/// <value>The column spacing.</value>
		public int ColumnSpacing { get; set; }
		/// <summary>
		/// Gets or sets the row spacing.
		/// </summary>
		/// <value>The row spacing.</value>
		public int RowSpacing { get; set; }

		public CommonDialogLayout(IWindowContext window_context)
		{
			_window_context = window_context;
		}

		/// <summary>
		/// Gets or sets the title.
		/// </summary>
		/// <value>The title.</value>
		public TextControl? Title
		{
			get => _title;
			set
			{
				if (_title != null)
					Children.Remove(_title);
				_title = value;
				if (_title != null)
					Children.Add(_title);
			}
		}

		/// <summary>
		/// Gets or sets the content.
		/// </summary>
		/// <value>The content.</value>
		public View? Content
		{
			get => _content;
			set
			{
				if (_content != null)
					Children.Remove(_content);
				_content = value;
				if (_content != null)
					Children.Add(_content);
			}
		}

		/// <summary>
		/// Sets the title from xaml.
		/// </summary>
		/// <param name="value">Value.</param>
		public void SetTitleFromXaml(TextControl value)
		{
			Title = value;
		}

		/// <summary>
		/// Sets the content from xaml.
		/// </summary>
		/// <param name="value">Value.</param>
		public void SetContentFromXaml(View value)
		{
			Content = value;
		}

		/// <summary>
		/// Sets the column spacing from xaml.
		/// </summary>
		/// <param name="value">Value.</param>
		public void SetColumnSpacingFromXaml(int value)
		{
			ColumnSpacing = value;
		}

		/// <summary>
		/// Sets the row spacing from xaml.
		/// </summary>
		/// <param name="value">Value.</param>
		public void SetRowSpacingFromXaml(int value)
		{
			RowSpacing = value;
		}

		/// <summary>
		/// Adds the button.
		/// </summary>
		/// <param name="button">Button.</param>
		public void AddButton(TextButton button)
		{
			if (button == null) return;
			_buttons = _buttons.Add(button);
			Children.Add(button);
		}

		/// <summary>
		/// Title at the top, buttons in one 36 high row at the bottom, content filling the space
		/// between.
		/// </summary>
		protected override void LayoutChildren(double x, double y, double width, double height)
		{
			double title_height = 0;
			if (_title != null)
			{
				title_height = _title.Measure(width, height).Request.Height;
				_title.Layout(new Rectangle(x, y, width, title_height));
			}
			double button_height = 0;
			if (_buttons.Length > 0)
			{
				button_height = 36;
				// Width left for buttons after the gaps; for example 300 wide with three buttons
				// and spacing 20 gives 260, so each is about 86.7.
				double cw = width - (_buttons.Length - 1) * ColumnSpacing;
				double bx = 0;
				foreach (var c in _buttons)
				{
					double w = cw / _buttons.Length;
					// The bx offset is relative to x; buttons sit flush with the bottom edge.
					c.Layout(new Rectangle(x + bx, y + height - button_height, w, button_height));
					bx += w + ColumnSpacing;
				}
			}
			if (_content != null)
			{
				// Spacing is added only next to a part that has height, so a missing title or
				// button row leaves no gap.
				var top = title_height != 0 ? title_height + RowSpacing : 0;
				var bottom = button_height != 0 ? button_height + RowSpacing : 0;
				_content.Layout(new Rectangle(x, y + top, width, height - top - bottom));
			}
		}

		protected override SizeRequest OnMeasure(double widthConstraint, double heightConstraint)
		{
			// Measures at least 300 wide and always reserves both row gaps and a 36 high button
			// row, even with no buttons.
			var title_size = _title?.Measure(widthConstraint, heightConstraint).Request ?? Size.Zero;
			var content_size = _content?.Measure(widthConstraint, heightConstraint).Request ?? Size.Zero;
			int button_height = 36;
			return new SizeRequest(new Size(
				Math.Max(Math.Max(300, title_size.Width), content_size.Width),
				title_size.Height + RowSpacing + content_size.Height + RowSpacing + button_height));
		}
	}
}
