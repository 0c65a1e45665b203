/*
 * Registers the GETUSERSALLRAW operator. The service builds a GetUsersAllRawExpression, which
 * fetches StandardUserService from the context wrapper and hands back that service's AllUsers
 * value.
 */
namespace ALVITIA.Expressions
{
	using System.Threading.Tasks;
	using static ALVITIA.Expressions.ExpressionInterpreter;
	using Framework;
	using Logging;

	
	public sealed class GetUsersAllRawExpressionService : BaseExpressionService
	{
		/// <summary>
		/// The single name passed to base is the only operator this service answers to.
		/// </summary>
		public GetUsersAllRawExpressionService() : base("GETUSERSALLRAW")
		{
		}

		public override BaseExpression CreateExpression([NotNull] string @operator, [NotNull] ExpressionSource source)
		{
			return new GetUsersAllRawExpression(@operator, source);
		}
	}

	/// <summary>
	/// GETUSERSALLRAW returns AllUsers as the service exposes it, with blocked users included.
	/// GETUSERSALL gives the filtered list.
	/// </summary>
	public sealed class GetUsersAllRawExpression : BaseExpression
	{
		public GetUsersAllRawExpression([NotNull] string @operator, [NotNull] ExpressionSource source) : base(@operator, source)
		{
		}

		protected override async Task<object> _executeAsync(Interpreter interpreter)
		{
			var context = interpreter.Context;
			var expression = interpreter.Expression;
			var service = context.Wrapper.Get<StandardUserService>();
			// The value is returned as is, with no filtering, copying or enumeration done here.
			return service.AllUsers;
		}
	}
}
