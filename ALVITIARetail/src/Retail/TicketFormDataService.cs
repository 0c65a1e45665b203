/*
 * Data service for ticket form data whose lookup mode is overridden to ByIdOnly.
 */
using ALVITIA.DatabaseSchema;
using ALVITIA.Framework;
using ALVITIA.Models;

namespace ALVITIA.Retail
{
  public class TicketFormDataService : AbstractService<TicketFormDataModel>
  {
    public override LookupMode LookupMode => LookupMode.ByIdOnly;
  }
}
