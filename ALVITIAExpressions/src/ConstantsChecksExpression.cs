/*
 * Tests its first parameter with a check chosen by the operator name: true, false, null, zero,
 * empty, or null-or-empty. The interpreter returns a bool computed from the parameter's value. The
 * SQL compiler wraps the compiled parameter in the matching SQL condition.
 */
using System;
using System.Threading.Tasks;

using static ALVITIA.Expressions.ExpressionCompiler;

using static ALVITIA.Expressions.ExpressionInterpreter;

namespace ALVITIA.Expressions
{
    public sealed class ConstantsChecksExpression : BaseExpression
    {
        public ConstantsChecksExpression(string @operator, ExpressionSource source)
            : base(@operator, source)
        { }

        protected override async Task<object> _executeAsync(Interpreter interpreter)
        {
            IExpressionContext context = interpreter.Context;
            IExpression expression = interpreter.Expression;
            object first_param = await interpreter.evaluate_param_async(0);
            // The string form is taken once and reused, because the null and empty checks look at
            // the text as well as the raw object.
            string first_param_str = ExpressionHelper.ToString(first_param);

            var opkey = Operator;

            switch (opkey)
            {
            case "ISTRUE":
                return ExpressionHelper.ToBool(first_param);

            case "ISFALSE":
                return !ExpressionHelper.ToBool(first_param);

            case "ISNULL":
                // The text null also counts as null, so a parameter holding the string "null"
                // passes.
                return first_param == null || first_param_str == "null";

            case "ISZERO":
                // Goes through ToLong, so the check is on the integer conversion of the value, not
                // on its text.
                return ExpressionHelper.ToLong(first_param) == 0;

            case "ISEMPTY":
                return first_param_str.Length == 0;

            case "ISNULLOREMPTY":
            case "ISEMPTYORNULL":
                // Both operator spellings share one check; null, the text null and the empty
                // string all give true.
                return first_param == null || first_param_str == "null" || first_param_str.Length == 0;

            default:
                // An operator not listed yields the empty string, not a bool.
                return "";
            }
        }

        protected override async Task<string> _compileSqlAsync(SqlCompiler compiler)
        {
            IExpressionContext context = compiler.Context;
            IExpression expression = compiler.Expression;
            string first_param_str = ExpressionHelper.ToString(await compiler.evaluate_param_async(0));

            var opkey = Operator;

            switch (opkey)
            {
            case "ISTRUE":
                return "(" + first_param_str + ")";

            case "ISFALSE":
                return "(NOT (" + first_param_str + "))";

            case "ISNULL":
                return "((" + first_param_str + ") IS NULL)";

            case "ISZERO":
                return "((" + first_param_str + ") = 0)";

            case "ISEMPTY":
                // Emptiness is tested by comparing with a double-quoted empty literal.
                return "((" + first_param_str + ") = \"\")";

            case "ISNULLOREMPTY":
            case "ISEMPTYORNULL":
                return "((" + first_param_str + ") IS NULL OR (" + first_param_str + ") = \"\")";

            default:
                return "";
            }
        }
    }
}
