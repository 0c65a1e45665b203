/*
 * Turns a division sub id on a server into a DivisionSub, using the cached row when there is one
 * and otherwise a placeholder named with a translated label and the id.
 */
using ALVITIA.Forms;
using ALVITIA.Models;
using ALVITIA.Standard;

namespace ALVITIA.Framework
{
    public class ListDivisionSubService : AbstractService<ListDivisionSubModel>
    {
        public DivisionSub Get(RowIdentifier id, ServerIdentifier server_id)
        {
            var model = CachedData.GetById(server_id, id);
            if (model != null)
            {
                return model.ToDivisionSub();
            }

            return new DivisionSub(_wrapper, server_id, id, "#division_sub_id ".Translate() + id.ToString(), RowIdentifier.Zero);
        }
    }
}
