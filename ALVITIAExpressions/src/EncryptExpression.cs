/*
 * Encrypts or decrypts the text of parameter 0, depending on whether the operator is ENCRYPT or
 * DECRYPT. Parameter 1 is the password and parameter 2 the hash type; an empty password or hash
 * type is passed as null. Any other operator, a refused input or a thrown exception gives null.
 */
using System;

using ALVITIA.Crypto;

using static ALVITIA.Expressions.ExpressionCompiler;

using static ALVITIA.Expressions.ExpressionInterpreter;

namespace ALVITIA.Expressions
{
    public sealed class EncryptExpression : BaseExpression
    {
        public EncryptExpression(string @operator, ExpressionSource source)
            : base(@operator, source)
        { }

        private static readonly Random _rand = new Random();

        protected override async System.Threading.Tasks.Task<object> _executeAsync(Interpreter interpreter)
        {
            IExpressionContext context = interpreter.Context;
            IExpression expression = interpreter.Expression;
            string value = ExpressionHelper.ToString(await interpreter.evaluate_param_async(0));
            string password = ExpressionHelper.ToString(await interpreter.evaluate_param_async(1));
            string hashtype = ExpressionHelper.ToString(await interpreter.evaluate_param_async(2));

            try
            {
                if (expression.Operator == "ENCRYPT")
                {
                    // The callback sends each line reported by the crypto routine to the debug
                    // log.
                    return value.Encrypt(password?.NullIfEmpty(),
                                         hashtype?.NullIfEmpty(),
                                         line => context.AddLog(LogLevel.DEBUG, 0, () => line));

                }
                else if (expression.Operator == "DECRYPT")
                {
                    // Inputs of 32 characters or fewer are refused and logged before Decrypt is
                    // tried.
                    if (value.Length <= 32)
                    {
                        context.AddLog(LogLevel.ERROR, 0, () => "Invalid value for DECRYPT: " + value);
                        return null;
                    }

                    return value.Decrypt(password?.NullIfEmpty(),
                                         hashtype?.NullIfEmpty(),
                                         line => context.AddLog(LogLevel.DEBUG, 0, () => line));
                }
            }
            catch (Exception ex)
            {
                // Exceptions are caught and logged rather than rethrown, so a failed operation
                // evaluates to null.
                context.AddLog(LogLevel.ERROR, 0, () => $"Crypto operation {expression.Operator} failed: {ex}");
            }

            return null;

        }
    }
}
