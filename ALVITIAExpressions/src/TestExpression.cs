/*
 * Defines a TEST declaration that compares two bodies rather than computing a value: parameter 0
 * is the test name, parameter 1 the comparison operator, and parameters 2 and 3 the actual and
 * expected bodies. RunAsync evaluates both bodies, formats each result with FormatForDebugOutput,
 * compares the two strings with == or != and packs the outcome into a TestResult. Executing the
 * expression in normal evaluation returns null, so the bodies are evaluated only through RunAsync.
 */
using System.Threading.Tasks;
using System.Collections.Immutable;
using System.Collections.Generic;

using ALVITIA.Expressions.Reflection;

namespace ALVITIA.Expressions
{
  #region Exported Expression Classes

  [Expression(name: @"TEST")]
  public sealed class TestExpression : BaseExpression, ITestExpression
  {
    #region Properties

    public string TestName
    {
      get
      {
        // A missing name parameter yields an empty string rather than null.
        if (!_parameters.TryGetValue(0, out object value))
        {
          return string.Empty;
        }

        // ExpressionHelper.ToString is reached only when the stored value is null or its ToString
        // returns null.
        return value?.ToString() ?? ExpressionHelper.ToString(value);
      }
    }

    public string TestOperator
    {
      get
      {
        if (!_parameters.TryGetValue(1, out object value))
        {
          // Without an operator parameter the test checks for equality.
          return @"==";
        }

        return value?.ToString() ?? ExpressionHelper.ToString(value);
      }
    }

    public object BodyActual
    {
      // A missing body becomes an empty string, which _evaluateBodyAsync returns unchanged as a
      // literal result.
      get => _parameters.TryGetValue(2, out object body) ? body : string.Empty; // Must be a lambda body
    }

    public object BodyExpected
    {
      get => _parameters.TryGetValue(3, out object body) ? body : string.Empty; // Must be a lambda body
    }

    #endregion

    #region Constructors

    public TestExpression(string @operator, ExpressionSource source) : base(@operator, source)
    { }

    #endregion

    #region Methods

    public async Task<TestResult> RunAsync(IExpressionContext context)
    {
      List<string> errors = new List<string>();
      bool success = false;
      string value_actual;
      string value_expected;

      // Any operator other than "!=", including an unknown one, lands in the default case and is
      // handled as "==".
      switch (this.TestOperator)
      {
        case "!=":
          // Each body gets its own ExpressionSource carrying the test name and ACTUAL or EXPECTED,
          // so the two evaluations run under distinguishable sources.
          value_actual = ExpressionHelper.FormatForDebugOutput(await this._evaluateBodyAsync(context, this.BodyActual, new ExpressionSource()
          {
            TestName = this.TestName,
            TestBody = @"ACTUAL"
          }));
          value_expected = ExpressionHelper.FormatForDebugOutput(await this._evaluateBodyAsync(context, this.BodyExpected, new ExpressionSource()
          {
            TestName = this.TestName,
            TestBody = @"EXPECTED"
          }));

          // The comparison is on formatted strings, not raw values, so a number 1 and a string "1"
          // count as equal whenever FormatForDebugOutput renders them alike.
          if (value_actual != value_expected)
          {
            success = true;
          }
          else
          {
            errors.Add($"Result \"{value_actual}\" should not be equal to \"{value_expected}\", but it is.");
          }
          break;

        default:
        case "==":
          value_actual = ExpressionHelper.FormatForDebugOutput(await this._evaluateBodyAsync(context, this.BodyActual, new ExpressionSource()
          {
            TestName = this.TestName,
            TestBody = @"ACTUAL"
          }));
          value_expected = ExpressionHelper.FormatForDebugOutput(await this._evaluateBodyAsync(context, this.BodyExpected, new ExpressionSource()
          {
            TestName = this.TestName,
            TestBody = @"EXPECTED"
          }));

          if (value_actual == value_expected)
          {
            success = true;
          }
          else
          {
            errors.Add($"Result \"{value_actual}\" does not match the expected result \"{value_expected}\".");
          }
          break;
      }

      return await TestResult.CreateAsync(
        context: context,
        test_expression: this,
        was_successful: success,
        value_actual: value_actual,
        value_expected: value_expected,
        body_actual: this.BodyActual,
        body_expected: this.BodyExpected,
        errors: errors.ToImmutableArray());
    }

    private async Task<object> _evaluateBodyAsync(IExpressionContext context, object body, ExpressionSource source)
    {
      // If the body of the test is an expression we evaluate it. Otherwise it is
      // a "literal" value and the literal is the result.

      if (body is IExpression expression)
      {
        IExpressionContext body_context = context.CreateNewContext(source);

        body_context.PushTarget(ExpressionTargetLanguage.EVALUATION);

        return await ExpressionInterpreter.InternalEvaluateExpressionAsync(body_context, expression);
      }

      return body;
    }

    protected override string _getDescription()
    {
      return $"Test \"{this.TestName}\"";
    }

    protected override async Task<object> _executeAsync(ExpressionInterpreter.Interpreter interpreter)
    {
      return null;
    }

    #endregion
  }

  #endregion
}
