/*
 * Passes "TOBOOL" to the base constructor and returns a fresh ToBoolExpression from the incoming
 * operator and source on each call.
 */
using System.Collections.Concurrent;


namespace ALVITIA.Expressions
{
    public sealed class ToBoolExpressionService : BaseExpressionService
    {
        public ToBoolExpressionService()
            : base("TOBOOL")
        {
        }

        public override BaseExpression CreateExpression(string @operator, ExpressionSource source)
        {
            return new ToBoolExpression(@operator, source);
        }
    }
}
