/*
 * Pairs a key and a value into a (string, object) tuple, the shape that DictShortExpression turns
 * into a named dictionary entry.
 */
using System.Threading.Tasks;

using static ALVITIA.Expressions.ExpressionCompiler;

using static ALVITIA.Expressions.ExpressionInterpreter;

namespace ALVITIA.Expressions
{
    public sealed class DictTupleExpression : BaseExpression
    {
        public DictTupleExpression(string @operator, ExpressionSource source)
            : base(@operator, source)
        { }

        protected override async Task<object> _executeAsync(Interpreter interpreter)
        {
            IExpressionContext context = interpreter.Context;
            IExpression expression = interpreter.Expression;

            object key_obj = await interpreter.evaluate_param_async(0);
            object val = await interpreter.evaluate_param_async(1);

            // The key is converted to text so that the tuple's type is ValueTuple<string, object>
            // and matches that pattern.
            return (ExpressionHelper.ToString(key_obj), val);
        }
    }
}
