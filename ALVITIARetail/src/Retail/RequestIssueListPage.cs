/*
 * List page for request issues, titled by the "#request_issues" key and gated by the
 * request-appuser permission; all its listing behaviour comes from RequestIssueBaseListPage.
 */
using System.Collections.Immutable;
using Xamarin.Forms;
using ALVITIA.Forms;
using ALVITIA.Framework;
using ALVITIA.Models;
using ALVITIA.Expressions;

namespace ALVITIA.Retail
{
    [DefaultPagePermissions(new[] { "request-appuser" })]
    public class RequestIssueListPage : RequestIssueBaseListPage
    {
        public RequestIssueListPage(IWindowContext window_context, ShopModel shop = null)
            : base(window_context, "#request_issues", shop)
        {

        }

    }

}
