/*
 * Links the two-character comparison symbol >= to GreaterEqualExpression nodes.
 */
using ALVITIA.Ast;
using ALVITIA.Crypto;
using System.Collections.Immutable;

namespace ALVITIA.Expressions
{
    public sealed class GreaterEqualExpressionService: BaseExpressionService
    {
        public GreaterEqualExpressionService() : base(new[] { ">=" })
        {
        }

        /// <summary>
        /// The received operator string and source go into the new node unchanged.
        /// </summary>
        public override BaseExpression CreateExpression(string @operator, ExpressionSource source) => new GreaterEqualExpression(@operator, source);
    }
}
