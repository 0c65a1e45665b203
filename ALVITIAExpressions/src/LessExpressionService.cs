/*
 * Maps the "<" operator to LessExpression, giving the operator list to the base class.
 */
using System;

namespace ALVITIA.Expressions
{
    public sealed class LessExpressionService : BaseExpressionService
    {
        public LessExpressionService() : base(new String[] { "<" })
        {
        }

        /// <summary>
        /// Each call returns a fresh expression.
        /// </summary>
        public override BaseExpression CreateExpression(String @operator, ExpressionSource source) => new LessExpression(@operator, source);
    }
}
