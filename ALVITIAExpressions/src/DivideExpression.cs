/*
 * When interpreted, divides the parameters from index 0 on, pairwise as double values. When
 * compiled, joins their SQL with the operator's own text.
 */
using System;
using System.Threading.Tasks;

using static ALVITIA.Expressions.ExpressionCompiler;

using static ALVITIA.Expressions.ExpressionInterpreter;

namespace ALVITIA.Expressions
{
    public sealed class DivideExpression : BaseExpression
    {
        public DivideExpression(string @operator, ExpressionSource source)
            : base(@operator, source)
        { }

        protected override async Task<object> _executeAsync(Interpreter interpreter)
        {
            IExpressionContext context = interpreter.Context;
            IExpression expression = interpreter.Expression;
            // Uses double division, so 10 and 4 give 2.5, and dividing by zero gives infinity or
            // NaN instead of throwing.
            return await interpreter.link_all_params_async(0, (a, b) => ExpressionHelper.ToDouble(a) / ExpressionHelper.ToDouble(b));
        }

        protected override async Task<string> _compileSqlAsync(SqlCompiler compiler)
        {
            IExpressionContext context = compiler.Context;
            IExpression expression = compiler.Expression;
            // The operator name itself is placed between the operands in the SQL, so a and b
            // compile to (a OP b) with OP being that name.
            return "(" + await compiler.link_all_params_async(0, (a, b) => ExpressionHelper.ToString(a) + " " + expression.Operator + " " + ExpressionHelper.ToString(b)) + ")";
        }
    }
}
