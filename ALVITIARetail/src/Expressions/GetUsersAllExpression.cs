/*
 * Implements the GETUSERSALL operator, which takes no parameters and returns every user from the
 * standard user service except those holding the blocked role.
 */
namespace ALVITIA.Expressions
{
	using System.Linq;
	using System.Threading.Tasks;
	using static ALVITIA.Expressions.ExpressionInterpreter;
	using Framework;
	using Logging;

	
	public sealed class GetUsersAllExpressionService : BaseExpressionService
	{
		public GetUsersAllExpressionService() : base("GETUSERSALL")
		{
		}

		public override BaseExpression CreateExpression([NotNull] string @operator, [NotNull] ExpressionSource source)
		{
			return new GetUsersAllExpression(@operator, source);
		}
	}

	public sealed class GetUsersAllExpression : BaseExpression
	{
		public GetUsersAllExpression([NotNull] string @operator, [NotNull] ExpressionSource source) : base(@operator, source)
		{
		}

		protected override async Task<object> _executeAsync(Interpreter interpreter)
		{
			var context = interpreter.Context;
			var expression = interpreter.Expression;
			var service = context.Wrapper.Get<StandardUserService>();
			// The result is a deferred LINQ query, not a list, so the blocked-role filter runs
			// each time the caller enumerates it.
			return service.AllUsers.Where(u => !u.HasRole("blocked"));
		}
	}
}
