/*
 * Registers the "+" operator and builds an AddExpression carrying its operator and source.
 */
namespace ALVITIA.Expressions
{
	public sealed class AddExpressionService : BaseExpressionService
	{
		public AddExpressionService() : base(new[] { "+" })
		{
		}

		public override BaseExpression CreateExpression(string @operator, ExpressionSource source)
		{
			return new AddExpression(@operator, source);
		}
	}
}
