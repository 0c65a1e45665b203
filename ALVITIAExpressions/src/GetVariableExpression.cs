/*
 * When interpreted, reads a named variable from the context. When compiled to SQL, it inlines the
 * variable's value, emits the bare name, or emits the literal null, depending on the target
 * beneath the current one.
 */
namespace ALVITIA.Expressions
{
	using System.Threading.Tasks;
	using ALVITIA.Expressions.AutoCompletition;
	using static ALVITIA.Expressions.ExpressionCompiler;
	using static ALVITIA.Expressions.ExpressionInterpreter;
#pragma warning disable 612, 618
	using ALVITIA.Expressions.Legacy;
#pragma warning restore 612, 618

	/// <summary>
	/// Evaluates to the current value of the given variable name.
	/// </summary>
	public sealed class GetVariableExpression : BaseExpression
	{
		public GetVariableExpression (string @operator, ExpressionSource source) : base (@operator, source)
		{

		}

		/// <summary>
		/// Reads parameter 0 without evaluating it, defaulting to an empty string, and casts its
		/// text to an Identifier.
		/// </summary>
		public Identifier GetVariableNameDirect()
		{
			return (Identifier)ExpressionHelper.ToString (GetParamValue (0, ""));
		}

		protected override async Task<object> _executeAsync(Interpreter interpreter)
		{
			IExpressionContext context = interpreter.Context;
			IExpression expression = interpreter.Expression;

			object name = await interpreter.evaluate_param_async(0);
			// An unknown name yields the default null.
			object val = context.GetVariable ((Identifier)ExpressionHelper.ToString (name), null);
			return val;
		}

		protected override async Task<string> _compileSqlAsync(SqlCompiler compiler)
		{
			IExpressionContext context = compiler.Context;
			IExpression expression = compiler.Expression;

			// prepare parameters
			ExpressionTargetLanguage previous_target = context.PeekPreviousTarget ();
			// Under an evaluation target the name is evaluated there. If the variable exists, its
			// value is inlined as an escaped double-quoted string; if not, the next branch emits
			// the name itself.
			if (previous_target == ExpressionTargetLanguage.EVALUATION) {
				context.PushTarget (previous_target);
				string name;
				try {
					name = ExpressionHelper.ToString (await compiler.evaluate_param_async (0));
				} finally {
					context.PopTarget ();
				}
				if (context.TryGetVariable ((Identifier)name, out object val)) {
					return ExpressionHelper.EscapeWithDoubleQuote (ExpressionHelper.ToString (val));
				}
			}
			if (previous_target != ExpressionTargetLanguage.SQL) {
				context.PushTarget (previous_target);
				string name;
				try {
					// Surrounding double quotes are stripped, so a name that evaluates to a quoted
					// col is emitted as col.
					name = ExpressionHelper.ToString (await compiler.evaluate_param_async (0)).Trim (new char[]{ '"' });
				} finally {
					context.PopTarget ();
				}
				return name;
			}
			// Beneath an SQL target nothing is resolved, and the SQL literal null is returned.
			return "null";
		}
	}
}
