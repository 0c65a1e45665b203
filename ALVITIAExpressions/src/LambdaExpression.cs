/*
 * Turns a lambda expression into a callable async function object. The number of parameters
 * selects its shape: one parameter is the body with the variable "_", two are the variable name
 * and the body, and three are the name, the captured variables and the body. The returned delegate
 * pushes a frame for an execute expression built from this lambda's parameters. It sets the
 * variable and the captured variables in that frame, runs the body, then cleans up the frame. With
 * the SQL operator the body is compiled to SQL text instead of being interpreted.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using ALVITIA.Standard;
using static ALVITIA.Expressions.ExpressionInterpreter;
using static ALVITIA.Expressions.ExpressionCompiler;

namespace ALVITIA.Expressions {

    public sealed class LambdaExpression : BaseExpression {

        public LambdaExpression(string @operator, ExpressionSource source) : base(@operator, source) {
        }

        #region implementation
        /// <summary>
        /// Builds a new ExecuteLambdaExpression with the same source and copies every stored
        /// parameter to the same index, so each call returns a fresh object.
        /// </summary>
        public ExecuteLambdaExpression GetExecuteExpression() {
            var result = new ExecuteLambdaExpression("EXECUTELAMBDA", Source);
            foreach((int index, var value) in _parameters.Entries()) {
                result.SetParamValue(index, value);
            }
            return result;
        }


        protected override async Task<object> _executeAsync(Interpreter interpreter) {
            var context = interpreter.Context;
            IExpression expression = interpreter.Expression;
            string variable_name = null;
            var captured_variables= new Dictionary<string, object>();
            Func<Task<object>> actually_execute_async = null;
            // Only the parameter count decides which parameter holds the name, the captured
            // variables and the body.
            switch(interpreter.get_param_indices().Length) {
                case 1: {
                    variable_name = "_";
                    // The body is not evaluated here; the closure evaluates it anew on every call
                    // of the returned function.
                    actually_execute_async = async () => await interpreter.evaluate_param_async(0);
                    break;
                }
                case 2: {
                    // Double quotes are trimmed from both ends of the name, so "\"row\"" becomes
                    // row, while a null or empty result (such as "\"\"") falls back to "_".
                    variable_name = (await context.GetStringDirectlyOrFromGetVariableAsync(expression, 0))?.Trim(new[] { '"' }).NullIfEmpty() ?? "_";
                    actually_execute_async = async () => await interpreter.evaluate_param_async(1);
                    break;
                }
                case 3: {
                    variable_name = (await context.GetStringDirectlyOrFromGetVariableAsync(expression, 0))?.Trim(new[] { '"' }).NullIfEmpty() ?? "_";
                    var cvs = await interpreter.evaluate_param_async(1);
                    // Captured values are evaluated once, when the lambda is created, not on each
                    // call; a repeated name keeps the last value.
                    foreach((string name, object value) in ExpressionHelper.ToDictionary(cvs)) {
                        captured_variables[name] = value;
                    }
                    actually_execute_async = async () => await interpreter.evaluate_param_async(2);
                    break;
                }
                // Zero parameters, or four or more, give an error log and a null result instead of
                // a function.
                default: {
                    context.AddLog(
                        LogLevel.ERROR, 0,
                        $"Lambda operator has {interpreter.get_param_indices().Length} parameters, which doesnt make any sense."
                    );
                    return null;
                }
            }
            // The SQL operator wraps the body so it compiles to SQL with the parameter name as
            // query variable. Target and variable name are restored in reverse order of setting,
            // also when the body throws.
            if(Operator==@"SQL") {
                var sql_func_async = actually_execute_async;
                actually_execute_async = async () => {
                    context.PushTarget(ExpressionTargetLanguage.SQL);
                    string previous_sql_query_variable_name = context.SwitchSqlQueryVariableName(variable_name);
                    string x;
                    try {
                        x = ExpressionHelper.ToString(await sql_func_async());
                    } finally {
                        context.SwitchSqlQueryVariableName(previous_sql_query_variable_name);
                        context.PopTarget();
                    }
                    // Null or empty SQL text is replaced by "1".
                    x = x?.NullIfEmpty() ?? "1";
                    return x;
                };
            }

            // The argument p becomes the value of the variable name chosen above.
            Func<object, Task<object>> func = async (object p) => {
                // A null frame is logged as an error and the call returns null without running the
                // body.
                var (frame, frame_cleanup_async) = context.DetectAndPushFrame(GetExecuteExpression());
                if(frame == null) {
                    context.AddLog(
                        LogLevel.ERROR, 0,
                        () => $"Bug: There should be a stack frame for the execute expression of a lambda expression. type of the execution expression: {GetExecuteExpression().GetType()}"
                    );
                    return null;
                }

                context.AddLog(LogLevel.DEBUG, 0, () => $"prepare lambda call.");
                context.AddLog(LogLevel.DEBUG, 0, () => $"set lambda parameter variable: {variable_name.FormatForDebugOutput()} to  {p.FormatForDebugOutput()}");
                ((IFrameWithVariables)frame).SetVariable(variable_name, p);
                // Captured variables are set after the parameter, so one with the same name as the
                // parameter replaces its value.
                foreach((string captured_variable_name,object captured_variable_value) in captured_variables) {
                    context.AddLog(LogLevel.DEBUG, 0, () => $"set lambda captured variable: {captured_variable_name.FormatForDebugOutput()} to  {captured_variable_value.FormatForDebugOutput()}");
                    ((IFrameWithVariables)frame).SetVariable(captured_variable_name, captured_variable_value);
                }

                var result = await actually_execute_async();
                context.AddLog(LogLevel.DEBUG, 0, () => $"result of lambda call: {result.FormatForDebugOutput()} (lambda parameter was: {p.FormatForDebugOutput()})");
                // Cleanup runs only after the body has produced its result.
                frame_cleanup_async();
                return result;
            };
            context.AddLog(LogLevel.DEBUG, 4, $"created lambda object: {func} ({func?.GetType().Name})");
            // The delegate itself is the value of this expression; callers invoke it once per
            // argument.
            return func;

        }
        #endregion
    }

}
