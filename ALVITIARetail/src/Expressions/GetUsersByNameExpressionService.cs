/*
 * Passes the single operator name GETUSERSBYNAME to the base service, and builds a new
 * GetUsersByNameExpression from the operator and source on every call.
 */
namespace ALVITIA.Expressions
{
	public sealed class GetUsersByNameExpressionService : BaseExpressionService
	{
		public GetUsersByNameExpressionService()
			: base(new [] { "GETUSERSBYNAME" })
		{
		}

		public override BaseExpression CreateExpression(string @operator, ExpressionSource source)
		{
			return new GetUsersByNameExpression(@operator, source);
		}
	}
}
