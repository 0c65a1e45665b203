/*
 * Binds the OPENMESSAGEDIALOG keyword to a factory that builds a new OpenMessageDialogExpression
 * on every call.
 */
namespace ALVITIA.Expressions
{
    public sealed class OpenMessageDialogExpressionService : BaseExpressionService
    {
        public OpenMessageDialogExpressionService()
            : base(new string[] { "OPENMESSAGEDIALOG" })
        {
        }

        public override BaseExpression CreateExpression(string @operator, ExpressionSource source)
        {
            // Operator and source are passed through unchanged.
            return new OpenMessageDialogExpression(@operator, source);
        }
    }
}
