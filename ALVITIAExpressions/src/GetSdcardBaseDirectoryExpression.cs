/*
 * Implements a script expression that evaluates no parameters and returns the sdcard base
 * directory reported by the IStoragePathService taken from the context's Wrapper.
 */
using System.Collections.Immutable;
using ALVITIA.Crypto;
using ALVITIA.Expressions.Reflection;
using ALVITIA.Standard;
using static ALVITIA.Expressions.ExpressionInterpreter;
using Newtonsoft.Json;


namespace ALVITIA.Expressions
{
    public sealed class GetSdcardBaseDirectoryExpression : BaseExpression
    {
        public GetSdcardBaseDirectoryExpression(string @operator, ExpressionSource source) : base(@operator, source)
        { }

        protected override async System.Threading.Tasks.Task<object> _executeAsync(Interpreter interpreter)
        {
            var context = interpreter.Context;
            var exp = interpreter.Expression;

            // Nothing is cached here: each evaluation asks the Wrapper for the service and the
            // service for the path.
            var ps = context.Wrapper.Get<IStoragePathService>();
            return ps.GetSdcardBaseDirectory();
        }
    }
}
