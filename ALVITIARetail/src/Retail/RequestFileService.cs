/*
 * Service for request file models, adding nothing to the base service.
 */
using ALVITIA.Framework;
using ALVITIA.Models;

namespace ALVITIA.Retail
{
   public class RequestFileService : AbstractService<RequestFileModel>
   {
   }
}
