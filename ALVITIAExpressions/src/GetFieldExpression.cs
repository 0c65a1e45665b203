/*
 * Reads a named property from an object at runtime, and during SQL compilation turns access on the
 * query variable into a column name. Interpretation tries each spelling from
 * GetPropertyNamePossibilities in order and returns the first value found. SQL compilation depends
 * on GETBYRAW having pushed the table service and set the query variable name.
 */
using System;
using System.Collections.Immutable;
using System.Linq;
using System.Threading.Tasks;

using ALVITIA.Standard;
using ALVITIA.DatabaseSchema;
using static ALVITIA.Expressions.ExpressionInterpreter;
using static ALVITIA.Expressions.ExpressionCompiler;

namespace ALVITIA.Expressions
{
	/// <summary>
	/// Implements the GETFIELD expression operator.
	/// </summary>
	public sealed class GetFieldExpression : BaseExpression
	{
		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="operator">Operator.</param>
		/// <param name="source">Source.</param>
		public GetFieldExpression(string @operator, ExpressionSource source) : base(@operator, source) { }

		protected override async Task<object> _executeAsync(Interpreter interpreter)
		{
			var context = interpreter.Context;
			var expression = interpreter.Expression;

			var obj = await interpreter.evaluate_param_async(0);

			var name = ExpressionHelper.ToString(await interpreter.evaluate_param_async(1));
			// The null-conditional forms "?." and "?->" return null for a null object; the other
			// forms continue to the property search even when the object is null.
			if (Operator.IsAny("?.", "?->") && obj == null)
				return null;

			var nameCandidates = ExpressionHelper.GetPropertyNamePossibilities(obj, name);

			foreach (var n in nameCandidates)
				if (ExpressionHelper.TryGetPropertyValue(obj, n, out var o))
					return o;

			context.AddLog(LogLevel.ERROR, SpamControl.ALWAYS, $"Could not find a property called {nameCandidates.Distinct().Select(p => $"'{p}'").Join(" or ")} on object '{obj}' of type '{obj?.GetType().Name}': {Environment.StackTrace}");
			return null;
		}

		protected override async Task<string> _compileSqlAsync(SqlCompiler compiler)
		{
			var context = compiler.Context;
			var expression = compiler.Expression;

			var sqlTarget = context.PeekPreviousTarget();

			if (compiler.get_raw_param(0) is GetVariableExpression gve && gve.GetVariableNameDirect().IsAny((Identifier)"q", (Identifier)context.GetSqlQueryVariableName()))
			{
				// A name that arrives wrapped in double quotes, such as "Name", is trimmed to Name
				// before it goes to the pushed service's TransformColumnNameForSql; if no service
				// is pushed, the bare name is returned.
				var fieldName = ExpressionHelper.ToString(await compiler.evaluate_param_async(1)).Trim('"');

				var currentTargetService = context.PeekSqlService();
				if (currentTargetService != null)
					return currentTargetService.TransformColumnNameForSql(fieldName);
				return fieldName;
			}
			else if (sqlTarget != ExpressionTargetLanguage.CSharp)
			{
				// Any other object has its name compiled under the target that preceded SQL, which
				// is popped again in finally even on failure; when that target is C#, the literal
				// text null is returned instead.
				context.PushTarget(sqlTarget);
				string ress;
				try
				{
					ress = ExpressionHelper.ToString(await compiler.evaluate_param_async(1));
				}
				finally
				{
					context.PopTarget();
				}
				return ress;
			}
			return "null";
		}
	}
}
