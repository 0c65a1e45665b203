/*
 * Service for request issue group models, adding nothing to the base service.
 */
using ALVITIA.Framework;
using ALVITIA.Models;

namespace ALVITIA.Retail
{
   public class RequestIssueGroupService : AbstractService<RequestIssueGroupModel>
   {
   }
}
