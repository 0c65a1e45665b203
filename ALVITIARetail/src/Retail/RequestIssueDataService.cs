/*
 * Service for request issue data models, adding nothing to the base service.
 */
using ALVITIA.Framework;
using ALVITIA.Models;

namespace ALVITIA.Retail
{
   public class RequestIssueDataService : AbstractService<RequestIssueDataModel>
   {
   }
}
