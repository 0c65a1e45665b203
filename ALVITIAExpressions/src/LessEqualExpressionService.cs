/*
 * Maps the "<=" operator to LessEqualExpression and builds a new instance on each CreateExpression
 * call.
 */
using System;

namespace ALVITIA.Expressions
{
    public sealed class LessEqualExpressionService : BaseExpressionService
    {
        public LessEqualExpressionService() : base(new String[] { "<=" })
        {
        }

        /// <summary>
        /// The operator string is forwarded as given.
        /// </summary>
        public override BaseExpression CreateExpression(String @operator, ExpressionSource source) => new LessEqualExpression(@operator, source);
    }
}
