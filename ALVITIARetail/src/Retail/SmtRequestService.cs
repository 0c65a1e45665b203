/*
 * Registers the service for SmtRequestModel records, which inherits all of its behaviour from
 * AbstractService through a parameterless base constructor.
 */
using ALVITIA.Forms;
using ALVITIA.DatabaseSchema;
using ALVITIA.Framework;
using ALVITIA.Models;
using System.Collections.Immutable;
using ALVITIA;
using ALVITIA.Standard;

namespace ALVITIA.Retail {
	public class SmtRequestService : AbstractService<SmtRequestModel> {
		public SmtRequestService()
			: base()
		{
		}
	}
}
