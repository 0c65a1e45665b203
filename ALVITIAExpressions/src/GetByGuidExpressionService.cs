using System.Collections.Immutable;
using ALVITIA.Crypto;
using ALVITIA.Expressions.Reflection;
using static ALVITIA.Expressions.ExpressionInterpreter;
using Newtonsoft.Json;


namespace ALVITIA.Expressions
{
    /// <summary>
    /// service factory for GETBYGUID expression
    /// </summary>
    public sealed class GetByGuidExpressionService : BaseExpressionService
    {
        /// <summary>
        /// GETBYGUID is the only operator name this service binds to its expression.
        /// </summary>
        public GetByGuidExpressionService() : base(new[] { "GETBYGUID" })
        { }

        /// <summary>
        /// create a GETBYGUID expression
        /// </summary>
        public override BaseExpression CreateExpression(string @operator, ExpressionSource source)
        { return new GetByGuidExpression(@operator, source); }
    }
}
