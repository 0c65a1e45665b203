/*
 * Gives the base service the one operator name NAVIGATEBACK, and creates a new
 * NavigateBackExpression from the operator and source on every call.
 */
namespace ALVITIA.Expressions
{
	public sealed class NavigateBackExpressionService : BaseExpressionService
	{
		public NavigateBackExpressionService()
			: base(new [] { "NAVIGATEBACK" })
		{
		}

		public override BaseExpression CreateExpression(string @operator, ExpressionSource source)
		{
			return new NavigateBackExpression(@operator, source);
		}
	}
}
