/*
 * Checks whether the first parameter's text ends with the second's. Interpretation compares
 * case-insensitively under the invariant culture. SQL compilation emits a LIKE pattern with a
 * leading wildcard.
 */
using System;
using System.Threading.Tasks;

using static ALVITIA.Expressions.ExpressionCompiler;

using static ALVITIA.Expressions.ExpressionInterpreter;

namespace ALVITIA.Expressions
{
    public sealed class EndswithExpression : BaseExpression
    {
        public EndswithExpression(string @operator, ExpressionSource source)
            : base(@operator, source)
        { }

        protected override async Task<object> _executeAsync(Interpreter interpreter)
        {
            IExpressionContext context = interpreter.Context;
            IExpression expression = interpreter.Expression;
            string firstparam_str = ExpressionHelper.ToString(await interpreter.evaluate_param_async(0));
            string secondparam_str = ExpressionHelper.ToString(await interpreter.evaluate_param_async(1));
            // An empty second parameter always matches, since every string ends with the empty
            // string. Example: Report.PDF and .pdf give true.
            return firstparam_str.EndsWith(secondparam_str, StringComparison.InvariantCultureIgnoreCase);
        }

        protected override async Task<string> _compileSqlAsync(SqlCompiler compiler)
        {
            IExpressionContext context = compiler.Context;
            IExpression expression = compiler.Expression;
            string firstparam_str = ExpressionHelper.ToString(await compiler.evaluate_param_async(0));
            string secondparam_str = ExpressionHelper.ToString(await compiler.evaluate_param_async(1));
            // Produces first LIKE "%" || second, so the second operand must sit at the end of the
            // first.
            return "(" + firstparam_str + " LIKE \"%\" || " + secondparam_str + ")";
        }
    }
}
