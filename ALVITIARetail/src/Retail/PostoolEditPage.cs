using ALVITIA.Forms;
using ALVITIA.Framework;
using ALVITIA.Models;

namespace ALVITIA.Retail
{
    /// <summary>
    /// Shows and edits a POS tool. Opened from a type selection it is a new row that leaving the
    /// page keeps (insert_on_leave); opened from a module slot it only shows the tool
    /// (readonly_mode). The page shows no sale fields, so hide_sale_information is only kept for
    /// hooks (page.HideSaleInformation); useOnline/useOffline say where the caller looked the row up.
    /// </summary>
    [DefaultPagePermissions("postool-appuser")]
    public class PostoolEditPage : RowEditPage<PostoolModel>
    {
        public bool HideSaleInformation { get; }
        public bool UseOnline { get; }
        public bool UseOffline { get; }

        public PostoolEditPage(IWindowContext window_context, EditPageMode mode, PostoolModel postool, bool hide_sale_information = false, bool insert_on_leave = false,
            bool save_directly = false, bool readonly_mode = false, bool useOnline = true, bool useOffline = true)
            : base(window_context, mode, postool, mode == EditPageMode.Edit ? "#edit postool" : "#new postool", readonly_mode)
        {
            HideSaleInformation = hide_sale_information;
            InsertOnLeave = insert_on_leave;
            SaveDirectly = save_directly;
            UseOnline = useOnline;
            UseOffline = useOffline;
            AddField("#postool_serial", r => r.postool_serial, (r, v) => r.postool_serial = v);
            AddField("#postool_title", r => r.postool_title, (r, v) => r.postool_title = v);
            AddField("#postool_location", r => r.postool_location, (r, v) => r.postool_location = v);
            AddField("#postool_status", r => r.postool_status, (r, v) => r.postool_status = v);
        }
    }
}
