/*
 * Service for CmsModel rows whose division filtering uses the cms_division_id column.
 */
namespace ALVITIA.Framework
{
	using ALVITIA.Models;


	public class CmsService : AbstractService<CmsModel>,
		IInAppFilteredService, IServerFilteredService, IDivisionFilteredService<CmsModel>
	{

		string IDivisionFilteredService<CmsModel>._getFieldNameDivisionId() { return "cms_division_id"; }

	}

}
