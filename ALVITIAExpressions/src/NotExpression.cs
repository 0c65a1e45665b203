/*
 * Logical negation: interpreted as the negated boolean of its single parameter, compiled to SQL as
 * NOT around the compiled parameter.
 */
using System;
using static ALVITIA.Expressions.ExpressionCompiler;
using static ALVITIA.Expressions.ExpressionInterpreter;
using ALVITIA.Expressions.Reflection;
using System.Threading.Tasks;
using ALVITIA.Standard;

namespace ALVITIA.Expressions
{
	public sealed class NotExpression : BaseExpression
	{
		public NotExpression (String @operator, ExpressionSource source)
			: base (@operator, source)
		{
		}

		async protected override Task<Object> _executeAsync (Interpreter interpreter)
		{
			var context = interpreter.Context;
			var expression = interpreter.Expression;
			
			// The parameter goes through ToBool first, so non-boolean values are negated according
			// to that conversion.
			Boolean value = ExpressionHelper.ToBool(await interpreter.evaluate_param_async(0));
			return !value;
		}

		async protected override Task<String> _compileSqlAsync (SqlCompiler compiler)
		{
			var context = compiler.Context;
			var expression = compiler.Expression;
			object expr = await compiler.evaluate_param_async(0);
			// The extra parentheses keep the operand grouped, so operators inside it cannot bind
			// across the NOT.
			return "(NOT (" + ExpressionHelper.ToString(expr) + "))";
		}
	}
}
