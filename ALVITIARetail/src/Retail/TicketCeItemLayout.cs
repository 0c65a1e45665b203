/*
 * Fills a list cell for a ticket row through the item builder: a bold header from _formatHeader,
 * then rows 1 to 8, each a label with a value that a lambda reads from the row. Nothing is set in
 * SetupCell, so the lambdas in InitializeCell supply every value.
 */
using ALVITIA.Models;
using ALVITIA.Forms;
using ALVITIA.Framework;
using ALVITIA.DatabaseSchema;

namespace ALVITIA.Retail {
	public sealed class TicketCeItemLayout : ItemLayout<TicketCeModel> {
		public TicketCeItemLayout(IWindowContext window_context) : base(window_context, true) {}

		protected override void InitializeCell() {
			_builder.AddText(0, 0, 1, 2,
				(it, o, row) => o.Text = _formatHeader(row),
				o => o.FontAttributes = Xamarin.Forms.FontAttributes.Bold
			);

			// An id above Model.OFFSET_QUEUE_ID_TRANSLATE is shown blank, so only ids up to that
			// offset appear.
			_builder.AddTextWithHeader(1, "#id: ", (it, o, row) => o.Text = row.id <= Model.OFFSET_QUEUE_ID_TRANSLATE ? row.id.ToString() : string.Empty);
			_builder.AddTextWithHeader(2, "#postool: ", (it, o, row) => o.Text = row.GetPostool().ToLabelLong());
			_builder.AddTextWithHeader(3, "#product: ", (it, o, row) => o.Text = row.GetProduct().ToLabelLong());
			_builder.AddTextWithHeader(4, "#timestamp opened: ", (it, o, row) => o.Text = row.ticket_ce_time_created.FormatLocal());
			_builder.AddTextWithHeader(5, "#technician done time: ", (it, o, row) => o.Text = row.ticket_ce_time_technician_done.FormatLocal());
			_builder.AddTextWithHeader(6, "#timestamp done: ", (it, o, row) => o.Text = row.ticket_ce_time_done.FormatLocal());
			_builder.AddTextWithHeader(7, "#status: ", (it, o, row) => o.Text = row.ticket_ce_status_readable);
			// Zero or less means there is no follow-up link, and the cell is left empty.
			_builder.AddTextWithHeader(8, "#followup ticket of: ", (it, o, row) => o.Text = row.ticket_ce_id_followup > RowIdentifier.Zero ? $"{row.ticket_ce_id_followup}" : "");
		}

		private string _formatHeader(TicketCeModel row) {
			// A label that is blank or only whitespace counts as missing, so a label of "  " with
			// a description of "swap reader" takes the description instead. When both are blank,
			// the translated placeholder is shown.
			return !string.IsNullOrWhiteSpace(row.ticket_ce_label) ? row.ticket_ce_label.UppercaseFirst() :
				(!string.IsNullOrWhiteSpace(row.ticket_ce_todo_description) ? row.ticket_ce_todo_description.UppercaseFirst() : "#ticket ce no title".Translate());
		}

		/// <summary>
		/// Left empty because the values are already set by the lambdas added in InitializeCell.
		/// </summary>
		protected override void SetupCell(TicketCeModel row) {
		}
	}
}
