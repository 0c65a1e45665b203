/*
 * Hands the base service the single operator name WITHVISIBILITY, and on every call passes the
 * operator and source unchanged into a new WithVisibilityExpression.
 */
using Xamarin.Forms;

namespace ALVITIA.Expressions
{
	public sealed class WithVisibilityExpressionService : BaseExpressionService
	{
		public WithVisibilityExpressionService()
			: base(new [] { "WITHVISIBILITY" })
		{
		}

		public override BaseExpression CreateExpression(string @operator, ExpressionSource source)
		{
			return new WithVisibilityExpression(@operator, source);
		}
	}
}
