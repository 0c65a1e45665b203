/*
 * Gives the base class the single name GETBYRAW, and builds a new GetByRawExpression from whatever
 * operator and source it receives.
 */
namespace ALVITIA.Expressions
{
    public sealed class GetByRawExpressionService : BaseExpressionService
    {
        public GetByRawExpressionService() : base("GETBYRAW")
        {
        }
        public override BaseExpression CreateExpression(string @operator, ExpressionSource source)
        {
            return new GetByRawExpression(@operator, source);
        }
    }
}
