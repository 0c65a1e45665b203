/*
 * Builds a dictionary from a base and a list of key/value pairs. Parameter 0 is converted to a
 * dictionary and merged in, and the remaining parameters alternate key, value. Example: (d, a, 1,
 * b, 2) gives d's entries plus a=1 and b=2.
 */
using System.Threading.Tasks;

using static ALVITIA.Expressions.ExpressionCompiler;

using static ALVITIA.Expressions.ExpressionInterpreter;

namespace ALVITIA.Expressions
{
    public sealed class DictAddExpression : BaseExpression
    {
        public DictAddExpression(string @operator, ExpressionSource source)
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
                    if (i == 0)
                    {
                        // Returning here skips the toggle, so the next parameter, index 1, is read
                        // as a key.
                        ret = ret.MergeDictionary(ExpressionHelper.ToDictionary(r));
                        return;
                    }

                    if (is_key)
                        key = ExpressionHelper.ToString(r);
                    else
                    {
                        // The result of each call replaces ret; a trailing key with no value is
                        // never added.
                        ret = ret.AddKeyValue(key, r);
                        key = null;
                    }
                    is_key = !is_key;
                }, adjusted_start_index: 0);

            return ret;
        }
    }
}
