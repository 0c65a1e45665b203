/*
 * Implements SENDMAIL: it converts the first parameter to a dictionary, writes it as JSON to the
 * state log and returns the same dictionary. This code itself sends no mail.
 */
using System;
using System.Threading.Tasks;
using ALVITIA.WindowsApp;
using static ALVITIA.Expressions.ExpressionInterpreter;

namespace ALVITIA.Expressions
{
    /// <summary>
    /// SENDMAIL(...) Send mail, for reports only at the moment. Returns JSON object containing the parameters.
    /// </summary>        
    public sealed class SendMailExpression : BaseExpression
    {
        public SendMailExpression(string @operator, ExpressionSource source)
            : base(@operator, source)
        {
        }

        protected override async Task<object> _executeAsync(Interpreter interpreter)
        {   
            var context = interpreter.Context;
            var expression = interpreter.Expression;

            var dict = ExpressionHelper.ToDictionary(await interpreter.evaluate_param_async(0));
            var params_json = ExpressionHelper.ToJson(dict);
            // The JSON text is used only for this log line; callers receive the dictionary, not
            // the JSON string.
            Log.State("Send mail: " + params_json);
            return dict;
        }
    }
}
