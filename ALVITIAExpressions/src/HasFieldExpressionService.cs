/*
 * Maps two operator names, HASFIELD and HASPROPERTY, to the same HasFieldExpression node type.
 */
using ALVITIA.Ast;
using ALVITIA.Crypto;
using System.Collections.Immutable;

namespace ALVITIA.Expressions
{
    public sealed class HasFieldExpressionService: BaseExpressionService
    {
        public HasFieldExpressionService() : base(new[] { "HASFIELD", "HASPROPERTY" })
        {
        }

        /// <summary>
        /// Whichever name arrives is forwarded unchanged to the node.
        /// </summary>
        public override BaseExpression CreateExpression(string @operator, ExpressionSource source) => new HasFieldExpression(@operator, source);
    }
}
