/*
 * Registers the SHA256 operator name for HashExpression nodes.
 */
using ALVITIA.Ast;
using ALVITIA.Crypto;
using System.Collections.Immutable;

namespace ALVITIA.Expressions
{
    public sealed class HashExpressionService: BaseExpressionService
    {
        public HashExpressionService() : base(new[] { "SHA256" })
        {
        }

        /// <summary>
        /// The operator string and source are passed into the new node as received.
        /// </summary>
        public override BaseExpression CreateExpression(string @operator, ExpressionSource source) => new HashExpression(@operator, source);
    }
}
