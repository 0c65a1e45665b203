/*
 * When interpreted, evaluates to the text of its first parameter; when compiled to SQL, yields the
 * literal null.
 */
using System;
using System.Threading.Tasks;

using static ALVITIA.Expressions.ExpressionCompiler;

using static ALVITIA.Expressions.ExpressionInterpreter;

namespace ALVITIA.Expressions
{
    public sealed class CommentExpression : BaseExpression
    {
        public CommentExpression(string @operator, ExpressionSource source)
            : base(@operator, source)
        { }

        protected override async Task<object> _executeAsync(Interpreter interpreter)
        {
            IExpressionContext context = interpreter.Context;
            IExpression expression = interpreter.Expression;
            return ExpressionHelper.ToString(await interpreter.evaluate_param_async(0));
        }

        protected override async Task<string> _compileSqlAsync(SqlCompiler compiler)
        {
            IExpressionContext context = compiler.Context;
            IExpression expression = compiler.Expression;

            // Both parameters are still compiled, but their SQL is discarded and only null is
            // emitted.
            await compiler.evaluate_param_async(0);
            await compiler.evaluate_param_async(1);

            return "null";
        }
    }
}
