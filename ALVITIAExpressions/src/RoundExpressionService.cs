/*
 * Binds the ROUND keyword to a factory that returns a new RoundExpression on every call.
 */
namespace ALVITIA.Expressions
{
    public sealed class RoundExpressionService : BaseExpressionService
    {
        public RoundExpressionService()
            : base(new string[] { "ROUND" })
        {
        }

        public override BaseExpression CreateExpression(string @operator, ExpressionSource source)
        {
            // Operator and source are passed through unchanged.
            return new RoundExpression(@operator, source);
        }
    }
}
