/*
 * Binds the REGEXMATCH keyword to a factory that returns a new RegexMatchExpression for each
 * request.
 */
namespace ALVITIA.Expressions
{
    public sealed class RegexMatchExpressionService : BaseExpressionService
    {
        public RegexMatchExpressionService()
            : base(new string[] { "REGEXMATCH" })
        {
        }

        public override BaseExpression CreateExpression(string @operator, ExpressionSource source)
        {
            // Operator and source are forwarded to the new expression unchanged.
            return new RegexMatchExpression(@operator, source);
        }
    }
}
