/*
 * Adds an expression's parameters, either numerically at run time or as SQL text, by passing a
 * two-operand lambda to link_all_params_async.
 */
using ALVITIA.Expressions;
using System;
using System.Threading.Tasks;

namespace ALVITIA.Expressions
{
    public sealed class AddExpression : BaseExpression
    {
        public AddExpression(string @operator, ExpressionSource source)
            : base(@operator, source)
        {

        }

        protected override async Task<object> _executeAsync(ExpressionInterpreter.Interpreter interpreter)
        {
            var context = interpreter.Context;
            var expression = interpreter.Expression;
            return await interpreter.link_all_params_async(0, (a, b) => ExpressionHelper.ToDouble(a) + ExpressionHelper.ToDouble(b));
        }

        protected override async Task<string> _compileSqlAsync(ExpressionCompiler.SqlCompiler compiler)
        {
            var context = compiler.Context;
            var expression = compiler.Expression;
            var q = await compiler.link_all_params_async(0, (a, b) => ExpressionHelper.ToString(a) + " " + expression.Operator + " " + ExpressionHelper.ToString(b));
            // Parentheses keep the terms grouped inside larger SQL: operands a, b with operator +
            // give (a + b).
            return "(" + q + ")";
        }
    }
}
