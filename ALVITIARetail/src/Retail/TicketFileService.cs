/*
 * Data service for ticket files, with no behaviour beyond AbstractService.
 */
using ALVITIA.Framework;
using ALVITIA.Models;

namespace ALVITIA.Retail
{
  public class TicketFileService : AbstractService<TicketFileModel> { }
}
