/*
 * Reads shelfzone type list rows whose in_app equals 1, keeping the base lookup mode.
 */
namespace ALVITIA.Retail
{
	public sealed class ListTypeCompetitorShelfzoneService : AbstractService<ListTypeCompetitorShelfzoneModel>
	{
		protected override DatabaseQuery<ListTypeCompetitorShelfzoneModel> _getSelect() => base._getSelect()
			.Where(row => row.in_app == 1U);
	}
}
