/*
 * Builds a new dictionary holding those needles from parameter 0 that occur among the values of
 * parameter 1. Matching is by reference or by equal debug text, as in the boolean intersect check.
 * Unlike that check, every needle is examined instead of stopping at the first hit.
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
    public sealed class IntersectionExpression : BaseExpression
    {
        public IntersectionExpression(string @operator, ExpressionSource source) : base(@operator, source)
        {
        }

        protected override async Task<object?> _executeAsync(ExpressionInterpreter.Interpreter interpreter)
        {
            var context = interpreter.Context!;
            var expression = interpreter.Expression!;

            var needle = ExpressionHelper.ToDictionaryIfLikeDictionary(
                await interpreter.evaluate_param_async(0));
            object?[] needles = (needle as ExpressionDictionary)?.Values.ToArray() ?? new object?[] { needle };

            // ret is reassigned from AddValue's result. AddValue is called once for each matching
            // needle occurrence, so a needle appearing twice in parameter 0 is passed twice.
            var ret = new ExpressionDictionary();
            foreach (var needle_item in needles)
            {
                // As in the boolean form, parameter 1 is evaluated twice for each needle.
                var success_object_comparison = ExpressionHelper
                    .ToDictionary(await interpreter.evaluate_param_async(1))
                .Any(tuple => tuple.Item2 == needle_item);

                var success_string_comparison = ExpressionHelper
                    .ToDictionary(await interpreter.evaluate_param_async(1))
                .Any(tuple =>
                    ExpressionHelper.FormatForDebugOutput(tuple.Item2, DebugOutputFormatStyle.DEFAULT)
                    == ExpressionHelper.FormatForDebugOutput(needle_item, DebugOutputFormatStyle.DEFAULT));

                if (success_object_comparison || success_string_comparison)
                    ret = ret.AddValue(needle_item);
            }

            // With no matches, the result is an empty dictionary rather than null.
            return ret;
        }
    }
}
