using System;
using System.Linq;
using ALVITIA.Forms;
using ALVITIA.Framework;
using ALVITIA.Models;

namespace ALVITIA.Retail
{
    /// <summary>
    /// Help texts the server keeps per page and control. A row with an empty app name or company
    /// is for every app or company; of several matching rows the most specific one wins.
    /// </summary>
    public sealed class AppHelpService : AbstractService<AppHelpModel>
    {
        /// <summary>
        /// Title, text and icon color of the help for the control on the page; three nulls when
        /// there is none.
        /// </summary>
        public (string title, string text, string iconcolor) GetHelpText(PageType page_name, ControlName style_id)
        {
            var app_name = Platform.ApplicationDetails?.AppNameShort ?? string.Empty;
            var companies = _wrapper.AuthenticationDetails?.CurrentUser?.Companies;

            var help = CachedData.GetBy(row =>
                    row.app_help_page_name == page_name.Value &&
                    row.app_help_style_id == style_id.Value &&
                    (row.app_help_app_name.Length == 0 || string.Equals(row.app_help_app_name, app_name, StringComparison.OrdinalIgnoreCase)) &&
                    (row.app_help_user_company.Length == 0 || (companies != null && companies.Contains(row.app_help_user_company, StringComparer.OrdinalIgnoreCase))))
                .OrderByDescending(row => (row.app_help_app_name.Length > 0 ? 2 : 0) + (row.app_help_user_company.Length > 0 ? 1 : 0))
                .FirstOrDefault();

            return help == null ? (null, null, null) : (help.app_help_title, help.app_help_text, help.app_help_iconcolor);
        }
    }
}
