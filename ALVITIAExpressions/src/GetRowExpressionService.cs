/*
 * Ties the GETROW operator token to the GetRowExpression node this service produces.
 */
using ALVITIA.Ast;
using ALVITIA.Crypto;
using System.Collections.Immutable;

namespace ALVITIA.Expressions
{
    public sealed class GetRowExpressionService: BaseExpressionService
    {
        public GetRowExpressionService() : base(new[] { "GETROW" })
        {
        }

        /// <summary>
        /// Both arguments are forwarded unchanged to the new node.
        /// </summary>
        public override BaseExpression CreateExpression(string @operator, ExpressionSource source) => new GetRowExpression(@operator, source);
    }
}
