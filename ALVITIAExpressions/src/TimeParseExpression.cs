/*
 * Implements TIMEPARSE, which turns parameter 0 into a UnixTimestamp by trying, in order, a plain
 * count of seconds, three day-first patterns and general invariant-culture parsing, falling back
 * to the epoch when none matches or parsing throws. The SQL form builds a CASE expression that
 * reorders day-first text into an ISO date for SQLite and otherwise reads the value as Unix
 * seconds or as a date string.
 */
using System.Threading.Tasks;
using System.Globalization;

using ALVITIA.Expressions.Reflection;

namespace ALVITIA.Expressions
{
  #region Exported Expression Classes

  [Expression(name: @"TIMEPARSE")]
  public sealed class TimeParseExpression : BaseExpression
  {
    #region Constructors

    public TimeParseExpression(string @operator, ExpressionSource source) : base(@operator, source)
    { }

    #endregion

    #region Methods

    protected override async Task<object> _executeAsync(ExpressionInterpreter.Interpreter interpreter)
    {
      IExpressionContext context = interpreter.Context;
      IExpression expression = interpreter.Expression;

      object value_obj = await interpreter.evaluate_param_async(0);
      string value = ExpressionHelper.ToString(value_obj);

      UnixTimestamp ret_ts;

      try
      {
        // A value counts as seconds only if converting it with ToLong and back to a string
        // reproduces the exact input text; anything else goes on to the date patterns.
        if (value.ToLong().ToString() == value)
        {
          ret_ts = UnixTimestamp.FromUnixTimeSeconds(unixTimeSeconds: value.ToLong());
        }
        else if (System.DateTime.TryParseExact(s: value ?? string.Empty, "dd.MM.yyyy", provider: CultureInfo.InvariantCulture, style: DateTimeStyles.AssumeUniversal, result: out System.DateTime res1) && res1 != System.DateTime.MinValue)
        {
          // With AssumeUniversal and no AdjustToUniversal the parser returns the time converted to
          // local, and ToUniversalTime turns it back, so the text is taken as UTC wall-clock time.
          ret_ts = UnixTimestamp.FromDateTime(res1.ToUniversalTime());
        }
        else if (System.DateTime.TryParseExact(s: value ?? string.Empty, "dd.MM.yyyy HH:mm", provider: CultureInfo.InvariantCulture, style: DateTimeStyles.AssumeUniversal, result: out System.DateTime res2) && res2 != System.DateTime.MinValue)
        {
          ret_ts = UnixTimestamp.FromDateTime(res2.ToUniversalTime());
        }
        else if (System.DateTime.TryParseExact(s: value ?? string.Empty, "dd.MM.yyyy HH:mm:ss", provider: CultureInfo.InvariantCulture, style: DateTimeStyles.AssumeUniversal, result: out System.DateTime res3) && res3 != System.DateTime.MinValue)
        {
          ret_ts = UnixTimestamp.FromDateTime(res3.ToUniversalTime());
        }
        else if (System.DateTime.TryParse(s: value ?? string.Empty, provider: CultureInfo.InvariantCulture, styles: DateTimeStyles.AssumeUniversal, result: out System.DateTime res4) && res4 != System.DateTime.MinValue)
        {
          ret_ts = UnixTimestamp.FromDateTime(res4.ToUniversalTime());
        }
        else
        {
          // Input that fits none of the forms yields the epoch instead of an error.
          ret_ts = UnixTimestamp.Epoch;
        }
      }
      catch (System.Exception e)
      {
        context.AddLog(LogLevel.ERROR, LOG_GROUP, $"Error while parsing datetime string into unix timestamp {value}: {e}");
        ret_ts = UnixTimestamp.Epoch;
      }

      context.AddLog(LogLevel.DEBUG, LOG_GROUP, () => $"datetime parsed: '{value}' => '{ret_ts}'");
      
      return ret_ts;
    }

    protected override async Task<string> _compileSqlAsync(ExpressionCompiler.SqlCompiler compiler)
    {
      IExpressionContext context = compiler.Context;
      IExpression expression = compiler.Expression;

      var p = await compiler.evaluate_param_async(0);
      // GLOB matches text starting with two digits, a dot, two digits, a dot and four digits;
      // substr then rebuilds it as yyyy-MM-dd followed by everything from position 11, so
      // "dd.MM.yyyy HH:mm" becomes "yyyy-MM-dd HH:mm".
      return $"CASE WHEN {p} GLOB '[0-9][0-9].[0-9][0-9].[0-9][0-9][0-9][0-9]*' THEN datetime(substr({p}, 7, 4) || '-' || substr({p}, 4, 2) || '-' || substr({p}, 1, 2) || substr({p}, 11)) ELSE COALESCE(datetime({p}, 'unixepoch'), datetime({p})) END";
    }

    #endregion
  }

  #endregion
}
