/*
 * Binds the HASVARIABLE operator name to HasVariableExpression nodes.
 */
using ALVITIA.Ast;
using ALVITIA.Crypto;
using System.Collections.Immutable;

namespace ALVITIA.Expressions
{
    public sealed class HasVariableExpressionService: BaseExpressionService
    {
        public HasVariableExpressionService() : base(new[] { "HASVARIABLE" })
        {
        }

        /// <summary>
        /// Each call yields a new node from the given operator string and source.
        /// </summary>
        public override BaseExpression CreateExpression(string @operator, ExpressionSource source) => new HasVariableExpression(@operator, source);
    }
}
