/*
 * Turns an expression tree into text in one of two forms. The parsable form is built recursively
 * as "operator (" followed by one parameter per line and a closing ")", with nested expressions
 * re-indented inside their parent. The SQL order-by form is produced by wrapping the expression in
 * a SqlCompiler and handing it to expression.CompileSqlAsync, which calls back into that object
 * for its parameters. Both public entry points return an empty string once indent exceeds 100.
 * Every internal step first pushes a target language onto the context when the current target is
 * DEFAULT, and nothing here pops it again.
 */
using System;
using System.Linq;
using System.Diagnostics.CodeAnalysis;
using ALVITIA.Expressions;
using System.Text;

namespace ALVITIA.Expressions
{
	public static class ExpressionCompiler
	{
		/// <summary>
		/// Transforms the expression to code in parsable format that can be reconstructed.
		/// </summary>
		/// <param name="context"></param>
		/// <param name="expression"></param>
		/// <param name="indent"></param>
		/// <returns></returns>
		public static object CompileExpressionParsable(this IExpressionContext context, IExpression expression, int indent) {
			// The limit is checked only at this entry point: indent 100 still compiles, while 101
			// or more gives "".
			if(indent > 100) {
				// for avoiding stack overflow error
				return "";
			}
			// expression is statically an IExpression, so this call binds to the IExpression
			// overload of _toParsableCode, not the object overload.
			return context._toParsableCode(expression, indent);
		}

		/// <summary>
		/// Transforms the expression to SQL's order by code string.
		/// </summary>
		/// <param name="context"></param>
		/// <param name="expression"></param>
		/// <param name="indent"></param>
		/// <returns></returns>
		public static async System.Threading.Tasks.Task<object> CompileExpressionSqlAsync(this IExpressionContext context, IExpression expression, int indent) {
			// Here indent serves only as this limit; it is not passed on to the SQL step.
			if(indent > 100) {
				// for avoiding stack overflow error
				return "";
			}
			return await context._toSqlCodeAsync(expression);
		}

		/// <summary>
		/// An interface to the current Expression that is being compiled to a SQL's order by code.
		/// </summary>
		public sealed class SqlCompiler
		{
			/// <summary>
			/// A SqlCompiler is what expression.CompileSqlAsync receives, so an expression's SQL
			/// code reaches its own parameters and the context through these two fields.
			/// </summary>
			public readonly IExpressionContext Context;
			public readonly IExpression Expression;

			public SqlCompiler(IExpressionContext context, IExpression expression) {
				this.Context = context;
				this.Expression = expression;
			}

			public object? get_raw_param(int index) {
				var default_value = string.Empty;
				// Reads the parameter as stored, with no processing, and passes an empty string as
				// the default.
				return this.Expression.GetParamValue(index, default_value);
			}


			public async System.Threading.Tasks.Task<object> evaluate_param_async(int index) {
				var default_value = string.Empty;
				// Unlike get_raw_param, this processes the parameter against Context; at Debug
				// level 3 or higher the result is also logged together with the expression as
				// JSON.
				var temp = await this.Expression.GetParamProcessedAsync(this.Context, index, default_value);

				if(this.Context.Debug >= 3) {
					Log.Debug($"eval param {index} of rule to {temp} (rule: {this.Expression.ToJson(indent: true)}");
				}

				return temp;
			}

			/// <summary>
			/// Folds the processed parameters left to right, in the order GetParamIndices returns
			/// them. The first value replaces default_value rather than being combined with it, so
			/// default_value is returned only when there are no parameters. With values 1, 2, 3 and
			/// an adding func_operation, ret becomes 1, then 3, then 6.
			/// </summary>
			public async System.Threading.Tasks.Task<object> link_all_params_async(object default_value, Func<object, object, object> func_operation) {
				var ret = default_value;
				var is_default_value = true;

				foreach(var index in this.Expression.GetParamIndices()) {
					var temp = await this.evaluate_param_async(index);
					if(is_default_value) {
						ret = temp;
					} else {
						ret = func_operation.Invoke(ret, temp);
					}
					is_default_value = false;
				}
				return ret;
			}
		}
		#region internal
		/// <summary>
		/// Dispatches on the runtime type: null becomes the bare word null, expressions and strings
		/// go to their own overloads, and anything else goes through the string path.
		/// </summary>
		private static string _toParsableCode(this IExpressionContext context, [AllowNull] object expression, int indent) {
			if(context.PeekTarget() == ExpressionTargetLanguage.DEFAULT) {
				context.PushTarget(ExpressionTargetLanguage.PARSABLE);
			}

			if(expression is null) {
				return "null";
			}

			if(expression is IExpression sub_expression) {
				return context._toParsableCode(sub_expression, indent);
			}

			if(expression is string text) {
				return context._toParsableCode(text, indent);
			}

			// Other values are first converted with ExpressionHelper.ToString and are then quoted
			// like any string.
			return context._toParsableCode(ExpressionHelper.ToString(expression)!, indent);
		}

		private static string _toParsableCode(this IExpressionContext context, string expression, int indent) {
			if(context.PeekTarget() == ExpressionTargetLanguage.DEFAULT) {
				context.PushTarget(ExpressionTargetLanguage.PARSABLE);
			}
			return ExpressionHelper.EscapeWithDoubleQuote(expression);
		}
		/// <summary>
		/// Gets a string representing an expression "operator (p1, p2, p3, ...)".
		/// </summary>
		/// <param name="expression"></param>
		/// <returns></returns>
		private static string _toParsableCode(this IExpressionContext context, IExpression expression, int indent) {
			if(context.PeekTarget() == ExpressionTargetLanguage.DEFAULT) {
				context.PushTarget(ExpressionTargetLanguage.PARSABLE);
			}

			var sb = new StringBuilder();
			sb.Append(ExpressionHelper.GetIndent(indent));
			sb.Append(expression.Operator);
			sb.Append(" (\n");

			var param = expression.GetParamIndices();

			// Indices are walked from the smallest to the largest and gaps are skipped. With
			// indices {0, 2}, index 1 writes nothing, index 0 gets a trailing comma, and index 2,
			// being the maximum, gets none.
			if(param.Length > 0) {
				var min = param.Min();
				var max = param.Max();
				for(int i = min; i <= max; i++) {
					if(param.Contains(i)) {
						var item = expression.GetParamValue(i, null);
						sb.Append(ExpressionHelper.GetIndent(indent + 1));

						if(item is IExpression sub_expression) {
							// A nested expression is rendered at indent 0, trimmed, and its inner
							// line breaks are re-indented one level deeper than this expression,
							// so depth shows in the output without indent being passed down.
							sb.Append(context._toParsableCode(sub_expression, 0).Trim().Replace("\n", "\n" + ExpressionHelper.GetIndent(indent + 1)));
						} else {
							// A non-expression value is quoted by the object overload and then
							// passed through FormatLiteral before being re-indented in the same
							// way.
							sb.Append(ExpressionHelper.FormatLiteral(context._toParsableCode(item, 0)).Replace("\n", "\n" + ExpressionHelper.GetIndent(indent + 1)));
						}
						if(i < max) {
							sb.Append(",");
						}
						sb.Append("\n");
					}
				}
			}

			sb.Append(ExpressionHelper.GetIndent(indent));
			sb.Append(")\n");
			return sb.ToString();
		}

		private static async System.Threading.Tasks.Task<string> _toSqlCodeAsync(this IExpressionContext context, IExpression expression) {
			if(context.PeekTarget() == ExpressionTargetLanguage.DEFAULT) {
				context.PushTarget(ExpressionTargetLanguage.SQL);
			}

			// The expression writes its own SQL through this wrapper, which gives it access to its
			// raw and processed parameters.
			var sql_compiler = new SqlCompiler(context, expression);

			var temp = await expression.CompileSqlAsync(sql_compiler);

			return temp;
		}
		#endregion
	}
}
