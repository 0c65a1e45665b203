/*
 * Implements STARTSWITH in two forms: at run time it returns a bool telling whether parameter 0,
 * read as a string, begins with parameter 1, and for SQL it builds a LIKE comparison from the
 * already compiled parameter texts.
 */
using System.Threading.Tasks;

using ALVITIA.Expressions.Reflection;

namespace ALVITIA.Expressions
{
  #region Exported Expression Classes

  [Expression(name: "STARTSWITH")]
  public sealed class StartswithExpression : BaseExpression
  {
    #region Constructors

    /// <summary>
    /// The expression will not be evaluated on creation or loading. It will only be
    /// evaluated when the expression is being executed.
    /// </summary>
    public StartswithExpression(string @operator, ExpressionSource source) : base(@operator, source)
    { }

    #endregion

    #region Methods

    protected override async Task<object> _executeAsync(ExpressionInterpreter.Interpreter interpreter)
    {
      IExpressionContext context = interpreter.Context;
      IExpression expression = interpreter.Expression;

      string value = ExpressionHelper.ToString(await interpreter.evaluate_param_async(0));
      string prefix = ExpressionHelper.ToString(await interpreter.evaluate_param_async(1));
      
      // The comparison ignores case under the invariant culture, so "Hello" with the prefix "he"
      // gives true.
      return (value.StartsWith(prefix, System.StringComparison.InvariantCultureIgnoreCase));
    }

    protected override async Task<string> _compileSqlAsync(ExpressionCompiler.SqlCompiler compiler)
    {
      IExpressionContext context = compiler.Context;
      IExpression expression = compiler.Expression;

      string value = ExpressionHelper.ToString(await compiler.evaluate_param_async(0));
      string prefix = ExpressionHelper.ToString(await compiler.evaluate_param_async(1));
      
      // The compiled prefix is concatenated with a percent wildcard, so the LIKE pattern matches
      // any text that begins with the prefix.
      return $"({value} LIKE {prefix} || \"%\")";
    }

    #endregion
  }

  #endregion
}
