using ALVITIA.Forms;
using ALVITIA.Framework;
using ALVITIA.Models;

namespace ALVITIA.Retail
{
    /// <summary>
    /// Shows and edits an advertising space; Create and Edit modes save it the same way.
    /// </summary>
    [DefaultPagePermissions("rmd-appuser")]
    public sealed class RmdSpaceEditPage : RowEditPage<RmdSpaceModel>
    {
        public RmdSpaceEditPage(IWindowContext window_context, EditPageMode mode, RmdSpaceModel rmd_space)
            : base(window_context, mode, rmd_space, mode == EditPageMode.Edit ? "#edit rmd_space" : "#new rmd_space")
        {
            AddField("#rmd_space_serial", r => r.rmd_space_serial, (r, v) => r.rmd_space_serial = v);
            AddField("#rmd_space_name", r => r.rmd_space_name, (r, v) => r.rmd_space_name = v);
            AddField("#rmd_space_location", r => r.rmd_space_location, (r, v) => r.rmd_space_location = v);
            AddField("#rmd_space_position", r => r.rmd_space_position, (r, v) => r.rmd_space_position = v);
            AddField("#rmd_space_status", r => r.rmd_space_status, (r, v) => r.rmd_space_status = v);
            AddField("#rmd_space_comment", r => r.rmd_space_comment, (r, v) => r.rmd_space_comment = v);
        }
    }
}
