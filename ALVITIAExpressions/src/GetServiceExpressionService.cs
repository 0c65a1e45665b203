/*
 * Maps the single operator token GETSERVICE to a new GetServiceExpression built per call.
 */
using ALVITIA.Ast;
using ALVITIA.Crypto;
using System.Collections.Immutable;

namespace ALVITIA.Expressions
{
    public sealed class GetServiceExpressionService: BaseExpressionService
    {
        /// <summary>
        /// Only one operator name is handed to the base service here.
        /// </summary>
        public GetServiceExpressionService() : base(new[] { "GETSERVICE" })
        {
        }

        public override BaseExpression CreateExpression(string @operator, ExpressionSource source) => new GetServiceExpression(@operator, source);
    }
}
