/*
 * Joins all parameters from index 0 on into one string when interpreted, and into an SQL || chain
 * when compiled.
 */
using System;
using System.Threading.Tasks;

using static ALVITIA.Expressions.ExpressionCompiler;

using static ALVITIA.Expressions.ExpressionInterpreter;

namespace ALVITIA.Expressions
{
    public sealed class ConcatExpression : BaseExpression
    {
        public ConcatExpression(string @operator, ExpressionSource source)
            : base(@operator, source)
        { }

        protected override async Task<object> _executeAsync(Interpreter interpreter)
        {
            IExpressionContext context = interpreter.Context;
            IExpression expression = interpreter.Expression;
            // Each operand is converted with ExpressionHelper.ToString before joining, so numbers
            // and other values are concatenated as their text.
            return await interpreter.link_all_params_async(0, (a, b) => ExpressionHelper.ToString(a) + ExpressionHelper.ToString(b));
        }

        protected override async Task<string> _compileSqlAsync(SqlCompiler compiler)
        {
            IExpressionContext context = compiler.Context;
            IExpression expression = compiler.Expression;
            // Wrapped in parentheses so the chain stays one operand; two compiled parameters a and
            // b give (a || b).
            return "(" + await compiler.link_all_params_async(0, (a, b) => ExpressionHelper.ToString(a) + " || " + ExpressionHelper.ToString(b)) + ")";
        }
    }
}
