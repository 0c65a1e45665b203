using System;
using System.Threading.Tasks;
using ExpressionConverter;
using static ALVITIA.Expressions.ExpressionInterpreter;
using static ALVITIA.Expressions.ExpressionCompiler;
using ALVITIA.Data;

namespace ALVITIA.Expressions
{
    /// <summary>
    /// SEMICOLON(a, b, ...)
    ///
    /// This operator is only supposed to be used internally in some special cases, for example for the IN(...) SQL operator or the VALUES(...) SQL operator.
    /// </summary>
    public sealed class SemicolonExpression : BaseExpression
    {
        public SemicolonExpression(string @operator, ExpressionSource source)
            : base(@operator, source)
        {
        }

        protected override async Task<object> _executeAsync(Interpreter interpreter)
        {   
            var context = interpreter.Context;
            var expression = interpreter.Expression;

            object ret = null;
            // Every parameter is evaluated in order for its side effects. Only the last value is
            // returned, and null when there are no parameters.
            foreach (var param_index in expression.GetParamIndices())
            {
                ret = await interpreter.evaluate_param_async(param_index);
            }
            return ret;
        }

        protected override async Task<string> _compileSqlAsync(SqlCompiler compiler)
        {
            var context = compiler.Context;
            var expression = compiler.Expression;

            // WARNING: this is normally only called from inside the IN(...) operator.

            object ret = await compiler.link_all_params_async(0, (object a, object b) =>
            { 
                // "a OR 1" is always true, so a stays in the SQL text but only b decides the
                // result, matching execution where only the last value counts. For example, a = x
                // and b = y gives " (( x OR 1) AND y)".
                return " (( " + ExpressionHelper.ToString(a) + " OR 1) AND " + ExpressionHelper.ToString(b) + ")";
            });

            return "(" + "  " + ret + "  " + ")";
        }
    }
}
