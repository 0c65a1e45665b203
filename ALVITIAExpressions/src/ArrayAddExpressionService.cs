/*
 * Maps the ARRAYADD operator name to a factory that builds an ArrayAddExpression with its source.
 */
namespace ALVITIA.Expressions
{
	public sealed class ArrayAddExpressionService : BaseExpressionService
	{
		public ArrayAddExpressionService() : base(new[] { "ARRAYADD" })
		{
		}

		public override BaseExpression CreateExpression(string @operator, ExpressionSource source)
		{
			return new ArrayAddExpression(@operator, source);
		}
	}
}
