using System.Threading.Tasks;

namespace ALVITIA.Expressions
{
  #region Exported Expression Classes

  /// <summary>
  /// Registered under SETHOOK, but executing it evaluates none of its parameters and always returns
  /// null.
  /// </summary>
  [Expression(name: "SETHOOK")]
  public sealed class SetHookExpression : BaseExpression
  {
    #region Constructors

    /// <summary>
    /// The expression will not be evaluated on creation or loading. It will only be
    /// evaluated when the expression is being executed.
    /// </summary>
    public SetHookExpression(string @operator, ExpressionSource source) : base(@operator, source)
    { }

    #endregion

    #region Methods

    protected override async Task<object> _executeAsync(ExpressionInterpreter.Interpreter interpreter)
    {
      IExpressionContext context = interpreter.Context;
      IExpression expression = interpreter.Expression;

      return null;
    }

    #endregion
  }

  #endregion
}
