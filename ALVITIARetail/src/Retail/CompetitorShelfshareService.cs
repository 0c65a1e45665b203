/*
 * Reads competitor shelfshare rows through the base service's default query unchanged.
 */
namespace ALVITIA.Retail
{
	public sealed class CompetitorShelfshareService : AbstractService<CompetitorShelfshareModel>
	{
	}
}
