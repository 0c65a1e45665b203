/*
 * Looks up a single row by numeric id in a table service given as the first argument, falling back
 * from the context's server to the persisted server. When the service's lookup mode carries the
 * CACHE_ONLY flag, the unfiltered table cache is read instead of the service itself. A non-service
 * argument or a failing lookup is logged and produces null.
 */
using System.Threading.Tasks;

using ALVITIA.Standard;
using ALVITIA.DatabaseSchema;
using static ALVITIA.Expressions.ExpressionInterpreter;

namespace ALVITIA.Expressions
{
	/// <summary>
	/// Implements the GETBYID expression operator.
	/// </summary>
	public sealed class GetByIdExpression : BaseExpression
	{
		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="operator">Operator.</param>
		/// <param name="source">Source.</param>
		public GetByIdExpression(string @operator, ExpressionSource source) : base(@operator, source) { }

		protected override async Task<object> _executeAsync(Interpreter interpreter)
		{
			var context = interpreter.Context;
			var expression = interpreter.Expression;

			var service = await interpreter.evaluate_param_async(0);
			var svc = service as INonGenericBaseTableService;
			if (svc != null)
			{
				var id = (RowIdentifier)ExpressionHelper.ToLong(await interpreter.evaluate_param_async(1));
				try
				{
					// Both branches make the same two-step attempt: a row found under
					// context.ServerId wins, and PERSISTED is tried only when that gives null.
					var ret = (svc.LookupMode.HasFlag(LookupMode.CACHE_ONLY)) ? svc.GetTableCacheUnfiltered().GetById(context.ServerId, id) ?? svc.GetTableCacheUnfiltered().GetById(ServerIdentifier.PERSISTED, id) : svc.GetById(context.ServerId, id) ?? svc.GetById(ServerIdentifier.PERSISTED, id);
					// The message is passed as a delegate, so the string is built only if AddLog
					// invokes it.
					context.AddLog(LogLevel.DEBUG, SpamControl.FREQUENT, () => $"GETBYID evaluation: \nservice: {service} \nid: {id}\nret: {ret}");
					return ret;
				}
				catch (System.Exception e)
				{
					context.AddLog(LogLevel.ERROR, SpamControl.ALWAYS, $"Error during GETBYID evaluation: \nservice: {service} \nid: {id}\nexception: \n{e}");
				}
			}
			else
				context.AddLog(LogLevel.ERROR, SpamControl.ALWAYS, $"First parameter of GETBYID ({service}) is not a service but a {service?.GetType().Name ?? "null"}.");

			return null;
		}
	}
}
