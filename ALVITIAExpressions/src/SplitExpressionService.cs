/*
 * Hands the base class the keyword "SPLIT"; CreateExpression forwards its operator text and source
 * into a newly constructed SplitExpression each time.
 */
using System.Collections.Concurrent;


namespace ALVITIA.Expressions
{
    public sealed class SplitExpressionService : BaseExpressionService
    {
        public SplitExpressionService()
            : base("SPLIT")
        {
        }

        public override BaseExpression CreateExpression(string @operator, ExpressionSource source)
        {
            return new SplitExpression(@operator, source);
        }
    }
}
