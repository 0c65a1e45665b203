/*
 * Concatenates the values of parameter 1 into one string, placing the text of parameter 0 between
 * neighbouring values.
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
    public sealed class JoinExpression : BaseExpression
    {
        public JoinExpression(string @operator, ExpressionSource source) : base(@operator, source)
        {
        }

        protected override async Task<object?> _executeAsync(ExpressionInterpreter.Interpreter interpreter)
        {
            var context = interpreter.Context!;
            var expression = interpreter.Expression!;

            // A null separator becomes empty, so the values are then joined with nothing between
            // them.
            var sep2 = ExpressionHelper.ToString(await interpreter.evaluate_param_async(0))
                ?? string.Empty;

            // Only the dictionary's values are joined and its keys are dropped. For example, a
            // separator "-" with three values is placed between them twice.
            return ExpressionHelper
                .ToDictionary(await interpreter.evaluate_param_async(1))
                .Select(t => t.Item2)
                .Join(sep2!);
        }
    }
}
