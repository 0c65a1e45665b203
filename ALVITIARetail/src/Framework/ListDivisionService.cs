/*
 * Turns a division id on a server into a Division, using the cached row when there is one and
 * otherwise a placeholder named with a translated label and the id.
 */
using ALVITIA.Forms;
using ALVITIA.Models;
using ALVITIA.Standard;

namespace ALVITIA.Framework
{
    public class ListDivisionService : AbstractService<ListDivisionModel>
    {
        public Division Get(RowIdentifier id, ServerIdentifier server_id)
        {
            var model = CachedData.GetById(server_id, id);
            if (model != null)
            {
                return model.ToDivision();
            }

            return new Division(_wrapper, server_id, id, "#division_id ".Translate() + id.ToString(), RowIdentifier.Zero);
        }
    }
}
