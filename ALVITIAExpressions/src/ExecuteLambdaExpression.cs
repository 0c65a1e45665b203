/*
 * Stands for a lambda among the function-call expressions. When run, it evaluates none of its
 * parameters and returns a fixed string, and it describes itself as "Lambda".
 */
namespace ALVITIA.Expressions
{
    using System.Diagnostics.CodeAnalysis;
    using System.Threading.Tasks;

    public sealed class ExecuteLambdaExpression : BaseExpression, IExecuteFunctionExpression
    {
        public ExecuteLambdaExpression([DisallowNull] string @operator, ExpressionSource source) : base(@operator, source)
        {
        }

        protected override async Task<object?> _executeAsync([DisallowNull] ExpressionInterpreter.Interpreter interpreter)
        {
            #pragma warning disable CA1806
            _ = interpreter.Context;

            _ = interpreter.Expression;
            #pragma warning restore CA1806

            return "never called";
        }

        protected override string _getDescription() => "Lambda";
    }
}
