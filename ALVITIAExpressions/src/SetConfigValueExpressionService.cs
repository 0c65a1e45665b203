/*
 * Binds the SETCONFIGVALUE keyword to a factory that returns a new SetConfigValueExpression for
 * each request.
 */
namespace ALVITIA.Expressions
{
    public sealed class SetConfigValueExpressionService : BaseExpressionService
    {
        public SetConfigValueExpressionService()
            : base(new string[] { "SETCONFIGVALUE" })
        {
        }

        public override BaseExpression CreateExpression(string @operator, ExpressionSource source)
        {
            // Operator and source are forwarded to the new expression unchanged.
            return new SetConfigValueExpression(@operator, source);
        }
    }
}
