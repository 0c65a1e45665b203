using ALVITIA.Forms;
using ALVITIA.Framework;
using ALVITIA.Models;
using Xamarin.Forms;

namespace ALVITIA.Retail
{
    /// <summary>
    /// List cell of a ticket: title in bold, status and creation time, the shop and the
    /// description, in a frame.
    /// </summary>
    public sealed class TicketEntryCell : TicketBaseEntryCell<Item>
    {
        private readonly IssueEntryCellGrid _grid;

        public TicketEntryCell(IWindowContext window_context) : base(window_context)
        {
            _grid = new IssueEntryCellGrid(window_context);
            Content = _grid;
            _initializeAdditionalFields(0);
        }

        protected override void SetupCell()
        {
            var item = BindingContext;
            if (item?.Payload == null)
            {
                return;
            }
            _issue = item.Payload;
            _grid.Show(_issue.ticket_issue_title, _issue.GetTicketStatus()?.ticket_status_title ?? string.Empty,
                _formatTime(_issue.ticket_issue_time_created), _issue.GetShop()?.DisplayNameLong ?? string.Empty, _issue.ticket_issue_description);
            _updateAdditionalFields(item, _issue, _issue.GetTicketStatus());
        }
    }
}
