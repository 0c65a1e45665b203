/*
 * Tests whether the value of parameter 0 is an instance of a type named by parameter 1, and
 * returns a bool.
 */
using ALVITIA;
using ALVITIA.Ast;
using ALVITIA.Crypto;
using ALVITIA.Expressions;
using ALVITIA.Scripting;
using Newtonsoft.Json;
using System.Collections.Immutable;
using System.Dynamic;
using System.Linq;
using System.Threading.Tasks;

namespace ALVITIA.Expressions
{
    public sealed class IsExpression : BaseExpression
    {
        public IsExpression(string @operator, ExpressionSource source) : base(@operator, source)
        {
        }

        protected override async Task<object?> _executeAsync(ExpressionInterpreter.Interpreter interpreter)
        {
            var context = interpreter.Context!;
            var expression = interpreter.Expression!;

            var raw_obj = await interpreter.evaluate_param_async(0);

            // A null value matches no type, and parameter 1 is not evaluated in that case.
            if (raw_obj == null)
                return false;

            var obj_type = raw_obj.GetType();

            // ToType may resolve to several types, and a match on any of them gives true.
            // IsAssignableFrom also accepts base classes and interfaces of the runtime type.
            return ExpressionHelper
                .ToType(context, await interpreter.evaluate_param_async(1))
                .Any(t => t.IsAssignableFrom(obj_type));
        }
    }
}
