/*
 * Implements SUBSTRING: parameter 0 is the text, parameter 1 the zero-based start index and
 * parameter 2 the length, both numbers read as long and cast to int.
 */
using System.Threading.Tasks;

using ALVITIA.Expressions.Reflection;

namespace ALVITIA.Expressions
{
  #region Exported Expression Classes

  [Expression(name: @"SUBSTRING")]
  public sealed class SubstringExpression : BaseExpression
  {
    #region Constructors

    public SubstringExpression(string @operator, ExpressionSource source) : base(@operator, source)
    { }

    #endregion

    #region Methods

    protected override async Task<object> _executeAsync(ExpressionInterpreter.Interpreter interpreter)
    {
      IExpressionContext context = interpreter.Context;
      IExpression expression = interpreter.Expression;

      string s = ExpressionHelper.ToString(await interpreter.evaluate_param_async(0));
      int startIndex = (int)ExpressionHelper.ToLong(await interpreter.evaluate_param_async(1));
      int length = (int)ExpressionHelper.ToLong(await interpreter.evaluate_param_async(2));

      // Example: "expression" with 2 and 3 gives "pre"; a start or length that reaches past the
      // end of the text makes String.Substring throw.
      return s.Substring(startIndex, length);
    }

    #endregion
  }

  #endregion
}
