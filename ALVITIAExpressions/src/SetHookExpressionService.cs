/*
 * Passes the single keyword "SETHOOK" to the base constructor; each CreateExpression call builds a
 * fresh SetHookExpression from its operator and source arguments.
 */
using System.Collections.Concurrent;


namespace ALVITIA.Expressions
{
    public sealed class SetHookExpressionService : BaseExpressionService
    {
        public SetHookExpressionService()
            : base("SETHOOK")
        {
        }

        public override BaseExpression CreateExpression(string @operator, ExpressionSource source)
        {
            return new SetHookExpression(@operator, source);
        }
    }
}
