/*
 * Implements the OpenConfirmDialog operator. It reads the title, message and button texts, plus a
 * handle_result callback, from a dictionary passed as the first parameter, then opens a confirm
 * dialog and blocks until the callback has produced a value. The dialog's HandleResult hook runs
 * the callback on a pool task, stores its result in a local shared with this method, and then
 * signals a ManualResetEventSlim that the method waits on. Outside an asynchronous context it only
 * logs an error and returns null.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using ALVITIA;
using ALVITIA.WindowsApp;
using ALVITIA.Standard;
using static ALVITIA.Expressions.ExpressionInterpreter;
using System.Threading;

namespace ALVITIA.Expressions
{
    /// <summary>
    /// OpenConfirmDialog(title/string, message/string, button_confirm/string, button_cancel/string)
    /// </summary>
    public sealed class OpenConfirmDialogExpression : BaseExpression
    {
        public OpenConfirmDialogExpression(string @operator, ExpressionSource source)
            : base(@operator, source)
        {
        }

        /// <summary>
        /// Returns whatever the handle_result callback produced for the dialog's result. It returns
        /// null when the context is not asynchronous, when no usable callback is present, or when
        /// the callback throws.
        /// </summary>
        protected override async Task<object> _executeAsync(Interpreter interpreter)
        {
            var context = interpreter.Context;
            var expression = interpreter.Expression;
            var window = interpreter.Context.Caller.WindowContext;

            // get parameters by name    
            var dict = ExpressionHelper.ToDictionary(await interpreter.evaluate_param_async(0));

            // A missing key falls back to the key name itself, so a dictionary with no "title"
            // entry shows the caption title; the other three texts behave the same way.
            var title = ExpressionHelper.ToString(dict.GetValueOrDefault("title", () => "title"));
            var message = ExpressionHelper.ToString(dict.GetValueOrDefault("message", () => "message"));
            var button_confirm = ExpressionHelper.ToString(dict.GetValueOrDefault("button_confirm", () => "button_confirm"));
            var button_cancel = ExpressionHelper.ToString(dict.GetValueOrDefault("button_cancel", () => "button_cancel"));

            // This check runs only after parameter 0 has been evaluated into the dictionary, so
            // that evaluation still happens when the call is rejected here.
            if ( !context.IsAsync() ) {
                context.AddLog(LogLevel.ERROR, 0, () => "Asynchronous operators like " + this.Operator + " can only be used in an asynchronous context. " + Environment.StackTrace);
                return null;
            }

            // block until we get a response: we are in an asynchronous contect (e.g. during onstart
            // of report definitions), because the context sets the is_async flag to true if we should be calling methods
            // like this, and the caller is calling us asynchronously,

            var waiter = new ManualResetEventSlim(false);

            // The result handler writes this and the method reads it only after the waiter is
            // signalled, which the handler does last.
            object ret = null;

            var parameters = new ConfirmDialogParameters(window)
            {
                Title = title,
                Message = message,
                ButtonConfirm = button_confirm,
                ButtonCancel = button_cancel,
                HandleResult = (res) => {
                    Tasks.Forget(Task.Run(async () => {
                        try
                        {
                            // The callback is looked up only when the dialog reports a result, and
                            // it must have one of the two delegate shapes below. Any other value,
                            // including a missing entry, goes to the error branch and leaves ret
                            // null.
                            var cb = (dict.TryGetValue("handle_result", out var cb_raw) ? cb_raw : null);
                            if (cb is Func<object, Task<object>> cb_task)
                            { 
                                ret = await cb_task(res);
                            }
                            else if(cb is Func<object, object> cb_fn)
                            { 
                                ret = cb_fn(res);
                            }
                            else
                            {
                                context.AddLog(LogLevel.ERROR, 0, () => "No handle_result parameter was found for " + this.Operator + ". " + Environment.StackTrace);
                            }
                        }
                        catch (Exception ex)
                        {
                            context.AddLog(LogLevel.ERROR, 0, () => string.Format("Error during dialog result handling: {0}", ex));
                        }
                        finally
                        {
                            // Set in finally so the blocked method resumes whether the callback
                            // succeeded, threw or was missing.
                            waiter.Set();
                        }
                    }));
                }
            };

            // open message dialog (synchronous operation on this synchronous thread)
            Dialogs.OpenConfirmDialog(parameters);

            // wait until the dialog result is available
            waiter.Wait();

            return ret;
        }
    }
}
