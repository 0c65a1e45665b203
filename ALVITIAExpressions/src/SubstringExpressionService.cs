/*
 * Hands "SUBSTRING" to the base class as its operator keyword; CreateExpression forwards operator
 * and source unchanged into a new SubstringExpression instance.
 */
using System.Collections.Concurrent;


namespace ALVITIA.Expressions
{
    public sealed class SubstringExpressionService : BaseExpressionService
    {
        public SubstringExpressionService()
            : base("SUBSTRING")
        {
        }

        public override BaseExpression CreateExpression(string @operator, ExpressionSource source)
        {
            return new SubstringExpression(@operator, source);
        }
    }
}
