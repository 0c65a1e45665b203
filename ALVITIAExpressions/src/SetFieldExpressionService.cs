/*
 * Maps both SETFIELD and SETPROPERTY to one expression type, built by a single factory.
 */
namespace ALVITIA.Expressions
{
    public sealed class SetFieldExpressionService : BaseExpressionService
    {
        public SetFieldExpressionService()
            : base(new string[] { "SETFIELD", "SETPROPERTY" })
        {
        }

        public override BaseExpression CreateExpression(string @operator, ExpressionSource source)
        {
            // Only the operator string passed here separates the two keywords.
            return new SetFieldExpression(@operator, source);
        }
    }
}
