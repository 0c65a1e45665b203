using System.Threading.Tasks;
using System.Linq;

using ALVITIA.Expressions.Reflection;

namespace ALVITIA.Expressions
{
  #region Exported Expression Classes

  [Expression(name: "STATIC")]
  public sealed class StaticExpression : BaseExpression
  {
    #region Constructors

    /// <summary>
    /// The expression will not be evaluated on creation or loading. It will only be
    /// evaluated when the expression is being executed.
    /// </summary>
    public StaticExpression(string @operator, ExpressionSource source) : base(@operator, source)
    { }

    #endregion

    #region Methods

    protected override async Task<object> _executeAsync(ExpressionInterpreter.Interpreter interpreter)
    {
      var context = interpreter.Context;
      var expression = interpreter.Expression;

      object type_id_obj = await interpreter.evaluate_param_async(0);

      // ToType can yield several types for one id, and only the first is used.
      System.Type type = ExpressionHelper.ToType(context, type_id_obj).FirstOrDefault();

      if (type != null)
      {
        return new Static(ExpressionReflectionType.Get(type));
      }

      // An id that resolves to no type gives null, and no error is logged.
      return null;
    }

    #endregion
  }

  #endregion
}
