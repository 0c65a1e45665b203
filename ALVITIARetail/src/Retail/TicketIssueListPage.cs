/*
 * A ticket issue list page that passes the "#ticket_issues" text and an optional shop, null by
 * default, to TicketIssueBaseListPage.
 */
using ALVITIA.Forms;
using ALVITIA.Framework;
using ALVITIA.Models;

namespace ALVITIA.Retail
{
    [DefaultPagePermissions("ticket-appuser")]
    public class TicketIssueListPage : TicketIssueBaseListPage
    {
        public TicketIssueListPage(IWindowContext window_context, ShopModel shop = null)
            :
            base(window_context, "#ticket_issues", shop)
        {
        }
    }
}
