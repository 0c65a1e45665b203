/*
 * Implements STRTOLOWER and its aliases LOWERSTR and STRLOWER: the run-time form converts
 * parameter 0 to a string and returns it lower-cased with the current culture, and the SQL form
 * wraps the compiled parameter in a LOWER call.
 */
using System.Threading.Tasks;

using ALVITIA.Expressions.Reflection;

namespace ALVITIA.Expressions
{
  #region Exported Expression Classes

  [Expression(name: "STRTOLOWER", aliases: new[] { "LOWERSTR", "STRLOWER" })]
  public sealed class StrToLowerExpression : BaseExpression
  {
    #region Constructors

    public StrToLowerExpression(string @operator, ExpressionSource source) : base(@operator, source)
    { }

    #endregion

    #region Methods

    protected override async Task<object> _executeAsync(ExpressionInterpreter.Interpreter interpreter)
    {
      IExpressionContext context = interpreter.Context;
      IExpression expression = interpreter.Expression;

      string value = ExpressionHelper.ToString(await interpreter.evaluate_param_async(0));

      return value.ToLower();
    }

    protected override async Task<string> _compileSqlAsync(ExpressionCompiler.SqlCompiler compiler)
    {
      IExpressionContext context = compiler.Context;
      IExpression expression = compiler.Expression;

      object var_ref = await compiler.evaluate_param_async(0);

      // The parameter is already compiled SQL text and is inserted as it is, so a compiled column
      // reference name becomes (LOWER(name)).
      return $"(LOWER({ExpressionHelper.ToString(var_ref)}))";
    }

    #endregion
  }

  #endregion
}
