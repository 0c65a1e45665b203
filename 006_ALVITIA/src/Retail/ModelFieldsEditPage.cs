using System.Threading.Tasks;
using ALVITIA.DatabaseSchema;
using ALVITIA.Forms;
using ALVITIA.Framework;
using ALVITIA.Models;
using Xamarin.Forms;

namespace ALVITIA.Retail
{
	/// <summary>
	/// A plain edit page over one row: a header and a text entry (two-way bound to the row) per
	/// named column, and a save button that saves the row and goes back. The retail edit pages
	/// without their own layout (material, competitor, shop department, inquiry, ...) build on it.
	/// </summary>
	public abstract class ModelFieldsEditPage<T> : EditPage<T> where T : Model
	{
		protected readonly ResponsiveTable _table;
		private readonly ValidationSubmitTextButton _button_save;

		protected ModelFieldsEditPage(IWindowContext window_context, EditPageMode mode, string title, T row, params string[] columns)
			: base(window_context, mode, title)
		{
			_row = row;
			_table = new ResponsiveTable(window_context) { Padding = new Thickness(10), Spacing = 10 };
			foreach (var column in columns)
			{
				var entry = new TextEditControl(window_context);
				entry.SetBinding(TextBoxBaseControl.TextProperty, new Binding { Path = column, Mode = BindingMode.TwoWay });
				_table.Add(new ResponsiveHeaderCell(window_context) { Text = "#" + column + ":" });
				_table.Add(new ResponsiveDataCell(window_context) { Content = entry });
			}
			_button_save = new ValidationSubmitTextButton(window_context)
			{
				Text = "#save",
				ColorType = ColorType.Success,
				HorizontalOptions = LayoutOptions.FillAndExpand,
			};
			_table.Add(new ResponsiveCell(window_context) { Always = 100, Content = _button_save });
			Content = new ScrollView { Content = _table };
		}

		protected override TextButton base_button_save => _button_save;

		public override Task InitializeEditModeAsync() => Task.CompletedTask;

		public override Task InitializeCreateModeAsync() => Task.CompletedTask;

		public override async Task SaveAsync()
		{
			await _row.SaveAsync();
			await _window_context.GetNavigation().NavigateBackAsync();
		}
	}
}
