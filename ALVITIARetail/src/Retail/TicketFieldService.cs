/*
 * Data service for ticket fields whose lookup mode is overridden to ByIdOnly.
 */
using ALVITIA.DatabaseSchema;
using ALVITIA.Framework;
using ALVITIA.Models;

namespace ALVITIA.Retail
{
  public class TicketFieldService : AbstractService<TicketFieldModel>
  {
    public override LookupMode LookupMode => LookupMode.ByIdOnly;
  }
}
