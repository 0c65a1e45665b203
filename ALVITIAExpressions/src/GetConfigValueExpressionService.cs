/*
 * Gives the base class the single name GETCONFIGVALUE, then builds a new GetConfigValueExpression
 * from whatever operator and source it receives.
 */
namespace ALVITIA.Expressions
{
    public sealed class GetConfigValueExpressionService : BaseExpressionService
    {
        public GetConfigValueExpressionService() : base("GETCONFIGVALUE")
        {
        }
        public override BaseExpression CreateExpression(string @operator, ExpressionSource source)
        {
            return new GetConfigValueExpression(@operator, source);
        }
    }
}
