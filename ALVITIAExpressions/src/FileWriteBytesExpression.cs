/*
 * Implements a script expression that writes a byte array to the file named by its first
 * parameter, replacing any existing content. The second parameter is converted to a dictionary
 * whose values, in enumeration order, become the bytes. The result is true on success and false
 * when writing throws, with the error logged.
 */
using System;
using System.Collections.Immutable;
using System.Linq;
using ALVITIA.Crypto;
using ALVITIA.Expressions.Reflection;
using static ALVITIA.Expressions.ExpressionInterpreter;
using Newtonsoft.Json;


namespace ALVITIA.Expressions
{
    public sealed class FileWriteBytesExpression : BaseExpression
    {
        public FileWriteBytesExpression(string @operator, ExpressionSource source) : base(@operator, source)
        { }

        protected override async System.Threading.Tasks.Task<object> _executeAsync(Interpreter interpreter)
        {
            var context = interpreter.Context;
            var exp = interpreter.Expression;

            var path = ExpressionHelper.ToString(await interpreter.evaluate_param_async(0));

            // Each value goes through ToLong and then a byte cast. This conversion runs before the
            // try block, so an exception while converting is neither caught nor logged here.
            var content = ExpressionHelper.ToDictionary(await interpreter.evaluate_param_async(1)).Values.Select(v => (byte)ExpressionHelper.ToLong(v)).ToArray();

            object ret = null;
            try
            {
                System.IO.File.WriteAllBytes(path, content);
                ret = true;
            }
            catch (Exception exc)
            {
                context.AddLog(LogLevel.ERROR, 0, $"Error while writing file {path}: {exc}");
                ret = false;
            }

            // Logs the number of bytes prepared, whether or not the write succeeded.
            context.AddLog(LogLevel.DEBUG, 0, () => $"file write: '{path}' => count of bytes = {content.Length}");

            return ret;
        }
    }
}
