/*
 * Maps the request_form_block table to RequestFormBlockModel. The constructor registers all ten
 * columns with their CLR types. The three uint columns, has_border, order and show_title, match
 * the model's uint properties, and the three RowIdentifier columns hold the form, tab and parent
 * block links.
 */
using ALVITIA.DatabaseSchema;
using ALVITIA.Standard;
using ALVITIA.Standard.Attributes;

namespace ALVITIA.Models
{
	public sealed class RequestFormBlockTable : Table
	{
		public RequestFormBlockTable() :base( "request_form_block", typeof( RequestFormBlockModel))
		{
			AddMapping("request_form_block_has_border", typeof(uint));
			AddMapping("request_form_block_name", typeof(string));
			AddMapping("request_form_block_order", typeof(uint));
			AddMapping("request_form_block_read_request_rule_code", typeof(string));
			AddMapping("request_form_block_request_form_block_id", typeof(RowIdentifier));
			AddMapping("request_form_block_request_form_id", typeof(RowIdentifier));
			AddMapping("request_form_block_request_form_tab_id", typeof(RowIdentifier));
			AddMapping("request_form_block_show_title", typeof(uint));
			AddMapping("request_form_block_title", typeof(string));
			AddMapping("request_form_block_write_request_rule_code", typeof(string));
		}
	}
}
