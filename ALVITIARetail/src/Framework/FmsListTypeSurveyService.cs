/*
 * Service for FmsListTypeSurveyModel rows, adding nothing to its base.
 */
namespace ALVITIA.Framework
{
	using System.Collections.Immutable;
	using ALVITIA.Models;
	using Standard;



	public sealed class FmsListTypeSurveyService : AbstractService<FmsListTypeSurveyModel>
	{
		
	}

}
