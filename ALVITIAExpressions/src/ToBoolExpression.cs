/*
 * Implements TOBOOL, which evaluates parameter 0 and returns ExpressionHelper.ToBool applied to
 * the result; this class defines no SQL form.
 */
using System.Threading.Tasks;

namespace ALVITIA.Expressions
{
  #region Exported Expression Classes

  [Expression(name : "TOBOOL" )]
  public sealed class ToBoolExpression : BaseExpression
  {
    #region Constructors

    public ToBoolExpression(string @operator, ExpressionSource source) : base(@operator, source)
    { }

    #endregion

    #region Methods

    protected override async Task<object> _executeAsync(ExpressionInterpreter.Interpreter interpreter)
    {
      IExpressionContext context = interpreter.Context;
      IExpression expression = interpreter.Expression;

      return ExpressionHelper.ToBool(await interpreter.evaluate_param_async(0));
    }

    #endregion
  }

  #endregion
}
