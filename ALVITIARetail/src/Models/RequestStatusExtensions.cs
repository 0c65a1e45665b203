using System.Linq;
using System.Threading.Tasks;
using ALVITIA.Forms;
using ALVITIA.Framework;
using ALVITIA.Retail;
using ALVITIA.Standard;

namespace ALVITIA.Models
{
    public static class RequestStatusExtensions
    {
        /// <summary>
        /// The title of a request status known only by its id (for issues that came from a
        /// download or wait to be synced, whose own status lookup may not apply): the status's
        /// fixed title, "#unknown" when no such status is stored or it has none.
        /// </summary>
        public static Task<string> GetStatusTitleAsync(this Wrapper wrapper, RowIdentifier status_id, IWindowContext window_context)
        {
            var status = wrapper.Get<RequestStatusService>().CachedData.GetRow(s => s.id == status_id);
            var title = status?.request_status_title;
            return Task.FromResult(string.IsNullOrEmpty(title) ? "#unknown".Translate() : title);
        }
    }
}
