/*
 * Gives the base class the operator keyword "SETFUNCTION", and CreateExpression returns a new
 * SetFunctionExpression built from the operator text and source it receives.
 */
using System.Collections.Concurrent;


namespace ALVITIA.Expressions
{
    public sealed class SetFunctionExpressionService : BaseExpressionService
    {
        public SetFunctionExpressionService()
            : base("SETFUNCTION")
        {
        }

        public override BaseExpression CreateExpression(string @operator, ExpressionSource source)
        {
            return new SetFunctionExpression(@operator, source);
        }
    }
}
