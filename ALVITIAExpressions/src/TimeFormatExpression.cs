/*
 * Implements TIMEFORMAT and four aliases that turn a Unix timestamp in seconds, read from
 * parameter 0, into text. The operator name picks the format: the LOCAL forms use
 * UnixTimestamp.FormatLocal_Current, the INTERNATIONAL forms use fixed year-first patterns, and
 * plain TIMEFORMAT takes a .NET format string from parameter 1. The SQL form ignores the operator
 * and emits a SQLite datetime call on the compiled parameter.
 */
using System.Threading.Tasks;

using ALVITIA.Expressions.Reflection;

namespace ALVITIA.Expressions
{
  #region Exported Expression Classes

  [Expression(name: @"TIMEFORMAT", aliases: new[] { @"TIMEFORMATLOCAL", @"TIMEFORMATINTERNATIONAL", @"DATEFORMATLOCAL", @"DATEFORMATINTERNATIONAL" })]
  public sealed class TimeFormatExpression : BaseExpression
  {
    #region Constructors

    /// <summary>
    /// The expression will not be evaluated on creation or loading. It will only be
    /// evaluated when the expression is being executed.
    /// </summary>
    public TimeFormatExpression(string @operator, ExpressionSource source) : base(@operator, source)
    { }

    #endregion

    #region Methods

    protected override async Task<object> _executeAsync(ExpressionInterpreter.Interpreter interpreter)
    {
      IExpressionContext context = interpreter.Context;
      IExpression expression = interpreter.Expression;

      UnixTimestamp ts = UnixTimestamp.FromUnixTimeSeconds(unixTimeSeconds: ExpressionHelper.ToLong(await interpreter.evaluate_param_async(0)));

      if (expression.Operator == "TIMEFORMATLOCAL")
      {
        return ts.DateTime.ToLocalTime().ToString(UnixTimestamp.FormatLocal_Current);
      }
      else if (expression.Operator == "TIMEFORMATINTERNATIONAL")
      {
        return ts.DateTime.ToLocalTime().ToString("yyyy-MM-dd HH:mm:ss");
      }
      else if (expression.Operator == "DATEFORMATLOCAL")
      {
        // The date-only form keeps the part of the local pattern before its first space, so a
        // pattern "dd.MM.yyyy HH:mm" would become "dd.MM.yyyy".
        return ts.DateTime.ToLocalTime().ToString(UnixTimestamp.FormatLocal_Current.Split(' ')[0]);
      }
      else if (expression.Operator == "DATEFORMATINTERNATIONAL")
      {
        return ts.DateTime.ToLocalTime().ToString("yyyy-MM-dd");
      }

      string format = ExpressionHelper.ToString(await interpreter.evaluate_param_async(1));

      if (!string.IsNullOrEmpty(format))
      {
        try
        {
          // Unlike the alias branches, the custom format is applied to ts.DateTime without a
          // conversion to local time.
          return ts.DateTime.ToString(format);
        }
        catch (System.Exception e)
        {
          context.AddLog(LogLevel.ERROR, LOG_GROUP, $"Error while formatting unix timestamp {ts} according to format {format}: {e}");
        }
      }

      // Reached when no format is given or formatting threw and was logged; FormatInternational is
      // the fallback.
      return ts.FormatInternational();
    }

    protected override async Task<string> _compileSqlAsync(ExpressionCompiler.SqlCompiler compiler)
    {
      IExpressionContext context = compiler.Context;
      IExpression expression = compiler.Expression;
      
      return $"datetime({await compiler.evaluate_param_async(0)}, 'unixepoch')";
    }

    #endregion
  }

  #endregion
}
