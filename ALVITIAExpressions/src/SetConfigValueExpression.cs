/*
 * Implements SET_CONFIG_VALUE: it stores a key/value pair in the settings reached through the
 * context's wrapper and returns the stored value.
 */
using System;
using System.Threading.Tasks;
using ALVITIA;
using ALVITIA.Standard;
using ALVITIA.WindowsApp;
using static ALVITIA.Expressions.ExpressionInterpreter;

namespace ALVITIA.Expressions
{
    /// <summary>
    /// SET_CONFIG_VALUE(key, value) Sets a configuration value (user settings) 
    /// </summary>
    public sealed class SetConfigValueExpression : BaseExpression
    {
        public SetConfigValueExpression(string @operator, ExpressionSource source)
            : base(@operator, source)
        {
        }

        protected override async Task<object> _executeAsync(Interpreter interpreter)
        {
            var context = interpreter.Context;
            var expression = interpreter.Expression;

            // Both key and value are converted to strings first, so a number passed as the value
            // is stored and returned as its text form.
            var settings_key = ExpressionHelper.ToString(await interpreter.evaluate_param_async(0));
            var settings_value = ExpressionHelper.ToString(await interpreter.evaluate_param_async(1));
            // The strings are cast to SettingsKey and SettingsValue through those types'
            // conversions before being passed to Set.
            context.Wrapper.Settings().Set((SettingsKey)settings_key, (SettingsValue)settings_value);
            return settings_value;
        }
    }
}
