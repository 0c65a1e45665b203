using System;
using System.Threading.Tasks;
using static ALVITIA.Expressions.ExpressionInterpreter;
using System.Text.RegularExpressions;

namespace ALVITIA.Expressions
{
    /// <summary>
    /// Performs a case-sensitive replacement using a regular expression.
    /// Usage: REGEX_REPLACE(name, @"^Mr\. ", "")
    /// Pattern is expected to be enclosed in / characters, but this is optional (this is to work with APEX's regexp_replace function)
    /// </summary>
    public sealed class RegexReplaceExpression : BaseExpression
    {
        public RegexReplaceExpression(string @operator, ExpressionSource source)
            : base(@operator, source)
        {
        }

        protected override async Task<object> _executeAsync(Interpreter interpreter)
        {   
            var context = interpreter.Context;
            var expression = interpreter.Expression;

            var input = ExpressionHelper.ToString(await interpreter.evaluate_param_async(0));
            var pattern = ExpressionHelper.ToString(await interpreter.evaluate_param_async(1));
            var replacement = ExpressionHelper.ToString(await interpreter.evaluate_param_async(2));

            // Same slash stripping as REGEX_MATCH: both slashes must be present, and a lone "/" is
            // kept as the pattern.
            if (pattern.Length >= 2 && pattern.StartsWith("/") && pattern.EndsWith("/"))
            {
                pattern = pattern.Substring(1, pattern.Length - 2);
            }

            // Every match is replaced. The replacement uses .NET substitution syntax, so "$1"
            // inserts the first group and a literal dollar sign needs "$$".
            return Regex.Replace(input, pattern, replacement) ?? string.Empty;
        }
    }
}
