/*
 * Passes five operator names to the base constructor, yet every CreateExpression call builds the
 * same TimeFormatExpression type from its arguments.
 */
using System.Collections.Concurrent;


namespace ALVITIA.Expressions
{
    public sealed class TimeFormatExpressionService : BaseExpressionService
    {
        public TimeFormatExpressionService()
            : base("TIMEFORMAT", "TIMEFORMATLOCAL", "TIMEFORMATINTERNATIONAL", "DATEFORMATLOCAL", "DATEFORMATINTERNATIONAL")
        {
        }

        public override BaseExpression CreateExpression(string @operator, ExpressionSource source)
        {
            // The operator string is forwarded as received, so the created expression keeps
            // whichever of the five names it was given.
            return new TimeFormatExpression(@operator, source);
        }
    }
}
