/*
 * Tests whether a variable exists by name, both when interpreting and when compiling to SQL.
 * Interpretation reads the name from parameter 0 and asks the context directly. SQL compilation
 * depends on the previous target language. Under EVALUATION it resolves the name now and emits a
 * constant condition. Under any other non-NULL target it compiles parameter 0 into a condition.
 * Under NULL it returns the literal null.
 */
using ALVITIA;
using ALVITIA.Ast;
using ALVITIA.Crypto;
using ALVITIA.Expressions;
using ALVITIA.Scripting;
using Newtonsoft.Json;
using System;
using System.Collections.Immutable;
using System.Dynamic;
using System.Threading.Tasks;

namespace ALVITIA.Expressions
{
    public sealed class HasVariableExpression : BaseExpression
    {
        public HasVariableExpression(string @operator, ExpressionSource source) : base(@operator, source)
        {
        }

        protected override async Task<object?> _executeAsync(ExpressionInterpreter.Interpreter interpreter)
        {
            var context = interpreter.Context!;
            var expression = interpreter.Expression!;

            // A null result becomes the empty string, so HasVariable is never passed null.
            string name = (await ExpressionHelper
                .GetStringDirectlyOrFromGetVariableAsync(context, expression, 0))
                ?.NullIfEmpty()
                ?? "";

            return context.HasVariable(name);
        }

        protected override async Task<string> _compileSqlAsync(ExpressionCompiler.SqlCompiler compiler)
        {
            var context = compiler.Context!;
            var expression = compiler.Expression!;

            // Parameter 0 is compiled in the enclosing target language. That target is pushed here
            // and popped right after, also when that throws, so later compilation sees the target
            // unchanged.
            var peek = context.PeekPreviousTarget();

            // The previous target, not the current one, decides which of the three branches runs.
            if (peek == ExpressionTargetLanguage.EVALUATION)
            {
                context.PushTarget(peek);
                string sVarname;
                try
                {
                    // Surrounding double quotes are stripped, so a quoted "x" is looked up as x.
                    sVarname = (await ExpressionHelper.GetStringDirectlyOrFromGetVariableAsync(context, expression, 0))?
                        .Trim('"')
                        .NullIfEmpty()
                        ?? "";
                }
                finally
                {
                    context.PopTarget();
                }

                // Under EVALUATION the name is looked up now and its existence is inlined as a
                // constant condition.
                return context.TryGetVariable(sVarname, out object? _) ? "(1 = 1)" : "(1 = 0)";
            }
            else if (peek != ExpressionTargetLanguage.NULL)
            {
                context.PushTarget(peek);
                string sVarname;
                try
                {
                    // Here the name is not resolved. Parameter 0 is compiled in the enclosing
                    // target, and its quotes are trimmed before the result is embedded twice in
                    // the condition below.
                    sVarname = ExpressionHelper.ToString(await compiler.evaluate_param_async(0))
                        .Trim('"');
                }
                finally
                {
                    context.PopTarget();
                }

                return $"(({sVarname}) IS NULL OR ({sVarname}) = 0)";
            }

            // With a NULL previous target nothing is compiled, and the SQL literal null is
            // returned.
            return "null";
        }
    }
}
