using System;
using System.Threading.Tasks;
using static ALVITIA.Expressions.ExpressionInterpreter;
using System.Text.RegularExpressions;

namespace ALVITIA.Expressions
{
    /// <summary>
    /// Tests wether the expression matches a regular expression.
    /// Usage: REGEX_MATCH(text, pattern)
    /// pattern is expected to be enclosed in / characters, but this is optional (this is to work with APEX's regexp_like function)
    /// e.g. REGEX_MATCH("password123", "/*.123/")
    /// </summary>
    public sealed class RegexMatchExpression : BaseExpression
    {
        public RegexMatchExpression(string @operator, ExpressionSource source)
            : base(@operator, source)
        {
        }

        protected override async Task<object> _executeAsync(Interpreter interpreter)
        {   
            var context = interpreter.Context;
            var expression = interpreter.Expression;

            var input = ExpressionHelper.ToString(await interpreter.evaluate_param_async(0));
            var pattern = ExpressionHelper.ToString(await interpreter.evaluate_param_async(1));

            // One leading and one trailing slash are stripped only when both are present: "/a+/"
            // becomes "a+", while "/a+" is left as is. Length >= 2 keeps a lone "/" from counting
            // as both ends.
            if (pattern.Length >= 2 && pattern.StartsWith("/") && pattern.EndsWith("/"))
            {
                pattern = pattern.Substring(1, pattern.Length - 2);
            }

            // The match is unanchored and uses default options: true if the pattern matches
            // anywhere in the input, case-sensitive.
            return Regex.IsMatch(input, pattern);
        }
    }
}
