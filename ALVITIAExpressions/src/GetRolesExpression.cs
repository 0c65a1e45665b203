/*
 * Returns the extended roles of the user given as the first argument, as computed by
 * ExpressionHelper.GetExtendedRoles with the context's wrapper. When that call reports failure, an
 * error is logged and null is returned.
 */
using System.Threading.Tasks;

using ALVITIA.Standard;
using static ALVITIA.Expressions.ExpressionInterpreter;

namespace ALVITIA.Expressions
{
	/// <summary>
	/// Implements the GETROLES expression operator.
	/// </summary>
	public sealed class GetRolesExpression : BaseExpression
	{
		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="operator">Operator.</param>
		/// <param name="source">Source.</param>
		public GetRolesExpression(string @operator, ExpressionSource source) : base(@operator, source) { }

		protected override async Task<object> _executeAsync(Interpreter interpreter)
		{
			var context = interpreter.Context;
			var expression = interpreter.Expression;

			var user = await interpreter.evaluate_param_async(0);
			if (!ExpressionHelper.GetExtendedRoles(context.Wrapper, user, out var roles))
			{
				context.AddLog(LogLevel.ERROR, SpamControl.ALWAYS, $"First parameter of GETROLES ({user}) is not a user but a {user?.GetType().Name ?? "null"}.");
				return null;
			}
			// The value returned by ToDictionary is not used; the result is the roles object
			// produced by GetExtendedRoles.
			ExpressionHelper.ToDictionary(roles);
			return roles;
		}
	}
}
