/*
 * Looks up a single row by its GUID string in a table service passed as the first argument, trying
 * the context's own server first and the persisted server second. A first argument that is not a
 * service, or any exception from the lookup, is logged as an error and yields null rather than
 * propagating.
 */
using System.Threading.Tasks;

using ALVITIA.Standard;
using ALVITIA.DatabaseSchema;
using static ALVITIA.Expressions.ExpressionInterpreter;

namespace ALVITIA.Expressions
{
	/// <summary>
	/// Implements the GETBYGUID expression operator.
	/// </summary>
	public sealed class GetByGuidExpression : BaseExpression
	{
		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="operator">Operator.</param>
		/// <param name="source">Source.</param>
		public GetByGuidExpression(string @operator, ExpressionSource source) : base(@operator, source) { }

		protected override async Task<object> _executeAsync(Interpreter interpreter)
		{
			var context = interpreter.Context;
			var expression = interpreter.Expression;

			var svc = await interpreter.evaluate_param_async(0);
			var service = svc as INonGenericBaseTableService;
			if (service != null)
			{
				// A null string conversion becomes an empty string, so the lookup always receives
				// a non-null key.
				var guid = ExpressionHelper.ToString(await interpreter.evaluate_param_async(1)) ?? string.Empty;
				try
				{
					// The persisted server is queried only when the lookup under context.ServerId
					// returns null.
					var ret = service.GetByGuid(context.ServerId, guid) ?? service.GetByGuid(ServerIdentifier.PERSISTED, guid);
					context.AddLog(LogLevel.DEBUG, SpamControl.ALWAYS, $"GETBYGUID evaluation: \nservice: {svc} \nguid: {guid}\nret: {ret}");
					return ret;
				}
				catch (System.Exception e)
				{
					context.AddLog(LogLevel.ERROR, SpamControl.ALWAYS, $"Error during GETBYGUID evaluation: \nservice: {svc} \n\nguid: {guid}\nexception: \n{e}");
				}
			}
			else
				context.AddLog(LogLevel.ERROR, SpamControl.ALWAYS, $"First parameter of GETBYGUID ({svc}) is not a service but a {svc?.GetType().Name ?? "null"}.");

			return null;
		}
	}
}
