/*
 * Binds the REPLACE keyword to a factory that returns a new ReplaceExpression on every call.
 */
namespace ALVITIA.Expressions
{
    public sealed class ReplaceExpressionService : BaseExpressionService
    {
        public ReplaceExpressionService()
            : base(new string[] { "REPLACE" })
        {
        }

        public override BaseExpression CreateExpression(string @operator, ExpressionSource source)
        {
            // Operator and source are passed through unchanged.
            return new ReplaceExpression(@operator, source);
        }
    }
}
