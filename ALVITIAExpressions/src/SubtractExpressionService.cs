/*
 * Uses the symbol "-" rather than a word as its base operator name and returns a new
 * SubtractExpression per call.
 */
using System.Collections.Concurrent;


namespace ALVITIA.Expressions
{
    public sealed class SubtractExpressionService : BaseExpressionService
    {
        public SubtractExpressionService()
            : base("-")
        {
        }

        public override BaseExpression CreateExpression(string @operator, ExpressionSource source)
        {
            return new SubtractExpression(@operator, source);
        }
    }
}
