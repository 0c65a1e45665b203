/*
 * Implements a script expression that writes lines of text to the file named by its first
 * parameter, overwriting it. The second parameter is converted to a dictionary, and each value, in
 * enumeration order, becomes one line through ExpressionHelper.ToString. The result is true when
 * the write succeeds and false when it throws, with the error logged.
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
    public sealed class FileWriteLinesExpression : BaseExpression
    {
        public FileWriteLinesExpression(string @operator, ExpressionSource source) : base(@operator, source)
        { }

        protected override async System.Threading.Tasks.Task<object> _executeAsync(Interpreter interpreter)
        {
            var context = interpreter.Context;
            var exp = interpreter.Expression;

            var path = ExpressionHelper.ToString(await interpreter.evaluate_param_async(0));

            // Like the path, this conversion runs outside the try block, so its failures are not
            // turned into false.
            var content = ExpressionHelper.ToDictionary(await interpreter.evaluate_param_async(1)).Values.Select(v => ExpressionHelper.ToString(v)).ToArray();

            object ret = null;
            try
            {
                System.IO.File.WriteAllLines(path, content);
                ret = true;
            }
            catch (Exception exc)
            {
                context.AddLog(LogLevel.ERROR, 0, $"Error while writing file {path}: {exc}");
                ret = false;
            }

            context.AddLog(LogLevel.DEBUG, 0, () => $"file write: '{path}' => count of lines = {content.Length}");

            return ret;
        }
    }
}
