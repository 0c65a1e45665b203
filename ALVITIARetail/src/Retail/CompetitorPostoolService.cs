/*
 * Reads postool rows, keeping only those whose in_app equals 1.
 */
namespace ALVITIA.Retail
{
	public sealed class CompetitorPostoolService : AbstractService<CompetitorPostoolModel>
	{
		protected override DatabaseQuery<CompetitorPostoolModel> _getSelect() => base._getSelect()
			.Where(row => row.in_app == 1U);
	}
}
