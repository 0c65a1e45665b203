/*
 * Connects the HASFUNCTION operator name to HasFunctionExpression creation.
 */
using ALVITIA.Ast;
using ALVITIA.Crypto;
using System.Collections.Immutable;

namespace ALVITIA.Expressions
{
    public sealed class HasFunctionExpressionService: BaseExpressionService
    {
        public HasFunctionExpressionService() : base(new[] { "HASFUNCTION" })
        {
        }

        /// <summary>
        /// Operator text and source are forwarded without any validation in this method.
        /// </summary>
        public override BaseExpression CreateExpression(string @operator, ExpressionSource source) => new HasFunctionExpression(@operator, source);
    }
}
