/*
 * Checks whether the second parameter's text occurs within the first's. The interpreter compares
 * case-insensitively under the invariant culture. The SQL compiler emits a LIKE pattern with
 * wildcards on both sides.
 */
using System;
using System.Threading.Tasks;

using static ALVITIA.Expressions.ExpressionCompiler;

using static ALVITIA.Expressions.ExpressionInterpreter;

namespace ALVITIA.Expressions
{
    public sealed class ContainsExpression : BaseExpression
    {
        public ContainsExpression(string @operator, ExpressionSource source)
            : base(@operator, source)
        { }

        protected override async Task<object> _executeAsync(Interpreter interpreter)
        {
            IExpressionContext context = interpreter.Context;
            IExpression expression = interpreter.Expression;
            string firstparam_str = ExpressionHelper.ToString(await interpreter.evaluate_param_async(0));
            string secondparam_str = ExpressionHelper.ToString(await interpreter.evaluate_param_async(1));
            // IndexOf returns 0 for an empty search string, so an empty second parameter yields
            // true. Example: Hello and ELL give index 1, so true.
            return firstparam_str.IndexOf(secondparam_str, StringComparison.InvariantCultureIgnoreCase) != -1;
        }

        protected override async Task<string> _compileSqlAsync(SqlCompiler compiler)
        {
            IExpressionContext context = compiler.Context;
            IExpression expression = compiler.Expression;
            string firstparam_str = ExpressionHelper.ToString(await compiler.evaluate_param_async(0));
            string secondparam_str = ExpressionHelper.ToString(await compiler.evaluate_param_async(1));
            // Builds first LIKE "%" || second || "%", so the second operand is matched anywhere in
            // the first.
            return "(" + firstparam_str + " LIKE \"%\" || " + secondparam_str + " || \"%\")";
        }
    }
}
