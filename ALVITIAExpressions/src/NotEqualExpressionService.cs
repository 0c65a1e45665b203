/*
 * Builds one inequality expression type for both spellings given to the base, passing the received
 * operator text along.
 */
namespace ALVITIA.Expressions
{
	public sealed class NotEqualExpressionService : BaseExpressionService
	{
		public NotEqualExpressionService() : base(new string[]
		{
			"!=",
			"!=="
		})
		{
		}
		public override BaseExpression CreateExpression(string @operator, ExpressionSource source)
		{
			return new NotEqualExpression(@operator, source);
		}
	}
}
