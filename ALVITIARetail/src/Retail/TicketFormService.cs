/*
 * Data service for ticket forms whose lookup mode is overridden to ByIdOnly.
 */
using ALVITIA.DatabaseSchema;
using ALVITIA.Framework;
using ALVITIA.Models;

namespace ALVITIA.Retail
{
  public class TicketFormService : AbstractService<TicketFormModel>
  {
    public override LookupMode LookupMode => LookupMode.ByIdOnly;
  }
}
