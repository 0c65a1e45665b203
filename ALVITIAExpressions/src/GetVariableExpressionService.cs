/*
 * Connects the GETVARIABLE operator name to GetVariableExpression nodes.
 */
using ALVITIA.Ast;
using ALVITIA.Crypto;
using System.Collections.Immutable;

namespace ALVITIA.Expressions
{
    public sealed class GetVariableExpressionService: BaseExpressionService
    {
        public GetVariableExpressionService() : base(new[] { "GETVARIABLE" })
        {
        }

        /// <summary>
        /// A new node is built on every call, so no instance is shared.
        /// </summary>
        public override BaseExpression CreateExpression(string @operator, ExpressionSource source) => new GetVariableExpression(@operator, source);
    }
}
