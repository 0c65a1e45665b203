/*
 * Service for ExpressionPlaygroundModel rows, adding nothing to its base.
 */
namespace ALVITIA.Framework
{
	using ALVITIA.Models;


	public class ExpressionPlaygroundService : AbstractService<ExpressionPlaygroundModel>
	{


	}

}
