/*
 * Supplies the single keyword "STRTOLOWER" to the base class; CreateExpression wraps the given
 * operator text and source in a new StrToLowerExpression.
 */
using System.Collections.Concurrent;


namespace ALVITIA.Expressions
{
    public sealed class StrToLowerExpressionService : BaseExpressionService
    {
        public StrToLowerExpressionService()
            : base("STRTOLOWER")
        {
        }

        public override BaseExpression CreateExpression(string @operator, ExpressionSource source)
        {
            return new StrToLowerExpression(@operator, source);
        }
    }
}
