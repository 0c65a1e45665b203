/*
 * Implements a three-parameter conditional. Parameter 0 is the condition, parameter 1 the result
 * when the condition holds, and parameter 2 the result otherwise. Interpretation evaluates the
 * condition and then only the chosen branch. SQL compilation compiles all three parameters and
 * wraps them in a CASE WHEN.
 */
using ALVITIA;
using ALVITIA.Ast;
using ALVITIA.Crypto;
using ALVITIA.Expressions;
using ALVITIA.Scripting;
using Newtonsoft.Json;
using System.Collections.Immutable;
using System.Dynamic;
using System.Threading.Tasks;

namespace ALVITIA.Expressions
{
    public sealed class IfElseExpression : BaseExpression
    {
        public IfElseExpression(string @operator, ExpressionSource source) : base(@operator, source)
        {
        }

        protected override async Task<object?> _executeAsync(ExpressionInterpreter.Interpreter interpreter)
        {
            var context = interpreter.Context!;
            var expression = interpreter.Expression!;

            object? condition = await interpreter.evaluate_param_async(0);
            // Only one branch is evaluated, so the other branch's evaluation, including any side
            // effects, never runs.
            if (ExpressionHelper.ToBool(condition))
                return await interpreter.evaluate_param_async(1);
            else
                return await interpreter.evaluate_param_async(2);
        }

        protected override async Task<string> _compileSqlAsync(ExpressionCompiler.SqlCompiler compiler)
        {
            var context = compiler.Context!;
            var expression = compiler.Expression!;

            // Each part that compiles to null or empty text is replaced by the SQL literal null.
            // For example, an empty false branch yields (CASE WHEN c THEN t ELSE null END).
            string sCondition = ExpressionHelper.ToString(await compiler.evaluate_param_async(0))?.NullIfEmpty() ?? "null";
            string sTrueResult = ExpressionHelper.ToString(await compiler.evaluate_param_async(1))?.NullIfEmpty() ?? "null";
            string sFalseResult = ExpressionHelper.ToString(await compiler.evaluate_param_async(2))?.NullIfEmpty() ?? "null";

            return $"(CASE WHEN {sCondition} THEN {sTrueResult} ELSE {sFalseResult} END)";
        }
    }
}
