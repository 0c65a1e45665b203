/*
 * Creates a NotExpression for the one keyword given to the base, handing it the operator text and
 * source.
 */
namespace ALVITIA.Expressions
{
	public sealed class NotExpressionService : BaseExpressionService
	{
		public NotExpressionService() : base(new string[]
		{
			"!"
		})
		{
		}
		public override BaseExpression CreateExpression(string @operator, ExpressionSource source)
		{
			return new NotExpression(@operator, source);
		}
	}
}
