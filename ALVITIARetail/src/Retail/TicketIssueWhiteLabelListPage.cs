/*
 * White-label ticket issue list whose constructor sets the type issue prefix and page type, and
 * records the title, prefix and page type in the serializable state alongside the shop stored by
 * the base.
 */
using ALVITIA.Forms;
using ALVITIA.Models;
using ALVITIA.Standard;

namespace ALVITIA.Retail
{
  public class TicketIssueWhiteLabelListPage : TicketIssueBaseListPage
  {
    #region INIT

    public TicketIssueWhiteLabelListPage(IWindowContext window_context, ShopModel shop, string title,
      string type_issue_name, string page_type) : base(window_context, title, shop)
    {
      _type_issue_name = type_issue_name;
      _page_type = new PageType(page_type);

      _serializable_state.SetValue("title", title);
      _serializable_state.SetValue("type_issue_name", type_issue_name);
      _serializable_state.SetValue("page_type", page_type);
    }

    #endregion
  }
}
