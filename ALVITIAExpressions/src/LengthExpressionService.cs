/*
 * Maps the LENGTH keyword to LengthExpression and builds a new instance on each CreateExpression
 * call.
 */
using System;

namespace ALVITIA.Expressions
{
    public sealed class LengthExpressionService : BaseExpressionService
    {
        public LengthExpressionService() : base(new String[] { "LENGTH" })
        {
        }

        /// <summary>
        /// Both arguments pass through unchanged.
        /// </summary>
        public override BaseExpression CreateExpression(String @operator, ExpressionSource source) => new LengthExpression(@operator, source);
    }
}
