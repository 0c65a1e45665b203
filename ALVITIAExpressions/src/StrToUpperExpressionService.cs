/*
 * Passes "STRTOUPPER" to the base constructor, and each CreateExpression call returns a new
 * StrToUpperExpression built from the supplied operator and source.
 */
using System.Collections.Concurrent;


namespace ALVITIA.Expressions
{
    public sealed class StrToUpperExpressionService : BaseExpressionService
    {
        public StrToUpperExpressionService()
            : base("STRTOUPPER")
        {
        }

        public override BaseExpression CreateExpression(string @operator, ExpressionSource source)
        {
            return new StrToUpperExpression(@operator, source);
        }
    }
}
