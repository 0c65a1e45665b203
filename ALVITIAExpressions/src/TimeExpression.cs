/*
 * Implements TIME, which reads no parameters and yields the current Unix time in whole seconds as
 * a decimal string, both when interpreted and when compiled to SQL.
 */
using System.Threading.Tasks;

using ALVITIA.Expressions.Reflection;

namespace ALVITIA.Expressions
{
  #region Exported Expression Classes

  [Expression(name: @"TIME")]
  public sealed class TimeExpression : BaseExpression
  {
    #region Constructors

    public TimeExpression(string @operator, ExpressionSource source) : base(@operator, source)
    { }

    #endregion

    #region Methods

    protected override async Task<object> _executeAsync(ExpressionInterpreter.Interpreter interpreter)
    {
      IExpressionContext context = interpreter.Context;
      IExpression expression = interpreter.Expression;

      return $"{UnixTimestamp.Now.UnixTimeSeconds}";
    }

    protected override async Task<string> _compileSqlAsync(ExpressionCompiler.SqlCompiler compiler)
    {
      IExpressionContext context = compiler.Context;
      IExpression expression = compiler.Expression;

      // For SQL the timestamp is read once at compile time and embedded as a literal, so the query
      // carries that fixed value.
      return $"{UnixTimestamp.Now.UnixTimeSeconds}";
    }

    #endregion
  }

  #endregion
}
