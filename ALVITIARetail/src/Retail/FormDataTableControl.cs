using ALVITIA.Expressions;
using ALVITIA.Forms;
using ALVITIA.Models;
using ALVITIA.Retail;
using ALVITIA.Standard;
using System;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using ALVITIA.Framework.Rules.Functions;
using ALVITIA.AppFramework;
using ALVITIA.Framework;
using ALVITIA.SQLite;
using ALVITIA.Framework.Rules;
using ALVITIA.DatabaseSchema;
using static Xamarin.Forms.Grid;

namespace ALVITIA.Retail
{
	/// <summary>
	/// Renders a form element by running a rule expression built from the field's source. The
	/// constructor wraps the source in a xamarin_render_form_table call and parses it.
	/// InitializeAsync runs it on the main thread with this control bound to the rule variable
	/// contentview, which lets the rule place its output through Content. If the rule throws, the
	/// exception text becomes the content instead. Measurement follows the first child at a minimum
	/// width of 500.
	/// </summary>
	public class FormDataTableControl : Layout<View>, IPermissionsDisable, IFormDataControl, ISimplifiedMeasureControl
	{
		private readonly IWindowContext _window_context;
		private readonly Wrapper _wrapper;
		private readonly IFormEntity _row;
		private readonly IFormData _form_data;
		private readonly IField _field;
		private readonly IExpression _rule;
		private readonly IFormRuleViewCollection _view_collection;
		/// <summary>
		/// Returned unchanged by GetDataCellWidth as the control's data cell width.
		/// </summary>
		private readonly int _cell_width = 100;

		public FormDataTableControl(IWindowContext window_context, IFormEntity row, IFormData form_data, IField field, IFormRuleViewCollection view_collection)
		{
			_window_context = window_context;
			_wrapper = window_context.Wrapper;
			_row = row;
			_form_data = form_data;
			_field = field;
			// An empty field_source leaves _rule null. Otherwise a source x becomes
			// xamarin_render_form_table({x}), and its table, column and field id are recorded as
			// the expression source.
			_rule = ExpressionParser.IsNotEmpty(_field.field_source, out var _field_source) ? form_data.ParseCode("xamarin_render_form_table({" + _field_source + "})"
				, new ExpressionSource {
					WindowContext = _window_context,
					CodeTableName = _field.Table?.TableName,
					CodeColumnName = nameof(_field.field_source),
					CodeEntityId = _field.field_id,
					ClassName = GetType().Name,
				}) : null;
			_view_collection = view_collection;
			StyleId = field.field_name;
		}

		/// <summary>
		/// Rendering happens only here; LoadAsync and AfterAppliedRulesAsync leave the rendered
		/// content untouched.
		/// </summary>
		async Task IFormDataControl.InitializeAsync()
		{
			await _renderTableAsync();
		}

		Task IFormDataControl.LoadAsync()
		{
			return Task.CompletedTask;
		}

		Task IFormDataControl.AfterAppliedRulesAsync()
		{
			return Task.CompletedTask;
		}

		protected override void LayoutChildren(double x, double y, double width, double height)
		{
			foreach (var item in Children)
			{
				var itemView = (VisualElement)item;
				// Each child is measured against the full layout width with unbounded height
				// before it is placed at the layout origin.
				var request = itemView.Measure(width, double.PositiveInfinity);
				itemView.Layout(new Rectangle(x, y, request.Request.Width + x, request.Request.Height + y));
			}
		}

		protected override SizeRequest OnMeasure(double widthConstraint, double heightConstraint)
		{
			foreach (var item in Children)
			{
				var itemView = (VisualElement)item;
				// Only the first child is measured, with the width raised to at least 500, so a
				// 320 constraint is measured as 500. With no children, the base measurement
				// applies.
				return itemView.Measure(Math.Max(widthConstraint, 500), double.PositiveInfinity);
			}
			return base.OnMeasure(widthConstraint, heightConstraint);
		}

		public View Content
		{
			get
			{
				return Children.FirstOrDefault();
			}
			set
			{
				var old_value = Children.FirstOrDefault();
				// Assigning the view already shown does nothing. Any other value clears all
				// children, so Content keeps a single child, and then the grid table is
				// recalculated.
				if (value != old_value)
				{
					Children.Clear();
					Children.Add(value);
					this.RecalculateGridTable();
				}
			}
		}

		double ISimplifiedMeasureControl.SimplifiedMeasureWidth
		{
			get
			{
				// A zero Width falls back to the width of the page bounds.
				if (Width == 0)
				{
					return _window_context.GetPageBounds().Width;
				}
				return Width;
			}
		}

		double ISimplifiedMeasureControl.SimplifiedMeasureHeight
		{
			get
			{
				var child = Children.FirstOrDefault();
				if (child == null)
				{
					// Without content, a fixed height of 80 is reported. Otherwise the child is
					// measured at the current width, or the page width when Width is zero, with
					// unbounded height.
					return 80;
				}
				else
				{
					var request = child.Measure(Width != 0 ? Width : _window_context.GetPageBounds().Width, double.PositiveInfinity);
					return request.Request.Height;
				}
			}
		}

		private async Task _renderTableAsync()
		{
			// The rule and the error fallback both run inside this main-thread delegate, so any
			// view changes they make happen on the UI thread.
			await MainThread.Of(_wrapper).InvokeOnMainThreadAsync(async () =>
			{
				try
				{
					// The contentview variable is set to this control in the ApplyRules scope;
					// through it the rule reaches Content.
					await _view_collection.ExecuteRuleAsync(_rule, string.Empty, new ExpressionSource
					{
						WindowContext = _window_context,
						CodeTableName = _field.Table?.TableName,
						CodeColumnName = nameof(_field.field_source),
						CodeEntityId = _field.field_id,
						ClassName = GetType().Name,
						FormElementName = nameof(FormDataRuleResultControl),
						FormEventName = nameof(_renderTableAsync),
					}, context => context.SetVariable("contentview", this, VariableScope.ApplyRules));
				}
				catch (Exception ex)
				{
					// A failure in the rule replaces the content with the full exception text,
					// wrapped by word.
					Content = new TextControl(_window_context)
					{
						Text = ex.ToString(),
						LineBreakMode = LineBreakMode.WordWrap,
					};
				}
			});
		}

		int? IFormDataControl.GetDataCellWidth()
		{
			return _cell_width;
		}
	}
}
