/*
 * Data service for ticket comments, with no behaviour beyond AbstractService.
 */
using ALVITIA.Framework;
using ALVITIA.Models;

namespace ALVITIA.Retail
{
  public class TicketCommentService : AbstractService<TicketCommentModel> { }
}
