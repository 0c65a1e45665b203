/*
 * Maps the AWAIT operator name to a factory that returns a new AwaitExpression with its source.
 */
namespace ALVITIA.Expressions
{
	public sealed class AwaitExpressionService : BaseExpressionService
	{
		public AwaitExpressionService() : base(new[] { "AWAIT" })
		{
		}

		public override BaseExpression CreateExpression(string @operator, ExpressionSource source)
		{
			return new AwaitExpression(@operator, source);
		}
	}
}
