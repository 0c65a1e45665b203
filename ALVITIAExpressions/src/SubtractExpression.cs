/*
 * Implements the "-" operator: the run-time form hands every parameter, starting at index 0, to
 * link_all_params_async with a lambda that subtracts as doubles, and the SQL form uses the same
 * helper to join the compiled texts with the operator and wraps the result in parentheses.
 */
using System.Threading.Tasks;

using ALVITIA.Expressions.Reflection;

namespace ALVITIA.Expressions
{
  #region Exported Expression Classes

  [Expression(name: "-")]
  public sealed class SubtractExpression : BaseExpression
  {
    #region Constructors

    /// <summary>
    /// The expression will not be evaluated on creation or loading. It will only be
    /// evaluated when the expression is being executed.
    /// </summary>
    public SubtractExpression(string @operator, ExpressionSource source) : base(@operator, source)
    { }

    #endregion

    #region Methods

    protected override async Task<object> _executeAsync(ExpressionInterpreter.Interpreter interpreter)
    {
      IExpressionContext context = interpreter.Context;
      IExpression expression = interpreter.Expression;

      return await interpreter.link_all_params_async(
        0, (a, b) =>
        {
          // Both operands are converted to double, so integer inputs still give a double, for
          // example 7 and 2 give 5.0.
          return ExpressionHelper.ToDouble(a) - ExpressionHelper.ToDouble(b);
        });
    }

    protected override async Task<string> _compileSqlAsync(ExpressionCompiler.SqlCompiler compiler)
    {
      IExpressionContext context = compiler.Context;
      IExpression expression = compiler.Expression;

      object value = await compiler.link_all_params_async(
        0, (a, b) =>
        {
          // This class is registered only under "-", so operands a and b become the text "a - b".
          return ($"{ExpressionHelper.ToString(a)} {expression.Operator} {ExpressionHelper.ToString(b)}");
        });

      return $"({value})";
    }

    #endregion
  }

  #endregion
}
