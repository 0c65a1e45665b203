/*
 * Returns true when any needle taken from parameter 0 occurs among the values of parameter 1. It
 * uses the same reference and debug-text comparisons as the membership check. A dictionary-like
 * parameter 0 supplies several needles; any other value, null included, is a single needle.
 */
using ALVITIA;
using ALVITIA.Ast;
using ALVITIA.Crypto;
using ALVITIA.Expressions;
using ALVITIA.Scripting;
using Newtonsoft.Json;
using System;
using System.Collections.Immutable;
using System.Dynamic;
using System.Linq;
using System.Threading.Tasks;

namespace ALVITIA.Expressions
{
    public sealed class IntersectExpression : BaseExpression
    {
        public IntersectExpression(string @operator, ExpressionSource source) : base(@operator, source)
        {
        }

        protected override async Task<object?> _executeAsync(ExpressionInterpreter.Interpreter interpreter)
        {
            var context = interpreter.Context!;
            var expression = interpreter.Expression!;

            var needle = ExpressionHelper.ToDictionaryIfLikeDictionary(
                await interpreter.evaluate_param_async(0));
            object?[] needles = (needle as ExpressionDictionary)?.Values.ToArray() ?? new object?[] { needle };

            foreach (var needle_item in needles)
            {
                // evaluate_param_async(1) is called twice for every needle tried: once for this
                // comparison and once for the text comparison. It is not called at all when there
                // are no needles.
                var success_object_comparison = ExpressionHelper
                    .ToDictionary(await interpreter.evaluate_param_async(1))
                .Any(tuple => tuple.Item2 == needle_item);

                var success_string_comparison = ExpressionHelper
                    .ToDictionary(await interpreter.evaluate_param_async(1))
                .Any(tuple =>
                    ExpressionHelper.FormatForDebugOutput(tuple.Item2, DebugOutputFormatStyle.DEFAULT)
                    == ExpressionHelper.FormatForDebugOutput(needle_item, DebugOutputFormatStyle.DEFAULT));

                if (success_object_comparison || success_string_comparison)
                    return true;
            }

            // Reached when no needle matched, including when parameter 1 has no values.
            return false;
        }
    }
}
