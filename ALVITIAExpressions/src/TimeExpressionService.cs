/*
 * Passes "TIME" to the base constructor, and CreateExpression returns a newly constructed
 * TimeExpression carrying the supplied operator and source values.
 */
using System.Collections.Concurrent;


namespace ALVITIA.Expressions
{
    public sealed class TimeExpressionService : BaseExpressionService
    {
        public TimeExpressionService()
            : base("TIME")
        {
        }

        public override BaseExpression CreateExpression(string @operator, ExpressionSource source)
        {
            return new TimeExpression(@operator, source);
        }
    }
}
