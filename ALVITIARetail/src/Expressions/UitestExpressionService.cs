/*
 * Hands the base service the single operator name UITEST, and creates a new UitestExpression from
 * the operator and source on every call.
 */
using Xamarin.Forms;

namespace ALVITIA.Expressions
{
	public sealed class UitestExpressionService : BaseExpressionService
	{
		public UitestExpressionService()
			: base(new [] { "UITEST" })
		{
		}

		public override BaseExpression CreateExpression(string @operator, ExpressionSource source)
		{
			return new UitestExpression(@operator, source);
		}
	}
}
