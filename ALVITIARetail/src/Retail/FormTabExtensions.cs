/*
 * Supplies one shared IFormTab, MainTab, with fixed values: order 0, a zero id, the name
 * "DEFAULT", the title "Details" and no table. It can be read and written in the app, and it has
 * no read or write rules.
 */
using System.Collections.Immutable;
using ALVITIA.DatabaseSchema;
using ALVITIA.Expressions;
using ALVITIA.Standard;
using ALVITIA.Forms;
using ALVITIA.Models;

namespace ALVITIA.Retail
{
    public static class FormTabExtensions
    {
        public static readonly IFormTab MainTab = new MainFormTab();

        public class MainFormTab : IFormTab, IFormItem
        {
            long IFormItem.form_item_order => 0L;
            RowIdentifier IFormTab.form_tab_id => RowIdentifier.Zero;
            string IFormTab.form_tab_name => "DEFAULT";
            string IFormTab.form_tab_title => "Details";
            Table IFormTab.Table => null;
            /// <summary>
            /// A value of 1 means the tab may be read and written in this context.
            /// </summary>
            uint IFormTab.form_tab_read_in_app => 1u;
            uint IFormTab.form_tab_write_in_app => 1u;
            IExpression IFormTab.GetReadRule()
            {
                return null;
            }
            IExpression IFormTab.GetWriteRule()
            {
                return null;
            }
        }
    }
}
