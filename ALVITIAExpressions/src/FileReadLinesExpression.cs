/*
 * Implements a script expression that reads every line of the file named by its first parameter
 * and returns them as an ExpressionDictionary. When reading fails it logs the error and returns
 * null.
 */
using System;
using System.Collections.Immutable;
using ALVITIA.Crypto;
using ALVITIA.Expressions.Reflection;
using static ALVITIA.Expressions.ExpressionInterpreter;
using Newtonsoft.Json;


namespace ALVITIA.Expressions
{
    public sealed class FileReadLinesExpression : BaseExpression
    {
        public FileReadLinesExpression(string @operator, ExpressionSource source) : base(@operator, source)
        { }

        protected override async System.Threading.Tasks.Task<object> _executeAsync(Interpreter interpreter)
        {
            var context = interpreter.Context;
            var exp = interpreter.Expression;

            var path = ExpressionHelper.ToString(await interpreter.evaluate_param_async(0));

            ExpressionDictionary ret = null;
            try
            {
                // The whole file is read at once, so a missing or unreadable file throws here and
                // leaves ret null.
                ret = new ExpressionDictionary().MergeValues(System.IO.File.ReadAllLines(path));
            }
            catch (Exception exc)
            {
                context.AddLog(LogLevel.ERROR, 0, $"Error while reading file {path}: {exc}");
            }

            // The count shows -1 when ret is null, marking a failed read in the debug output.
            context.AddLog(LogLevel.DEBUG, 0, () => $"file read: '{path}' => count of lines = {ret?.Length ?? -1}");

            return ret;
        }
    }
}
