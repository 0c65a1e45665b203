/*
 * Supplies "SETVARIABLE" as the operator keyword to the base class and returns a new
 * SetVariableExpression per call, forwarding operator and source unchanged.
 */
using System.Collections.Concurrent;


namespace ALVITIA.Expressions
{
    public sealed class SetVariableExpressionService : BaseExpressionService
    {
        public SetVariableExpressionService()
            : base("SETVARIABLE")
        {
        }

        public override BaseExpression CreateExpression(string @operator, ExpressionSource source)
        {
            return new SetVariableExpression(@operator, source);
        }
    }
}
