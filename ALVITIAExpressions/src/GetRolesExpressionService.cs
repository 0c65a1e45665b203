/*
 * Gives the base class both GETROLE and GETROLES, and builds a GetRolesExpression from whatever
 * operator and source it receives, without checking the operator.
 */
namespace ALVITIA.Expressions
{
    public sealed class GetRolesExpressionService : BaseExpressionService
    {
        public GetRolesExpressionService() : base("GETROLE", "GETROLES")
        {
        }
        public override BaseExpression CreateExpression(string @operator, ExpressionSource source)
        {
            return new GetRolesExpression(@operator, source);
        }
    }
}
