/*
 * Implements a script expression that deletes the file named by its first parameter. It returns
 * true when the file is gone afterwards, false when it still exists, and null when deleting or
 * checking throws. Errors are logged, and the outcome is logged at debug level.
 */
using System;
using System.Collections.Immutable;
using ALVITIA.Crypto;
using ALVITIA.Expressions.Reflection;
using static ALVITIA.Expressions.ExpressionInterpreter;
using Newtonsoft.Json;


namespace ALVITIA.Expressions
{
    public sealed class FileDeleteExpression : BaseExpression
    {
        public FileDeleteExpression(string @operator, ExpressionSource source) : base(@operator, source)
        { }

        protected override async System.Threading.Tasks.Task<object> _executeAsync(Interpreter interpreter)
        {
            var context = interpreter.Context;
            var exp = interpreter.Expression;

            var path = ExpressionHelper.ToString(await interpreter.evaluate_param_async(0));

            object ret = null;
            try
            {
                // A missing file is not an error: deletion is skipped and the result is true.
                if (System.IO.File.Exists(path))
                {
                    System.IO.File.Delete(path);
                }

                // The result comes from a fresh existence check rather than from the delete call.
                ret = !System.IO.File.Exists(path);
            }
            catch (Exception exc)
            {
                context.AddLog(LogLevel.ERROR, 0, $"Error while deleting file {path}: {exc}");
            }

            context.AddLog(LogLevel.DEBUG, 0, () => $"file delete: '{path}' => file is deleted = {ExpressionHelper.FormatForDebugOutput(ret, DebugOutputFormatStyle.DEFAULT)}");

            return ret;
        }
    }
}
