/*
 * Links the single-character comparison symbol > to GreaterExpression nodes.
 */
using ALVITIA.Ast;
using ALVITIA.Crypto;
using System.Collections.Immutable;

namespace ALVITIA.Expressions
{
    public sealed class GreaterExpressionService: BaseExpressionService
    {
        /// <summary>
        /// Registered separately from &gt;=, which has its own service.
        /// </summary>
        public GreaterExpressionService() : base(new[] { ">" })
        {
        }

        public override BaseExpression CreateExpression(string @operator, ExpressionSource source) => new GreaterExpression(@operator, source);
    }
}
