/*
 * Implements a script expression that converts its first parameter to a path string and creates
 * that directory, including any missing parent directories, as System.IO.Directory.CreateDirectory
 * does. It returns whether the directory exists afterwards, or null when an exception occurred,
 * and logs the outcome at debug level.
 */
using System;
using System.Collections.Immutable;
using ALVITIA.Crypto;
using ALVITIA.Expressions.Reflection;
using static ALVITIA.Expressions.ExpressionInterpreter;
using Newtonsoft.Json;


namespace ALVITIA.Expressions
{
    public sealed class DirectoryCreateExpression : BaseExpression
    {
        public DirectoryCreateExpression(string @operator, ExpressionSource source) : base(@operator, source)
        { }

        protected override async System.Threading.Tasks.Task<object> _executeAsync(Interpreter interpreter)
        {
            var context = interpreter.Context;
            var exp = interpreter.Expression;

            var path = ExpressionHelper.ToString(await interpreter.evaluate_param_async(0));

            // Stays null when creation or the check throws, so an error shows as null rather than
            // false.
            object ret = null;
            try
            {
                System.IO.Directory.CreateDirectory(path);
                // The result is read back from disk rather than assumed. An already existing
                // directory is not an error: CreateDirectory leaves it alone and the result is
                // true.
                ret = System.IO.Directory.Exists(path);
            }
            catch (Exception exc)
            {
                context.AddLog(LogLevel.ERROR, 0, $"Error while creating directory {path}: {exc}");
            }

            context.AddLog(LogLevel.DEBUG, 0, () => $"directory create: '{path}' => directory is created = {ExpressionHelper.FormatForDebugOutput(ret, DebugOutputFormatStyle.DEFAULT)}");

            return ret;
        }
    }
}
