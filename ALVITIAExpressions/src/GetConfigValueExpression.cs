/*
 * Reads a configuration value by converting the first argument to a string, casting it to
 * SettingsKey and looking it up in the settings of the context's wrapper. Nothing here catches or
 * logs, so failures propagate to the caller.
 */
using System.Threading.Tasks;

using ALVITIA.Standard;
using static ALVITIA.Expressions.ExpressionInterpreter;

namespace ALVITIA.Expressions
{
	/// <summary>
	/// Implements the GETCONFIGVALUE expression operator.
	/// </summary>
	public sealed class GetConfigValueExpression : BaseExpression
	{
		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="operator">Operator.</param>
		/// <param name="source">Source.</param>
		public GetConfigValueExpression(string @operator, ExpressionSource source) : base(@operator, source) { }

		protected override async Task<object> _executeAsync(Interpreter interpreter)
		{
			var context = interpreter.Context;
			var expression = interpreter.Expression;

			var key = ExpressionHelper.ToString(await interpreter.evaluate_param_async(0));
			return (string)context.Wrapper.Settings().Get((SettingsKey)key);
		}
	}
}
