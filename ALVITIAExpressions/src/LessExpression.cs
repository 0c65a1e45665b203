/*
 * Implements the strict less-than comparison for the interpreter, which compares numerically, and
 * for the SQL compiler, which emits a parenthesised comparison.
 */
using System;
using System.Threading.Tasks;
using static ALVITIA.Expressions.ExpressionInterpreter;
using static ALVITIA.Expressions.ExpressionCompiler;

namespace ALVITIA.Expressions {

    public sealed class LessExpression : BaseExpression {

        public LessExpression(string @operator, ExpressionSource source) : base(@operator, source) {
        }

        #region implementation
        protected override async Task<object> _executeAsync(Interpreter interpreter) {
            var context = interpreter.Context;
            IExpression expression = interpreter.Expression;
            double left = ExpressionHelper.ToDouble(await interpreter.evaluate_param_async(0));
            double right = ExpressionHelper.ToDouble(await interpreter.evaluate_param_async(1));
            return left < right;
        }

        protected override async Task<string> _compileSqlAsync(SqlCompiler compiler) {
            var context = compiler.Context;
            IExpression expression = compiler.Expression;
            // Operands are compiled to SQL fragments first, and the operator text is taken from
            // the expression as written.
            string left = ExpressionHelper.ToString(await compiler.evaluate_param_async(0));
            string op = expression.Operator;
            string right = ExpressionHelper.ToString(await compiler.evaluate_param_async(1));
            // The parentheses keep nested comparisons grouped; operands a and b with operator <
            // become "(a < b)".
            return $"({left} {op} {right})";
        }

        #endregion
    }

}
