/*
 * Gives the base class the keyword "TIMEPARSE"; each CreateExpression call wraps the given
 * operator text and source in a new TimeParseExpression.
 */
using System.Collections.Concurrent;


namespace ALVITIA.Expressions
{
    public sealed class TimeParseExpressionService : BaseExpressionService
    {
        public TimeParseExpressionService()
            : base("TIMEPARSE")
        {
        }

        public override BaseExpression CreateExpression(string @operator, ExpressionSource source)
        {
            return new TimeParseExpression(@operator, source);
        }
    }
}
