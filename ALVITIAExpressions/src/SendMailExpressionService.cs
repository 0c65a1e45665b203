/*
 * Binds the SENDMAIL keyword to a factory that returns a new SendMailExpression for each request.
 */
namespace ALVITIA.Expressions
{
    public sealed class SendMailExpressionService : BaseExpressionService
    {
        public SendMailExpressionService()
            : base(new string[] { "SENDMAIL" })
        {
        }

        public override BaseExpression CreateExpression(string @operator, ExpressionSource source)
        {
            // Operator and source are forwarded to the new expression unchanged.
            return new SendMailExpression(@operator, source);
        }
    }
}
