/*
 * Binds the REGEXREPLACE keyword to a factory that returns a new RegexReplaceExpression for each
 * request.
 */
namespace ALVITIA.Expressions
{
    public sealed class RegexReplaceExpressionService : BaseExpressionService
    {
        public RegexReplaceExpressionService()
            : base(new string[] { "REGEXREPLACE" })
        {
        }

        public override BaseExpression CreateExpression(string @operator, ExpressionSource source)
        {
            // Operator and source are forwarded to the new expression unchanged.
            return new RegexReplaceExpression(@operator, source);
        }
    }
}
