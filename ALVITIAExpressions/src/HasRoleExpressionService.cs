/*
 * Maps both the singular HASROLE and plural HASROLES operator names to HasRoleExpression.
 */
using ALVITIA.Ast;
using ALVITIA.Crypto;
using System.Collections.Immutable;

namespace ALVITIA.Expressions
{
    public sealed class HasRoleExpressionService: BaseExpressionService
    {
        public HasRoleExpressionService() : base(new[] { "HASROLE", "HASROLES" })
        {
        }

        /// <summary>
        /// Either spelling produces the same node type, carrying the received name.
        /// </summary>
        public override BaseExpression CreateExpression(string @operator, ExpressionSource source) => new HasRoleExpression(@operator, source);
    }
}
