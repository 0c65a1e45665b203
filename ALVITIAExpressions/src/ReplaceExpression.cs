using System;
using System.Threading.Tasks;
using static ALVITIA.Expressions.ExpressionInterpreter;

namespace ALVITIA.Expressions
{
    /// <summary>
    /// Plain text replacement with no pattern syntax. For patterns, REGEX_REPLACE applies.
    /// </summary>
    public sealed class ReplaceExpression : BaseExpression
    { 
        public ReplaceExpression(string @operator, ExpressionSource source)
            : base(@operator, source)
        {
        }

        /// Replaces all occurrences of a specified string in this instance with another specified string
        ///
        /// For compatibility with the Dialect Converter, this function also needs to be present as oracle.replace to be compatible with the Oracle APEX equivalent [1].
        ///
        /// REF: [1] https://docs.oracle.com/cd/E59726_01/doc.50/e39149/apex_plugin_util.htm#AEAPI29654
        /// Syntax: REPLACE(input, replaced, replacement)
        protected override async Task<object> _executeAsync(Interpreter interpreter)
        {   
            var context = interpreter.Context;
            var expression = interpreter.Expression;

            string input = ExpressionHelper.ToString(await interpreter.evaluate_param_async(0));
            string replaced = ExpressionHelper.ToString(await interpreter.evaluate_param_async(1));
            string replacement = ExpressionHelper.ToString(await interpreter.evaluate_param_async(2));

            // Ordinal and case-sensitive, replacing every occurrence. An empty search string makes
            // String.Replace throw ArgumentException instead of returning the input.
            return input.Replace(replaced, replacement);
        }
    }
}
