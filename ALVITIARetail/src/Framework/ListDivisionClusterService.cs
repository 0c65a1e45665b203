/*
 * Turns a division cluster id on a server into a DivisionCluster, using the cached row when there
 * is one and otherwise a placeholder labelled with a translated text and the id.
 */
using ALVITIA.Forms;
using ALVITIA.Models;
using ALVITIA.Standard;

namespace ALVITIA.Framework
{
    public class ListDivisionClusterService : AbstractService<ListDivisionClusterModel>
    {
        public DivisionCluster Get(RowIdentifier id, ServerIdentifier server_id)
        {
            var model = CachedData.GetById(server_id, id);
            if (model != null)
            {
                return model.ToDivisionCluster();
            }

            return new DivisionCluster(_wrapper, server_id, id, id.ToString(), "#division_cluster_id ".Translate() + id.ToString());
        }
    }
}
