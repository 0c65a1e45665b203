using System.Linq;
using System.Threading.Tasks;

using ALVITIA.Expressions.Reflection;

namespace ALVITIA.Expressions
{
  #region Exported Expression Classes

  /// <summary>
  /// Sets a named member on an object. Parameter 0 is the target, 1 the member name and 2 the new
  /// value. Returns the target after the assignment.
  /// </summary>
  [Expression(name: "SETFIELD")]
  public sealed class SetFieldExpression : BaseExpression
  {
    #region Constructors

    public SetFieldExpression(string @operator, ExpressionSource source) : base(@operator, source)
    { }

    #endregion

    #region Methods

    protected override async Task<object> _executeAsync(ExpressionInterpreter.Interpreter interpreter)
    {
      IExpressionContext context = interpreter.Context;
      IExpression expression = interpreter.Expression;

      object prop_obj = await interpreter.evaluate_param_async(0);
      string prop_name_given = ExpressionHelper.ToString(await interpreter.evaluate_param_async(1));
      object prop_value = await interpreter.evaluate_param_async(2); // New value to be set

      // A field access expression uses the expression system call operator which
      // can be quite inconvenient when you need to access the field with a simple name.
      // If the object is of a known type we can use the Reflection interface to retrieve
      // a property with the same name but with all upper case characters.

      System.Collections.Immutable.ImmutableArray<string> possible_prop_names = ExpressionHelper.GetPropertyNamePossibilities(prop_obj: prop_obj, prop_name_given: prop_name_given);

      bool success = false;

      // Candidate names are tried in order, and the first one the helper accepts wins. Later
      // candidates are not tried.
      foreach (string prop_name_guess in possible_prop_names)
      {
        if (ExpressionHelper.TrySetPropertyValue(
          prop_obj: ref prop_obj,
          prop_name: prop_name_guess,
          prop_value: prop_value))
        {
          success = true;
          break;
        }
      }

      // When the target came from a plain variable reference, the variable is reassigned with
      // prop_obj, because the by-ref call may have replaced the instance. This happens even when
      // no candidate succeeded.
      if (interpreter.get_param_value(0) is GetVariableExpression variable_expr)
      {
        string var_name = ExpressionHelper.ToString(await variable_expr.GetParamProcessedAsync(context, 0));

        context.SetVariable($"{var_name}", prop_obj);
      }

      if (!success)
      {
        // Distinct keeps the message short when the candidate names repeat.
        context.AddLog(LogLevel.ERROR, LOG_GROUP, () => $"Could not find a property called {possible_prop_names.Distinct().Select(p => $"'{p}'").Join(" or ")} on object '{prop_obj}' of type '{prop_obj?.GetType().Name}': {System.Environment.StackTrace}");
      }

      return prop_obj;
    }

    #endregion
  }

  #endregion
}
