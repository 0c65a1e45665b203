/*
 * Gives the base class the keyword "TEST"; CreateExpression builds a fresh TestExpression from
 * whatever operator string and source it is given.
 */
using System.Collections.Concurrent;


namespace ALVITIA.Expressions
{
    public sealed class TestExpressionService : BaseExpressionService
    {
        public TestExpressionService()
            : base("TEST")
        {
        }

        public override BaseExpression CreateExpression(string @operator, ExpressionSource source)
        {
            return new TestExpression(@operator, source);
        }
    }
}
