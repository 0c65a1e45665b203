/*
 * Binds the RANGE keyword to a factory that returns a new RangeExpression on every call.
 */
namespace ALVITIA.Expressions
{
    public sealed class RangeExpressionService : BaseExpressionService
    {
        public RangeExpressionService()
            : base(new string[] { "RANGE" })
        {
        }

        public override BaseExpression CreateExpression(string @operator, ExpressionSource source)
        {
            // Operator and source are passed through unchanged.
            return new RangeExpression(@operator, source);
        }
    }
}
