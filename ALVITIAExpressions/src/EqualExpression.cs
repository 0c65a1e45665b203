/*
 * Tests two parameters for equality. The interpreter compares their text forms. The SQL compiler
 * picks an SQL condition depending on which compiled operands IsStringNull rejects.
 */
using System;
using System.Threading.Tasks;

using static ALVITIA.Expressions.ExpressionCompiler;

using static ALVITIA.Expressions.ExpressionInterpreter;

namespace ALVITIA.Expressions
{
    public sealed class EqualExpression : BaseExpression
    {
        public EqualExpression(string @operator, ExpressionSource source)
            : base(@operator, source)
        { }

        protected override async Task<object> _executeAsync(Interpreter interpreter)
        {
            IExpressionContext context = interpreter.Context;
            IExpression expression = interpreter.Expression;
            string firstparam_str = ExpressionHelper.ToString(await interpreter.evaluate_param_async(0));
            string secondparam_str = ExpressionHelper.ToString(await interpreter.evaluate_param_async(1));
            // Uses string ==, so values of different types are equal when their
            // ExpressionHelper.ToString texts match, and the comparison is case-sensitive.
            return (firstparam_str == secondparam_str);
        }

        protected override async Task<string> _compileSqlAsync(SqlCompiler compiler)
        {
            IExpressionContext context = compiler.Context;
            IExpression expression = compiler.Expression;
            string firstparamstr = ExpressionHelper.ToString(await compiler.evaluate_param_async(0));
            string secondparamstr = ExpressionHelper.ToString(await compiler.evaluate_param_async(1));
            // With both operands present it emits a plain = comparison. With only one present, it
            // tests that one for NULL or 0. With neither, it emits 1.
            if (!firstparamstr.IsStringNull() && !secondparamstr.IsStringNull())
                return "(" + firstparamstr + " = " + secondparamstr + ")";
            else if (!firstparamstr.IsStringNull())
                return "((" + firstparamstr + ") IS NULL OR (" + firstparamstr + ") = 0)";
            else if (!secondparamstr.IsStringNull())
                return "((" + secondparamstr + ") IS NULL OR (" + secondparamstr + ") = 0)";
            else return "1";
        }
    }
}
