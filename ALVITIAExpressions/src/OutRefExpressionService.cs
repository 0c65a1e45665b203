/*
 * Maps both OUT and REF to one expression type, built by a single factory.
 */
namespace ALVITIA.Expressions
{
    public sealed class OutRefExpressionService : BaseExpressionService
    {
        public OutRefExpressionService()
            : base(new string[] { "OUT", "REF" })
        {
        }

        public override BaseExpression CreateExpression(string @operator, ExpressionSource source)
        {
            // Only the operator string passed here distinguishes OUT from REF.
            return new OutRefExpression(@operator, source);
        }
    }
}
