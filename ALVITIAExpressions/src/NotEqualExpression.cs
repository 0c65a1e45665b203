/*
 * Inequality operator with two outputs. When interpreted, it compares the text forms of both
 * parameters. When compiled to SQL, it emits a "<>" test, or a non-null-and-nonzero test when one
 * side compiles to null.
 */
using System;
using static ALVITIA.Expressions.ExpressionCompiler;
using static ALVITIA.Expressions.ExpressionInterpreter;
using ALVITIA.Expressions.Reflection;
using System.Threading.Tasks;
using ALVITIA.Standard;

namespace ALVITIA.Expressions
{
	public sealed class NotEqualExpression : BaseExpression
	{
		public NotEqualExpression (String @operator, ExpressionSource source)
			: base (@operator, source)
		{
		}

		async protected override Task<Object> _executeAsync (Interpreter interpreter)
		{
			var context = interpreter.Context;
			var expression = interpreter.Expression;
			String value_a = ExpressionHelper.ToString(await interpreter.evaluate_param_async(0));
			String value_b = ExpressionHelper.ToString(await interpreter.evaluate_param_async(1));

			// Both sides were turned into strings, so the text forms are compared, ordinally and
			// case-sensitively, with no numeric or type-aware comparison.
			return value_a != value_b;
		}

		async protected override Task<String> _compileSqlAsync (SqlCompiler compiler)
		{
			var context = compiler.Context;
			var expression = compiler.Expression;
			String expr_a = ExpressionHelper.ToString(await compiler.evaluate_param_async(0));
			String expr_b = ExpressionHelper.ToString(await compiler.evaluate_param_async(1));

			if (!ExpressionHelper.IsStringNull(expr_a) && !ExpressionHelper.IsStringNull(expr_b))
				return "(" + expr_a + " <> " + expr_b + ")";
			// With only one usable side, "x <> NULL" is compiled as a truth test on that side: not
			// NULL and not 0.
			if (!ExpressionHelper.IsStringNull(expr_a))
				return "((" + expr_a + ") IS NOT NULL AND (" + expr_a + ") <> 0)";
			if (!ExpressionHelper.IsStringNull(expr_b))
				return "((" + expr_b + ") IS NOT NULL AND (" + expr_b + ") <> 0)";
			// When both sides are null, the constant 0 stands for false in SQL.
			return "0";
		}
	}
}
