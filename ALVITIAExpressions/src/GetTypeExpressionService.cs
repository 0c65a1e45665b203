/*
 * Binds the GETTYPE operator name to GetTypeExpression creation.
 */
using ALVITIA.Ast;
using ALVITIA.Crypto;
using System.Collections.Immutable;

namespace ALVITIA.Expressions
{
    public sealed class GetTypeExpressionService: BaseExpressionService
    {
        public GetTypeExpressionService() : base(new[] { "GETTYPE" })
        {
        }

        /// <summary>
        /// Each call returns a fresh node carrying the given operator text and source.
        /// </summary>
        public override BaseExpression CreateExpression(string @operator, ExpressionSource source) => new GetTypeExpression(@operator, source);
    }
}
