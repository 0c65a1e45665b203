/*
 * Service for request form tab models, with its lookup mode set to replication data.
 */
using ALVITIA.DatabaseSchema;
using ALVITIA.Framework;
using ALVITIA.Models;

namespace ALVITIA.Retail
{
   public class RequestFormTabService : AbstractService<RequestFormTabModel>
   {
      public override LookupMode LookupMode => LookupMode.REPLICATION_DATA;
   }
}
