using ALVITIA.Framework;
using ALVITIA.Models;

namespace ALVITIA.Retail
{
	/// <summary>
	/// Service for the actions of operation shops.
	/// </summary>
	public class ActionService : AbstractService<ActionModel>
	{
	}
}
