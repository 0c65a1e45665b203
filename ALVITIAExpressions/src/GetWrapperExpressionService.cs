/*
 * Associates the GETWRAPPER operator name with GetWrapperExpression construction.
 */
using ALVITIA.Ast;
using ALVITIA.Crypto;
using System.Collections.Immutable;

namespace ALVITIA.Expressions
{
    public sealed class GetWrapperExpressionService: BaseExpressionService
    {
        /// <summary>
        /// The name array holds a single entry, so GETWRAPPER is the only name this service passes
        /// to its base.
        /// </summary>
        public GetWrapperExpressionService() : base(new[] { "GETWRAPPER" })
        {
        }

        public override BaseExpression CreateExpression(string @operator, ExpressionSource source) => new GetWrapperExpression(@operator, source);
    }
}
