/*
 * Evaluates its single parameter and wraps the runtime type of the result in a reflection type
 * object.
 */
namespace ALVITIA.Expressions
{
	using System.Threading.Tasks;
	using ALVITIA.Expressions.AutoCompletition;
	using ALVITIA.Expressions.Reflection;
	using ALVITIA.Expressions.Legacy;
	using static ALVITIA.Expressions.ExpressionCompiler;
	using static ALVITIA.Expressions.ExpressionInterpreter;
	using System;

	/// <summary>
	/// Gets the type of the given object.
	/// </summary>
	public sealed class GetTypeExpression : BaseExpression
	{
		public GetTypeExpression (string @operator, ExpressionSource source) : base (@operator, source)
		{
		}
		protected override async Task<object> _executeAsync(Interpreter interpreter)
		{
			IExpressionContext context = interpreter.Context;
			IExpression expression = interpreter.Expression;
			object obj = await interpreter.evaluate_param_async(0);
			// A null value has no type, so in that case null is passed to
			// ExpressionReflectionType.Get.
			return ExpressionReflectionType.Get(obj?.GetType());
		}
	}
}
