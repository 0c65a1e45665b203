/*
 * Looks up a service on the context from two evaluated parameters, a provider name and a service
 * name, and returns whatever the lookup gives.
 */
namespace ALVITIA.Expressions
{
	using System.Threading.Tasks;
	using ALVITIA.Expressions.AutoCompletition;
	using ALVITIA.Expressions.Legacy;
	using static ALVITIA.Expressions.ExpressionCompiler;
	using static ALVITIA.Expressions.ExpressionInterpreter;
	using ALVITIA.Logging;

	/// <summary>
	/// Gets a service from the IDK.Wrapper.IServiceWrapper by service provider and service name.
	/// </summary>
	public sealed class GetServiceExpression : BaseExpression
	{
		public GetServiceExpression (string @operator, ExpressionSource source) : base (@operator, source)
		{
		}

		protected override async Task<object> _executeAsync(Interpreter interpreter)
		{
			IExpressionContext context = interpreter.Context;
			IExpression expression = interpreter.Expression;

			string service_provider = ExpressionHelper.ToString(await interpreter.evaluate_param_async(0));
			// Underscores are removed from the service name before the lookup, so "user_roles" is
			// looked up as "userroles".
			string service_name = ExpressionHelper.ToString(await interpreter.evaluate_param_async(1)).Replace("_", "");
			// The context is also passed along as the lookup's first argument.
			object service = context.GetService (context, service_provider, service_name);
			return service;
		}
	}
}
