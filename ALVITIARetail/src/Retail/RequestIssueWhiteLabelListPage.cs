/*
 * Request issue list page limited to type issues whose name starts with the given prefix; a null
 * or empty prefix lets the create action offer every type issue.
 */
using ALVITIA.Exceptions;
using ALVITIA.Forms;
using ALVITIA.Models;

namespace ALVITIA.Retail
{
   public class RequestIssueWhiteLabelListPage : RequestIssueBaseListPage
   {
      public RequestIssueWhiteLabelListPage(IWindowContext window_context, ShopModel shop, string title, string type_issue_name, string page_type)
        : base(window_context, title, shop)
      {
         _type_issue_name = type_issue_name;
         _page_type = new PageType(page_type);
         // These values and the shop saved by the base constructor make up every constructor
         // argument except the window context.
         _serializable_state.SetValue("title", title);
         _serializable_state.SetValue("type_issue_name", type_issue_name);
         _serializable_state.SetValue("page_type", page_type);
      }
   }
}
