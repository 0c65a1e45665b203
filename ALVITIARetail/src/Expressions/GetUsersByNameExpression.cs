/*
 * Looks users up by name: the first parameter becomes a dictionary whose values are converted to
 * strings and passed to GetUsersByNames on the standard user service.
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

	
	public sealed class GetUsersByNameExpression : BaseExpression
	{
		public GetUsersByNameExpression([NotNull] string @operator, [NotNull] ExpressionSource source) : base(@operator, source)
		{
		}

		protected override async Task<object> _executeAsync(Interpreter interpreter)
		{
			var context = interpreter.Context;
			var expression = interpreter.Expression;
			var nameArray = (await interpreter.evaluate_param_async(0)).ToDictionary();
			var users = new List<ALVITIA.Standard.User>();
			// An empty input returns an empty list without calling the service, and any result is
			// copied into a list.
			if (nameArray.Length > 0)
			{
				var names = nameArray.Values.Select(o => ExpressionHelper.ToString(o)).ToArray();
				var service = context.Wrapper.Get<StandardUserService>();
				users.AddRange(service.GetUsersByNames(names));
			}
			return users;
		}
	}
}
