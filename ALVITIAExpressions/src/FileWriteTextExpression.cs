/*
 * Implements a script expression that writes the string form of its second parameter to the file
 * named by its first, replacing any existing content. It returns true on success, or false when
 * writing throws, after logging the error.
 */
using System;
using System.Collections.Immutable;
using ALVITIA.Crypto;
using ALVITIA.Expressions.Reflection;
using static ALVITIA.Expressions.ExpressionInterpreter;
using Newtonsoft.Json;


namespace ALVITIA.Expressions
{
    public sealed class FileWriteTextExpression : BaseExpression
    {
        public FileWriteTextExpression(string @operator, ExpressionSource source) : base(@operator, source)
        { }

        protected override async System.Threading.Tasks.Task<object> _executeAsync(Interpreter interpreter)
        {
            var context = interpreter.Context;
            var exp = interpreter.Expression;

            var path = ExpressionHelper.ToString(await interpreter.evaluate_param_async(0));

            var content = ExpressionHelper.ToString(await interpreter.evaluate_param_async(1));

            object ret = null;
            try
            {
                System.IO.File.WriteAllText(path, content);
                ret = true;
            }
            catch (Exception exc)
            {
                context.AddLog(LogLevel.ERROR, 0, $"Error while writing file {path}: {exc}");
                ret = false;
            }

            // Reports the character count of the string, not the number of bytes written to disk,
            // and is logged after both success and failure.
            context.AddLog(LogLevel.DEBUG, 0, () => $"file write: '{path}' => length of string = {content.Length}");

            return ret;
        }
    }
}
