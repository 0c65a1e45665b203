/*
 * Reads a function expression's name, body and arguments from its int-keyed Parameters. The name
 * sits at the smallest key, the body at the largest, and every entry in between is an argument.
 */
using System.Linq;
using System.Collections.Immutable;

namespace ALVITIA.Expressions
{
  public static class FunctionExpressionExtensions
  {
    /// <summary>
    /// One parameter is enough for a name; with none, the default Identifier is returned.
    /// </summary>
    public static Identifier GetFunctionName(this IBaseFunctionExpression expression)
    {
      var parameters = expression.Parameters;
      if (parameters.Count >= 1)
      {
        int key = parameters.MinKey;
        var val = parameters[key];
        return ExpressionHelper.ToString(val);
      }

      return default(Identifier);
    }

    /// <summary>
    /// Needs at least two parameters, so a lone parameter is read as the name and never as the
    /// body.
    /// </summary>
    public static object GetFunctionBody(this IBaseFunctionExpression expression)
    {
      var parameters = expression.Parameters;
      if (parameters.Count >= 2)
      {
        int key = parameters.MaxKey;
        return parameters[key];
      }

      return null;
    }

    /// <summary>
    /// Arguments are renumbered relative to the first in-between key enumerated, and gaps are kept.
    /// Keys 0, 1, 3 and 5 give name 0, body 5 and arguments 0 and 2. Fewer than three parameters
    /// give an empty dictionary.
    /// </summary>
    public static ImmutableDictionary<int, object> GetFunctionParameters(this IBaseFunctionExpression expression)
    {
      var parameters = expression.Parameters;
      var ret = ImmutableDictionary<int, object>.Empty;
      if (parameters.Count >= 3)
      {
        int name_index = parameters.MinKey;
        int body_index = parameters.MaxKey;

        int zero_index = -1;
        foreach (var kvp in parameters.Entries().Where(e => e.Key != name_index && e.Key != body_index))
        {
          int index = kvp.Key;
          object val = kvp.Value;

          if (zero_index == -1)
          {
            zero_index = index;
          }

          ret = ret.SetItem(index - zero_index, val);
        }
      }

      return ret;
    }
  }
}
