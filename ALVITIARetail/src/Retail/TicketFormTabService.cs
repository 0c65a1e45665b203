/*
 * Data service for ticket form tabs whose lookup mode is overridden to ByIdOnly.
 */
using ALVITIA.DatabaseSchema;
using ALVITIA.Framework;
using ALVITIA.Models;

namespace ALVITIA.Retail
{
  public class TicketFormTabService : AbstractService<TicketFormTabModel>
  {
    public override LookupMode LookupMode => LookupMode.ByIdOnly;
  }
}
