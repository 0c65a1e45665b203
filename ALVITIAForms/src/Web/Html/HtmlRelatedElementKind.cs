namespace ALVITIA.Web.Html
{
	/// <summary>
	/// Which elements related to an HTML element a selector is applied to.
	/// </summary>
	public enum HtmlRelatedElementKind
	{
		Descendants,
		Children,
		Parents,
		Ancestors
	}
}
