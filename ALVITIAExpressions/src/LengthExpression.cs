/*
 * Evaluates the single parameter, converts it to a string with ExpressionHelper.ToString and
 * returns the number of characters in that string.
 */
using System;
using System.Threading.Tasks;
using static ALVITIA.Expressions.ExpressionInterpreter;
using static ALVITIA.Expressions.ExpressionCompiler;

namespace ALVITIA.Expressions {

    public sealed class LengthExpression : BaseExpression {

        public LengthExpression(string @operator, ExpressionSource source) : base(@operator, source) { }

        #region implementation
        protected override async Task<object> _executeAsync(Interpreter interpreter) => ExpressionHelper.ToString(await interpreter.evaluate_param_async(0)).Length;

        #endregion
    }

}
