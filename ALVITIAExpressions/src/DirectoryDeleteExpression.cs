/*
 * Implements a script expression that deletes the directory named by its first parameter together
 * with all its contents. It returns true when the directory is gone, false when it remains, and
 * null when the final attempt throws. Deletion is tried ten times with errors ignored, then once
 * more so that a lasting failure is logged.
 */
using System;
using System.Collections.Immutable;
using ALVITIA.Crypto;
using ALVITIA.Expressions.Reflection;
using static ALVITIA.Expressions.ExpressionInterpreter;
using Newtonsoft.Json;


namespace ALVITIA.Expressions
{
    public sealed class DirectoryDeleteExpression : BaseExpression
    {
        public DirectoryDeleteExpression(string @operator, ExpressionSource source) : base(@operator, source)
        { }

        protected override async System.Threading.Tasks.Task<object> _executeAsync(Interpreter interpreter)
        {
            var context = interpreter.Context;
            var exp = interpreter.Expression;

            var path = ExpressionHelper.ToString(await interpreter.evaluate_param_async(0));

            object ret = null;
            try
            {
                // Each pass deletes only if the directory still exists, so after one pass succeeds
                // the remaining passes do nothing. Exceptions from these passes are discarded
                // without logging.
                for (int i = 0; i < 10; i++)
                {
                    try
                    {
                        if (System.IO.Directory.Exists(path))
                        {
                            System.IO.Directory.Delete(path, true);
                        }
                    }
                    catch (Exception)
                    {

                    }
                }

                // This last attempt has no inner handler, so its exception reaches the outer
                // catch, is logged at error level and leaves ret null.
                if (System.IO.Directory.Exists(path))
                {
                    System.IO.Directory.Delete(path, true);
                }

                ret = !System.IO.Directory.Exists(path);
            }
            catch (Exception exc)
            {
                context.AddLog(LogLevel.ERROR, 0, $"Error while deleting directory {path}: {exc}");
            }

            context.AddLog(LogLevel.DEBUG, 0, () => $"directory delete: '{path}' => directory is deleted = {ExpressionHelper.FormatForDebugOutput(ret, DebugOutputFormatStyle.DEFAULT)}");

            return ret;
        }
    }
}
