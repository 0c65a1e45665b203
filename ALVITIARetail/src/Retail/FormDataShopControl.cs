/*
 * Shows a text summary of the shop whose id is stored in one field of a form row. The constructor
 * looks the shop up once through ShopService. It fills Text with name, street, zip and city, and a
 * translated label with the external id. When no shop is found, the text is left empty.
 */
using System.Collections.Generic;
using ALVITIA;
using ALVITIA.Framework;
using ALVITIA.Forms;
using ALVITIA.Models;
using ALVITIA.Expressions;
using ALVITIA.AppFramework;
using ALVITIA.DatabaseSchema;
using ALVITIA.Framework.Rules.Functions;
using ALVITIA.Standard;


namespace ALVITIA.Retail
{
	public class FormDataShopControl : TextControl, IPermissionsDisable
	{
		private readonly IFormEntity row;
		private readonly IFormData form_data;
		private readonly IField field;

		public FormDataShopControl(IWindowContext window_context, IFormEntity row, IFormData form_data, IField field, IFormRuleViewCollection view_collection) : base(window_context)
		{
			// set dependency injection
			this.row = row;
			this.form_data = form_data;
			this.field = field;
			StyleId = field.field_name;
			// The field's string is converted to a long and used as the row identifier, together
			// with the row's server id. Nothing shown here repeats the lookup, so the text
			// reflects the field at construction.
			var shop = window_context.Wrapper.Get<ShopService>().GetById(row.server_id, (RowIdentifier)row.GetString(field).ToLong());
			if (shop != null)
			{
				Text = shop.shop_name + "\n" + shop.shop_addr_street + "\n" + shop.shop_addr_zip + " " + shop.shop_addr_city + "\n" + "#shop_ext_id1 label".Translate() + ": " + shop.shop_ext_id1;
			} else {
				Text = string.Empty;
			}
		}

		private static readonly Dictionary<string, LazyCommonList> _lists = new Dictionary<string, LazyCommonList>();
	}
}
