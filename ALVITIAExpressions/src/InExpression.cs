/*
 * Checks whether a value, or any of several values, occurs in a collection. When interpreting,
 * parameter 0 is the needle. If it can be treated as a dictionary, each of its values is tried;
 * otherwise it is tried as a single value. The result is true as soon as any needle equals a
 * haystack value by reference or by identical debug text. When compiling to SQL, parameter 0
 * becomes the tested expression and the values of parameter 1 become an IN list.
 */
using ALVITIA;
using ALVITIA.Ast;
using ALVITIA.Crypto;
using ALVITIA.Expressions;
using ALVITIA.Scripting;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Dynamic;
using System.Linq;
using System.Threading.Tasks;

namespace ALVITIA.Expressions
{
    public sealed class InExpression : BaseExpression
    {
        public InExpression(string @operator, ExpressionSource source) : base(@operator, source)
        {
        }

        protected override async Task<object?> _executeAsync(ExpressionInterpreter.Interpreter interpreter)
        {
            var context = interpreter.Context!;
            var expression = interpreter.Expression!;

            var needle = ExpressionHelper.ToDictionaryIfLikeDictionary(
                await interpreter.evaluate_param_async(0));
            // A needle that is not a dictionary, null included, becomes a one-element array.
            object?[] needles = (needle as ExpressionDictionary)?.Values.ToArray() ?? new object?[] { needle };

            var haystack = ExpressionHelper.ToDictionary(
                await interpreter.evaluate_param_async(1));

            // Actually iterate the needles, cuz users expect that IN [1,2] actually checks against values 1 and 2. So the user-defined array is applied as the needle array, not as the haystack array...

            foreach (var needle_item in needles)
            {
                // == on object? compares references, so two equal boxed numbers usually differ.
                // The debug-text comparison lets distinct instances match when they format to the
                // same text.
                var found_object_comparison = haystack.Any(tuple => tuple.Item2 == needle_item);
                var found_string_comparison = haystack.Any(tuple =>
                    ExpressionHelper.FormatForDebugOutput(tuple.Item2, DebugOutputFormatStyle.DEFAULT)
                    == ExpressionHelper.FormatForDebugOutput(needle_item, DebugOutputFormatStyle.DEFAULT));

                if (found_object_comparison || found_string_comparison)
                    return true;
            }

            // No needles or an empty haystack gives false.
            return false;
        }

        protected override async Task<string> _compileSqlAsync(ExpressionCompiler.SqlCompiler compiler)
        {
            var context = compiler.Context!;
            var expression = compiler.Expression!;

            var sHaystack = ExpressionHelper.ToString(await compiler.evaluate_param_async(0));
            var haystack = ExpressionHelper.ToDictionary(
                await compiler.evaluate_param_async(1));

            var vals = new List<string>();
            foreach (var tuple in haystack.Values)
            {
                var val = ExpressionHelper.ToString(tuple) ?? string.Empty;
                // A value is emitted bare only if it survives a round trip through ToLong. For
                // example, "42" gives 42 and then "42", so it stays bare. "042" or "4.2" can never
                // equal a long's text, so they are quoted with EscapeWithDoubleQuote.
                if (ExpressionHelper.ToLong(val).ToString() == val)
                    vals.Add(val);
                else
                    vals.Add(ExpressionHelper.EscapeWithDoubleQuote(val));
            }

            // An empty haystack yields an empty list, for example (x IN ()).
            return "(" + sHaystack + " IN (" + vals.Join(",") + "))";
        }
    }
}
