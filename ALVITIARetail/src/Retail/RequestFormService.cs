/*
 * Service for request form models, with its lookup mode set to replication data.
 */
using ALVITIA.DatabaseSchema;
using ALVITIA.Framework;
using ALVITIA.Models;

namespace ALVITIA.Retail
{
   public class RequestFormService : AbstractService<RequestFormModel>
   {
      public override LookupMode LookupMode => LookupMode.REPLICATION_DATA;
   }
}
