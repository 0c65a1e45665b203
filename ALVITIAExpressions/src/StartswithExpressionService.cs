/*
 * Passes "STARTSWITH" to the base constructor, and CreateExpression returns a new
 * StartswithExpression holding the given operator string and expression source.
 */
using System.Collections.Concurrent;


namespace ALVITIA.Expressions
{
    public sealed class StartswithExpressionService : BaseExpressionService
    {
        public StartswithExpressionService()
            : base("STARTSWITH")
        {
        }

        public override BaseExpression CreateExpression(string @operator, ExpressionSource source)
        {
            return new StartswithExpression(@operator, source);
        }
    }
}
