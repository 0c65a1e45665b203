/*
 * Reads competitor type list rows whose in_app equals 1, using session lookup mode.
 */
namespace ALVITIA.Retail
{
	public sealed class ListTypeCompetitorService : AbstractService<ListTypeCompetitorModel>
	{
		public override LookupMode LookupMode => LookupMode.Session;

		protected override DatabaseQuery<ListTypeCompetitorModel> _getSelect() => base._getSelect()
			.Where(row => row.in_app == 1U);
	}
}
