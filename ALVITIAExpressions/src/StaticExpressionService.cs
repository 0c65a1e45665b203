/*
 * Gives the base class the keyword "STATIC" and builds a fresh StaticExpression from the incoming
 * operator and source on every CreateExpression call.
 */
using System.Collections.Concurrent;


namespace ALVITIA.Expressions
{
    public sealed class StaticExpressionService : BaseExpressionService
    {
        public StaticExpressionService()
            : base("STATIC")
        {
        }

        public override BaseExpression CreateExpression(string @operator, ExpressionSource source)
        {
            return new StaticExpression(@operator, source);
        }
    }
}
