/*
 * Implements OpenMessageDialog: it takes a dictionary as its single parameter, reads the title and
 * message from it, shows a message box and returns null. Unlike the confirm dialog, it neither
 * waits for a user response nor checks for an asynchronous context.
 */
using System;
using System.Threading.Tasks;
using ALVITIA;
using ALVITIA.WindowsApp;
using ALVITIA.Standard;
using static ALVITIA.Expressions.ExpressionInterpreter;

namespace ALVITIA.Expressions
{
    /// <summary>
    /// OpenMessageDialog(title/string, message/string)
    /// </summary>
    public sealed class OpenMessageDialogExpression : BaseExpression
    {
        public OpenMessageDialogExpression(string @operator, ExpressionSource source)
            : base(@operator, source)
        {
        }

        protected override async Task<object> _executeAsync(Interpreter interpreter)
        {   
            var context = interpreter.Context;
            var expression = interpreter.Expression;

            // get parameters by name    
            var dict = ExpressionHelper.ToDictionary(await interpreter.evaluate_param_async(0));

            // A missing key falls back to the key name, so a dictionary with no "title" entry
            // gives the caption title.
            var title = ExpressionHelper.ToString(dict.TryGetValue("title", out var title_raw) ? title_raw : "title");
            var message = ExpressionHelper.ToString(dict.TryGetValue("message", out var message_raw) ? message_raw : "message");

            Dialogs.OpenMessageBox(null, title, message);
            
            return null;
        }
    }
}
