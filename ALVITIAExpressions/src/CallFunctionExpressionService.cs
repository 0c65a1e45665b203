namespace ALVITIA.Expressions
{
	/// <summary>
	/// Handles the operator "CALLFUNCTION", which is also the node the fallback builds for unknown
	/// operators.
	/// </summary>
	public sealed class CallFunctionExpressionService : BaseExpressionService
	{
		public CallFunctionExpressionService() : base(new[] { "CALLFUNCTION" })
		{
		}

		public override BaseExpression CreateExpression(string @operator, ExpressionSource source)
		{
			return new CallFunctionExpression(@operator, source);
		}
	}
}
