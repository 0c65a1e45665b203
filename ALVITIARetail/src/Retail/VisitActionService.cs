using System.Collections.Generic;
using System.Linq;
using ALVITIA.Framework;
using ALVITIA.Models;

namespace ALVITIA.Retail
{
	/// <summary>
	/// Service for the actions of visits.
	/// </summary>
	public class VisitActionService : AbstractService<VisitActionModel>
	{
		/// <summary>
		/// The actions of the visit on its server, in the order they were created.
		/// </summary>
		public IReadOnlyList<VisitActionModel> GetVisitActions(VisitModel visit)
		{
			if (visit == null)
			{
				return null;
			}
			return GetBy(va => va.visit_action_visit_id == visit.id && va.server_id == visit.server_id)
				.OrderBy(va => va.id)
				.ToList();
		}
	}
}
