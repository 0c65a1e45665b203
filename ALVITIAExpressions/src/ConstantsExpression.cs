/*
 * Produces a fixed value chosen by the operator name and reads no parameters. The interpreter
 * returns C# values: bools, the ints 1 and 0, null, or strings. The SQL compiler returns the
 * matching SQL text.
 */
using System.Threading.Tasks;

using static ALVITIA.Expressions.ExpressionCompiler;

using static ALVITIA.Expressions.ExpressionInterpreter;

namespace ALVITIA.Expressions
{
    public sealed class ConstantsExpression : BaseExpression
    {
        public ConstantsExpression(string @operator, ExpressionSource source)
            : base(@operator, source)
        { }

        protected override async Task<object> _executeAsync(Interpreter interpreter)
        {
            var opkey = Operator;

            IExpressionContext context = interpreter.Context;
            IExpression expression = interpreter.Expression;

            switch (opkey)
            {
            case "TRUE":
                return true;

            case "FALSE":
                return false;

            case "ONE":
                return 1;

            case "ZERO":
                return 0;

            case "NULL":
                // NULL gives a real null, while NULLSTR below gives the four-letter text.
                return null;

            case "ONESTR":
                return "1";

            case "ZEROSTR":
                return "0";

            case "NULLSTR":
                return "null";

            case "EMPTY":
                return "";

            case "LN":
                return "\n";

            default:
                // Any other operator gives the empty string, in both the interpreter and the SQL
                // compiler.
                return "";
            }
        }

        protected override async Task<string> _compileSqlAsync(SqlCompiler compiler)
        {
            var opkey = Operator;

            IExpressionContext context = compiler.Context;
            IExpression expression = compiler.Expression;

            switch (opkey)
            {
            case "TRUE":
                // TRUE and FALSE compile to 1 and 0, the same text as ONE and ZERO.
                return "1";

            case "FALSE":
                return "0";

            case "ONE":
                return "1";

            case "ZERO":
                return "0";

            case "NULL":
                return "null";

            case "ONESTR" :
                // String constants are written with double quotes, as the other SQL in these files
                // is.
                return "\"1\"";

            case "ZEROSTR":
                return "\"0\"";

            case "NULLSTR":
                return "\"null\"";

            case "EMPTY":
                return "\"\"";

            case "LN":
                // LN is emitted as a raw newline in the SQL, not as a quoted string.
                return "\n";

            default:
                return "";
            }
        }
    }
}
