/*
 * Maps the ARRAYNEW operator name to a factory that returns a new ArrayNewExpression with its
 * source.
 */
namespace ALVITIA.Expressions
{
	public sealed class ArrayNewExpressionService : BaseExpressionService
	{
		public ArrayNewExpressionService() : base(new[] { "ARRAYNEW" })
		{
		}

		public override BaseExpression CreateExpression(string @operator, ExpressionSource source)
		{
			return new ArrayNewExpression(@operator, source);
		}
	}
}
