/*
 * Merges every parameter from index 0 on into one dictionary, in order, converting each with
 * ExpressionHelper.ToDictionary first. With no parameters the result is an empty dictionary.
 */
using System.Threading.Tasks;

using static ALVITIA.Expressions.ExpressionCompiler;

using static ALVITIA.Expressions.ExpressionInterpreter;

namespace ALVITIA.Expressions
{
    public sealed class DictMergeExpression : BaseExpression
    {
        public DictMergeExpression(string @operator, ExpressionSource source)
            : base(@operator, source)
        { }

        protected override async Task<object> _executeAsync(Interpreter interpreter)
        {
            IExpressionContext context = interpreter.Context;
            IExpression expression = interpreter.Expression;
            ExpressionDictionary ret = new ExpressionDictionary();

            await interpreter.for_all_params_async(
                (i, r) =>
                {
                    // The dictionary returned by each merge replaces ret, so the final result is
                    // the one from the last merge.
                    ret = ret.MergeDictionary(ExpressionHelper.ToDictionary(r));
                }, adjusted_start_index: 0);

            return ret;
        }
    }
}
