/*
 * Hosts the competitor type picker as a page added to navigation history, with competitor-appuser
 * as its default page permission.
 */
namespace ALVITIA.Retail
{
	[DefaultPagePermissions("competitor-appuser")]
	public sealed class TypeCompetitorSelectPage : SelectPage<TypeCompetitorSelectOptions, ListTypeCompetitorModel>
	{
		public TypeCompetitorSelectPage(IWindowContext window_context, TypeCompetitorSelectOptions options)
			: base(window_context, options, add_to_history: true)
		{
		}
	}
}
