/*
 * Implements GETUSERSBYEXTENDEDROLES. The first parameter is turned into a dictionary whose values
 * become role names, and the result lists non-blocked users that pass the user service's HasRole
 * check for that array.
 */
namespace ALVITIA.Expressions
{
	using System;
	using System.Collections.Generic;
	using System.Linq;
	using System.Threading.Tasks;
	using static ALVITIA.Expressions.ExpressionInterpreter;
	using Framework;
	using Logging;

	
	public sealed class GetUsersByExtendedRolesExpressionService : BaseExpressionService
	{
		public GetUsersByExtendedRolesExpressionService() : base("GETUSERSBYEXTENDEDROLES")
		{
		}

		public override BaseExpression CreateExpression([NotNull] string @operator, [NotNull] ExpressionSource source)
		{
			return new GetUsersByExtendedRolesExpression(@operator, source);
		}
	}

	public sealed class GetUsersByExtendedRolesExpression : BaseExpression
	{
		public GetUsersByExtendedRolesExpression([NotNull] string @operator, [NotNull] ExpressionSource source) : base(@operator, source)
		{
		}

		protected override async Task<object> _executeAsync(Interpreter interpreter)
		{
			var context = interpreter.Context;
			var expression = interpreter.Expression;
			var roleArray = (await interpreter.evaluate_param_async(0)).ToDictionary();
			var users = new List<ALVITIA.Standard.User>();
			// With an empty parameter the service is never queried, and an empty list is returned
			// rather than all users.
			if (roleArray.Length > 0)
			{
				var roles = roleArray.Values.Select(o => ExpressionHelper.ToString(o)).ToArray();
				var service = context.Wrapper.Get<StandardUserService>();
				// Blocked users are removed first. Copying into the list runs the query once here,
				// so callers get a fixed snapshot.
				users.AddRange(service.AllUsers.Where(u => !u.HasRole("blocked")).Where(u => u.HasRole(roles)));
			}
			return users;
		}
	}
}
