/*
 * Gives the base service the one operator name NAVIGATEPAGE, and creates a new
 * NavigatePageExpression from the operator and source on every call.
 */
namespace ALVITIA.Expressions
{
	public sealed class NavigatePageExpressionService : BaseExpressionService
	{
		public NavigatePageExpressionService()
			: base(new [] { "NAVIGATEPAGE" })
		{
		}

		public override BaseExpression CreateExpression(string @operator, ExpressionSource source)
		{
			return new NavigatePageExpression(@operator, source);
		}
	}
}
