/*
 * Maps the ARRAYMERGE operator name to a factory that returns a new ArrayMergeExpression for each
 * operator and source.
 */
namespace ALVITIA.Expressions
{
	public sealed class ArrayMergeExpressionService : BaseExpressionService
	{
		public ArrayMergeExpressionService() : base(new[] { "ARRAYMERGE" })
		{
		}

		public override BaseExpression CreateExpression(string @operator, ExpressionSource source)
		{
			return new ArrayMergeExpression(@operator, source);
		}
	}
}
