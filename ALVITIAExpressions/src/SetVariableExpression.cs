/*
 * Implements SETVAR and its alias SETVARIABLE: parameter 0 gives the variable name, parameter 1
 * the value and parameter 2 an optional scope, and the value is stored in the interpreter's
 * context under that name. A non-empty scope must equal the name of a VariableScope member, or an
 * error is logged and nothing is stored. The evaluated value is returned on every path, so the
 * expression can sit inside a larger one.
 */
using System.Linq;
using System.Threading.Tasks;

using ALVITIA.Expressions.Reflection;

namespace ALVITIA.Expressions
{
  #region Exported Expression Classes

  [Expression(name: "SETVAR", aliases: new[] { "SETVARIABLE" })]
  public sealed class SetVariableExpression : BaseExpression
  {
    #region Constructors

    /// <summary>
    /// The expression will not be evaluated on creation or loading. It will only be
    /// evaluated when the expression is being executed.
    /// </summary>
    public SetVariableExpression(string @operator, ExpressionSource source) : base(@operator, source)
    { }

    #endregion

    #region Methods

    protected override async Task<object> _executeAsync(ExpressionInterpreter.Interpreter interpreter)
    {
      IExpressionContext context = interpreter.Context;
      IExpression expression = interpreter.Expression;

      string variable_name = ExpressionHelper.ToString(await interpreter.evaluate_param_async(0));
      object variable_value = (await interpreter.evaluate_param_async(1)); // We only evaluate it but we need not to preserve the type info
      string scope = string.Empty;

      // The assignment inside the condition keeps the scope text; when it is null or empty,
      // validation is skipped and it goes to ToVariableScope as it is.
      if( !string.IsNullOrEmpty(scope = ExpressionHelper.ToString(await interpreter.evaluate_param_async(2))) )
      {
        if( !scope.IsAny(values: System.Enum.GetValues(typeof(VariableScope)).Cast<VariableScope>().Select(v => v.ToString())) )
        {
          context.AddLog(LogLevel.ERROR, LOG_GROUP, $"Scope of variable \"{variable_name}\" is not valid: \"{scope}\" (must be: {System.Enum.GetValues(typeof(VariableScope)).Cast<VariableScope>().Join(", ")}");
          return variable_value;
        }
      }

      context.AddLog(LogLevel.DEBUG, ExpressionDebugEntryType.VARIABLE_SET, () => $"Expression: Set variable \"{variable_name}\" to {ExpressionHelper.FormatForDebugOutput(variable_value)}");

      context.SetVariable(name: variable_name, value: variable_value, scope: scope.ToVariableScope());
      
      return variable_value;
    }

    #endregion
  }

  #endregion
}
