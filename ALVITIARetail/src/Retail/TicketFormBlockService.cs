/*
 * Data service for ticket form blocks whose lookup mode is overridden to ByIdOnly.
 */
using ALVITIA.DatabaseSchema;
using ALVITIA.Framework;
using ALVITIA.Models;

namespace ALVITIA.Retail
{
  public class TicketFormBlockService : AbstractService<TicketFormBlockModel>
  {
    public override LookupMode LookupMode => LookupMode.ByIdOnly;
  }
}
