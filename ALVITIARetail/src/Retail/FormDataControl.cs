/*
 * Chooses the concrete form control for a field from its field_type string and measures how long
 * creating it takes. CreateAsync builds the view through _createAsync, then awaits InitializeAsync
 * only when the view implements IFormDataControl, and logs both durations in milliseconds. Views
 * that lack that interface are returned without any initialize step, so their initialize time is
 * near zero.
 */
using System.Diagnostics;
using System.Threading.Tasks;
using ALVITIA.Forms;
using ALVITIA.Models;
using Xamarin.Forms;

namespace ALVITIA.Retail
{
	public static class FormDataControl
	{
		public static async Task<View> CreateAsync(IWindowContext window_context, IFormEntity row, IFormData form_data, IField field, Expressions.IFormRuleViewCollection view_collection)
		{
			// The constructor timing covers only the synchronous construction inside _createAsync.
			var sw_construct = Stopwatch.StartNew();
			var ret = _createAsync(window_context, row, form_data, field, view_collection);
			sw_construct.Stop();

			var sw_initialize = Stopwatch.StartNew();
			if (ret is IFormDataControl c)
			{
				await c.InitializeAsync();
			}
			sw_initialize.Stop();

			Log.Information($"Form control: field name = {field.field_name}, duration for constructor = {sw_construct.ElapsedMilliseconds} ms, duration for initialize = {sw_initialize.ElapsedMilliseconds} ms");
			return ret;
		}

		/// <summary>
		/// Matches field_type exactly and case-sensitively; a null or unlisted type falls to the
		/// default plain text control.
		/// </summary>
		static View _createAsync(IWindowContext window_context, IFormEntity row, IFormData form_data, IField field, Expressions.IFormRuleViewCollection view_collection)
		{
			switch (field.field_type)
			{
				case "TEXT-MULTILINE":
					return new FormDataTextMultilineControl(window_context, row, form_data, field, view_collection);
				case "DROPDOWN-LIST":
					return new FormDataDropdownListControl(window_context, row, form_data, field, view_collection);
				case "DROPDOWN-LIST-WITH-OTHER":
					return new FormDataDropdownListWithOtherControl(window_context, row, form_data, field, view_collection);
				case "DROPDOWN-TABLE":
				case "DROPDOWN-TABLE-SEARCH":

					// For table dropdowns, a field_source of "shop" or "user" selects a
					// specialised control; any other source, including null, leaves this inner
					// switch and gets the generic table dropdown below.
					switch (field.field_source)
					{
						case "shop":
							return new FormDataDropdownShopControl(window_context, row, form_data, field, view_collection);

						case "user":
							return new FormDataDropdownUserControl(window_context, row, form_data, field, view_collection);
					}

					return new FormDataDropdownTableControl(window_context, row, form_data, field, view_collection);

				case "SHOP":
					return new FormDataShopControl(window_context, row, form_data, field, view_collection);
				case "PHOTO":
					return new FormDataPhotoControl(window_context, row, form_data, field, view_collection);
				case "COMMENT":
					return new FormDataCommentControl(window_context, row, form_data, field, view_collection);
				case "DATETIME":
					return new FormDataDateTimeControl(window_context, row, form_data, field, view_collection);
				case "DATE":
					return new FormDataDateControl(window_context, row, form_data, field, view_collection);
				case "LABEL":
					return new FormDataLabelControl(window_context, row, form_data, field, view_collection);
				case "RULE-RESULT":
					return new FormDataRuleResultControl(window_context, row, form_data, field, view_collection);
				case "FILE-VIEW":
					return new FormDataFileViewControl(window_context, row, form_data, field, view_collection);
				case "SHOP-ASSET-VIEW":
					return new FormDataShopAssetViewControl(window_context, row, form_data, field, view_collection);
				case "FMS":
					return new FormDataFmsControl(window_context, row, form_data, field, view_collection);
				case "TABLE":
				// TABLE and ACTION share the table control.
				case "ACTION":
					return new FormDataTableControl(window_context, row, form_data, field, view_collection);
				case "VIEW":
				// These three types share the custom control, which runs the expression in
				// field_source to build its content.
				case "CUSTOM":
				case "XAMARIN":
					return new FormDataCustomControl(window_context, row, form_data, field, view_collection);
				// Default case, labelled "TEXT", also catches every unrecognised type.
				default: // "TEXT"
					return new FormDataTextControl(window_context, row, form_data, field, view_collection);
			}
		}

	}
}
