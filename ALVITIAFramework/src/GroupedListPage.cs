using ALVITIA.Forms;

namespace ALVITIA.Framework
{
    /// <summary>
    /// A list page whose entries come in groups under header entries (ListItemHelper.UnWrapGroupedList);
    /// the subclass keeps which headers are expanded (_isHeaderExpanded, _onHeaderTapped).
    /// </summary>
    public abstract class GroupedListPage : ListPage
    {
        protected GroupedListPage(IWindowContext window_context, string title, string table_name = null)
            : base(window_context, title, table_name)
        {
        }
    }
}
