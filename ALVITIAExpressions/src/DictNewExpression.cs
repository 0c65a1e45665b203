/*
 * Creates a dictionary from parameters that alternate key and value, starting at index 0. Example:
 * (a, 1, b, 2) gives a=1 and b=2.
 */
using System.Threading.Tasks;

using static ALVITIA.Expressions.ExpressionCompiler;

using static ALVITIA.Expressions.ExpressionInterpreter;

namespace ALVITIA.Expressions
{
    public sealed class DictNewExpression : BaseExpression
    {
        public DictNewExpression(string @operator, ExpressionSource source)
            : base(@operator, source)
        { }

        protected override async Task<object> _executeAsync(Interpreter interpreter)
        {
            IExpressionContext context = interpreter.Context;
            IExpression expression = interpreter.Expression;
            ExpressionDictionary ret = new ExpressionDictionary();

            bool is_key = true;
            string key = null;

            await interpreter.for_all_params_async(
                (i, r) =>
                {
                    // Keys are stored as text. The flag flips after each parameter, so even
                    // indexes are keys and odd ones are values, and an odd count leaves the last
                    // key unused.
                    if (is_key)
                        key = ExpressionHelper.ToString(r);
                    else
                    {
                        ret = ret.AddKeyValue(key, r);
                        key = null;
                    }
                    is_key = !is_key;
                }, adjusted_start_index: 0);

            return ret;
        }
    }
}
