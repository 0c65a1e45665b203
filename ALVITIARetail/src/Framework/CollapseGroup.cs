using System;
using System.Dynamic;
using System.Linq;
using System.Threading.Tasks;
using ALVITIA.Forms;
using ALVITIA.Forms.Properties;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration.AndroidSpecific;

namespace ALVITIA.Framework
{
	/// <summary>
	/// A group (or a form) of components consisting of:
	/// - a header (which is a clickable text that can be expanded or collapsed to a 
	///   more detailed text);
	/// - a body (which is the collection of components, like a form).
	/// </summary>
	/// <remarks>
	/// The components of this group can be sized by a responsive layout.
	/// </remarks>
	[ContentProperty("AutoDetect")]
	public class CollapseGroup : ResponsiveCell, ISimplifiedMeasureControl
	{
		private readonly ResponsiveTable _layout;
		private bool _isCollapsed;
		private CollapseBody _body;
		private CollapseHeader _header;

		public CollapseGroup(IWindowContext window_context) : base(window_context)
		{
			_layout = new ResponsiveTable(window_context) {
				Spacing = 10,
			};
			Content = _layout;
		}

		/// <summary>
		/// Get/set whether the group is collapsed or not.
		/// </summary>
		/// <remarks>
		/// If it is collapsed, only the header will be visible.
		/// </remarks>
		public bool IsCollapsed
		{
			get { return _isCollapsed; }
			set
			{
				// The field changes before the first await, so the getter already returns the new
				// value when this setter returns. The visual update is not awaited.
				Tasks.Forget(SetIsCollapsedAsync(value));
			}
		}

		public async Task SetIsCollapsedAsync(bool value)
		{
			// Setting the current value again does nothing and triggers no layout pass.
			if(_isCollapsed != value)
			{
				_isCollapsed = value;
				await _updateCollapsedAsync();
			}
		}

		private async Task _updateCollapsedAsync()
		{
			if(Body != null)
			{
				InteractionScope.IsVisible[Body] = !_isCollapsed;
			}

			if (Header != null)
			{
				Header.SetCollapsed(_isCollapsed);
			}

			// The body's visibility changes this group's height, so the table that holds the group
			// must recalculate.
			if (_layout.Parent != null) _layout.Parent.RecalculateGridTable();
		}

		/// <summary>
		/// The body of the group.
		/// </summary>
		public CollapseBody Body
		{
			get
			{
				if (_body == null)
				{
					// Found on first use among the inner table's cells and then cached. Only a
					// non-null result is kept, so a miss is retried on the next access.
					_body = _layout.Children.OfType<ResponsiveCell>().FirstOrDefault(c => c.Content is CollapseBody)?.Content as CollapseBody;
				}
				return _body;
			}
		}

		/// <summary>
		/// The header of the group.
		/// </summary>
		public CollapseHeader Header
		{
			get
			{
				if (_header == null)
				{
					_header = _layout.Children.OfType<ResponsiveCell>().FirstOrDefault(c => c.Content is CollapseHeader)?.Content as CollapseHeader;
				}
				return _header;
			}
		}

		/// <summary>
		/// Populate the field from Xaml name in layout.
		/// </summary>
		public void SetContentFromXaml(params View[] children)
		{
			foreach (var child in children)
			{
				AutoDetect = child;
			}
		}

		/// <summary>
		/// AutoDetect the view.
		/// </summary>
		public object AutoDetect
		{
			set
			{
				// A ResponsiveCell is added as given, and any other View is wrapped in a cell with
				// Always = 100.
				if (value is ResponsiveCell rc)
				{
					_layout.AutoDetect = rc;
				}
				else if (value is View view)
				{
					_layout.AutoDetect = new ResponsiveCell(_window_context) {
						Always = 100,
						Content = view,
					};
				}
				// Each add reapplies the collapsed state, so a body or header added after
				// IsCollapsed was set still matches it.
				Tasks.Forget(_updateCollapsedAsync());
			}
		}

		/// <summary>
		/// Xamarin layout support, adding a child view.
		/// </summary>
		public void Add(object o)
		{
			AutoDetect = o;
		}

		double ISimplifiedMeasureControl.SimplifiedMeasureWidth
		{
			// Without a body, width defaults to 500 and body height to 100. A missing header adds
			// 0.
			get { return ((ISimplifiedMeasureControl)Body)?.SimplifiedMeasureWidth ?? 500; }
		}
		double ISimplifiedMeasureControl.SimplifiedMeasureHeight
		{
			get { return (Header?.SimplifiedMeasureHeight ?? 0) + (((ISimplifiedMeasureControl)Body)?.SimplifiedMeasureHeight ?? 100); }
		}

		/// <summary>
		/// Handle the tap on the form.
		/// </summary>
		public async Task HandleTapAsync()
		{
			await SetIsCollapsedAsync(!IsCollapsed);
		}

		#region XAML support
		public void SetIsCollapsedFromXaml(bool value)
		{
			IsCollapsed = value;
		}
		#endregion
	}
}
