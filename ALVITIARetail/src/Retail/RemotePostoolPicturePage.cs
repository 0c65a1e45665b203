using ALVITIA.Forms;
using ALVITIA.Framework;
using ALVITIA.Models;

namespace ALVITIA.Retail
{
    /// <summary>
    /// A POS tool found by a remote barcode scan, shown read-only.
    /// </summary>
    [DefaultPagePermissions("postool-appuser")]
    public sealed class RemotePostoolPicturePage : PostoolEditPage
    {
        public RemotePostoolPicturePage(IWindowContext window_context, EditPageMode mode, PostoolModel postool)
            : base(window_context, mode, postool, readonly_mode: true)
        {
        }
    }
}
