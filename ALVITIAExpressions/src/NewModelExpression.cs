/*
 * Creates a new model from a table service for a chosen server. The first parameter must be a
 * service. The second gives a server id. When that id is NONE, it falls back to the context's
 * server, then to the first server not in the "account" project, then to any first server.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using static ALVITIA.Expressions.ExpressionInterpreter;
using ALVITIA.DatabaseSchema;
using ALVITIA.Standard;

namespace ALVITIA.Expressions
{
	public sealed class NewModelExpression : BaseExpression
	{
		public NewModelExpression(string @operator, ExpressionSource source)
			: base(@operator, source)
		{
		}
		
		async protected override Task<Object> _executeAsync (Interpreter interpreter)
		{
			var context = interpreter.Context;
			var expression = interpreter.Expression;
			var raw_service = await interpreter.evaluate_param_async(0);
			// The parameter is read as a long but narrowed to a byte below. In the default
			// unchecked context only the low eight bits survive, so 257 becomes server 1.
			var raw_server = ExpressionHelper.ToLong(await interpreter.evaluate_param_async(1));
			
			var service = raw_service as INonGenericBaseTableService;
			if (service != null) {
				var server = (ServerIdentifier)(Byte)raw_server;
				if (server == ServerIdentifier.NONE)
					server = context.ServerId;
				// The fallbacks only run while no server is known. Servers outside the "account"
				// project come first, and any server is the last resort.
				if (server == ServerIdentifier.NONE)
					server = context.Wrapper.Get<ServerService>().GetAll()
						.Where(s => s.ProjectName != "account")
						.Select(s => s.ServerId).FirstOrDefault();
				if (server == ServerIdentifier.NONE)
					server = context.Wrapper.Get<ServerService>().GetAll()
						.Select(s => s.ServerId).FirstOrDefault();
				// Server can still be NONE here if the service lists no servers.
				return service.CreateModel(server);
			} else {
				context.AddLog(LogLevel.ERROR, 0, $"First parameter of NEWMODEL ({raw_service}) is not a service but a {raw_service?.GetType().Name ?? "null"}.");
				return null;
			}
		}
	}
}
