/*
 * Gives the base class the single name GETBYID, and builds a new GetByIdExpression from whatever
 * operator and source it receives.
 */
namespace ALVITIA.Expressions
{
    public sealed class GetByIdExpressionService : BaseExpressionService
    {
        public GetByIdExpressionService() : base("GETBYID")
        {
        }
        public override BaseExpression CreateExpression(string @operator, ExpressionSource source)
        {
            return new GetByIdExpression(@operator, source);
        }
    }
}
