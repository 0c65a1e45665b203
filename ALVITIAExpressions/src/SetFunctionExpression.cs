using System.Threading.Tasks;

namespace ALVITIA.Expressions
{
  #region Exported Expression Classes

  /// <summary>
  /// Declares a function. Executing it only registers the declaration; the function itself runs
  /// later through the expression built by GetExecuteExpression.
  /// </summary>
  [Expression(name: "SETFUNCTION", aliases: new[] { "SETFUNC" })]
  public sealed class SetFunctionExpression : BaseExpression, ISetFunctionExpression
  {
    #region Constructors

    /// <summary>
    /// The expression will not be evaluated on creation or loading. It will only be
    /// evaluated when the expression is being executed.
    /// </summary>
    public SetFunctionExpression(string @operator, ExpressionSource source) : base(@operator, source)
    { }

    #endregion

    #region Methods

    protected override async Task<object> _executeAsync(ExpressionInterpreter.Interpreter interpreter)
    {
      // The context must also implement IExpressionDeclarationCollector, or the cast below throws
      // InvalidCastException.
      IExpressionContext context = interpreter.Context;

      // NOTE:
      // The body is not evaluated on execution because the function isn't
      // actually executed here. This expression more or less stores this
      // function set here within the current context.

      ((IExpressionDeclarationCollector)context).AddFunction(this);

      // Returning the name gives the declaration a usable value inside an enclosing expression.
      return this.GetFunctionName();
    }

    /// <summary>
    /// Returns an execute-function-expression ready for execution based on this function expression.
    /// </summary>
    public IExecuteFunctionExpression GetExecuteExpression()
    {
      // Keeps this declaration's Source and every parameter at the same index, so the built
      // expression gets the same name, arguments and body.
      var ret = new ExecuteFunctionExpression(@operator: "EXECUTEFUNCTION", source: this.Source);

      foreach( var param in _parameters.Entries() )
      {
        int param_index = param.Item1;
        object param_value = param.Item2;

        ret.SetParamValue(param_index: param_index, value: param_value);
      }

      return ret;
    }

    protected override string _getDescription()
    {
      return $"Function \"{this.GetFunctionName()}\"";
    }

    #endregion
  }

  #endregion
}
