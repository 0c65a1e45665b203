/*
 * Evaluates the first parameter and passes its value through unchanged when interpreted. When
 * compiled to SQL, it turns that same value into text that becomes the SQL.
 */
namespace ALVITIA.Expressions
{
    using System.Diagnostics.CodeAnalysis;
    using System.Threading.Tasks;

    public sealed class ExecExpression : BaseExpression
    {
        public ExecExpression([DisallowNull] string @operator, ExpressionSource source) : base(@operator, source)
        {
        }

        protected override async Task<object?> _executeAsync([DisallowNull] ExpressionInterpreter.Interpreter interpreter)
        {
            #pragma warning disable CA1806
            _ = interpreter.Context;
            _ = interpreter.Expression;
            #pragma warning restore CA1806

            return await interpreter.evaluate_param_async(0);
        }

        protected override async Task<string> _compileSqlAsync([DisallowNull] ExpressionCompiler.SqlCompiler compiler)
        {
            #pragma warning disable CA1806
            _ = compiler.Context;
            _ = compiler.Expression;
            #pragma warning restore CA1806

            // Whatever the first parameter evaluates to is converted with
            // ExpressionHelper.ToString and returned verbatim as the SQL fragment.
            return ExpressionHelper.ToString(await compiler.evaluate_param_async(0));
        }
    }
}
