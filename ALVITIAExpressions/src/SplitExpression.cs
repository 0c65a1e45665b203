/*
 * Implements SPLIT: parameter 0 is the separator and parameter 1 the text, each turned into a
 * string with null replaced by an empty string, and the result is a string array of the pieces.
 */
using System.Threading.Tasks;

using ALVITIA.Expressions.Reflection;

namespace ALVITIA.Expressions
{
  #region Exported Expression Classes

  [Expression(name: @"SPLIT")]
  public sealed class SplitExpression : BaseExpression
  {
    #region Constructors

    public SplitExpression(string @operator, ExpressionSource source) : base(@operator, source)
    { }

    #endregion

    #region Methods

    protected override async Task<object> _executeAsync(ExpressionInterpreter.Interpreter interpreter)
    {
      IExpressionContext context = interpreter.Context;
      IExpression expression = interpreter.Expression;

      string sep1 = ExpressionHelper.ToString(await interpreter.evaluate_param_async(0)) ?? string.Empty;
      string s = ExpressionHelper.ToString(await interpreter.evaluate_param_async(1)) ?? string.Empty;

      // RemoveEmptyEntries drops empty pieces, so "a,,b" split on "," gives ["a", "b"] rather than
      // three entries.
      return s.Split(new[] { sep1 }, System.StringSplitOptions.RemoveEmptyEntries);
    }

    #endregion
  }

  #endregion
}
