/*
 * Implements GETUSERSBYGUID, which turns its first parameter into a dictionary, converts each
 * value to a string identifier and asks the standard user service for the matching users.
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

	
	public sealed class GetUsersByGuidExpressionService : BaseExpressionService
	{
		public GetUsersByGuidExpressionService() : base("GETUSERSBYGUID")
		{
		}

		public override BaseExpression CreateExpression([NotNull] string @operator, [NotNull] ExpressionSource source)
		{
			return new GetUsersByGuidExpression(@operator, source);
		}
	}

	public sealed class GetUsersByGuidExpression : BaseExpression
	{
		public GetUsersByGuidExpression([NotNull] string @operator, [NotNull] ExpressionSource source) : base(@operator, source)
		{
		}

		protected override async Task<object> _executeAsync(Interpreter interpreter)
		{
			var context = interpreter.Context;
			var expression = interpreter.Expression;
			var idArray = (await interpreter.evaluate_param_async(0)).ToDictionary();
			var users = new List<ALVITIA.Standard.User>();
			// An empty parameter yields an empty list without calling the service. Unlike the role
			// and all-users lookups, no blocked-role filter is applied, so whatever
			// GetUsersByGuids returns is passed through.
			if (idArray.Length > 0)
			{
				var ids = idArray.Values.Select(o => ExpressionHelper.ToString(o)).ToArray();
				var service = context.Wrapper.Get<StandardUserService>();
				users.AddRange(service.GetUsersByGuids(ids));
			}
			return users;
		}
	}
}
