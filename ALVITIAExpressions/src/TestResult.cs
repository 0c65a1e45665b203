/*
 * Immutable record of one test run, holding the actual and expected values and bodies. Instances
 * come only from CreateAsync, which renders each body as parsable code in a new context named
 * after the test. It then hands everything to the private constructor, which also formats both
 * values for debug output.
 */
using System;
using System.Collections.Immutable;
using System.Threading.Tasks;

namespace ALVITIA.Expressions
{
	public sealed class TestResult
	{
		public readonly IExpressionContext Context;
		public readonly ITestExpression TestExpression;
		public readonly bool WasSuccessful;
		public readonly object ValueActual;
		public readonly object ValueExpected;
		public readonly string ValueActualFormatted;
		public readonly string ValueExpectedFormatted;
		public readonly object BodyActual;
		public readonly object BodyExpected;
		public readonly string BodyActualCode;
		public readonly string BodyExpectedCode;
		public readonly ImmutableArray<string> Errors;

		public static async Task<TestResult> CreateAsync(IExpressionContext context, ITestExpression test_expression, bool was_successful, object value_actual, object value_expected, object body_actual, object body_expected, ImmutableArray<string> errors)
		{
			// PARSABLE is pushed so that processing a body expression returns its code text rather
			// than its value; the target is never popped, since this local context is used only
			// for these two bodies.
			var context_code = context.CreateNewContext(new ExpressionSource() { TestName = test_expression.TestName });
			context_code.PushTarget(ExpressionTargetLanguage.PARSABLE);
			// A body that is not an expression, such as a plain value or null, is only formatted
			// for debug output.
			var body_actual_code = body_actual is IExpression body_actual_expr ? ExpressionHelper.ToString(await context_code.ProcessExpressionAsync(body_actual_expr, indentation: 0)) : ExpressionHelper.FormatForDebugOutput(body_actual);
			var body_expected_code = body_expected is IExpression body_expected_expr ? ExpressionHelper.ToString(await context_code.ProcessExpressionAsync(body_expected_expr, indentation: 0)) : ExpressionHelper.FormatForDebugOutput(body_expected);
			return new TestResult(context, test_expression, was_successful, value_actual, value_expected, body_actual, body_expected, body_actual_code, body_expected_code, errors);
		}
		private TestResult(IExpressionContext context, ITestExpression test_expression, bool was_successful, object value_actual, object value_expected, object body_actual, object body_expected, string body_actual_code, string body_expected_code, ImmutableArray<string> errors)
		{
			this.Context = context;
			this.TestExpression = test_expression;
			this.WasSuccessful = was_successful;
			this.ValueActual = value_actual;
			this.ValueExpected = value_expected;
			// Both values are formatted once here in LONG style, so readers of the record can
			// display them without a context.
			this.ValueActualFormatted = value_actual.FormatForDebugOutput(DebugOutputFormatStyle.LONG);
			this.ValueExpectedFormatted = value_expected.FormatForDebugOutput(DebugOutputFormatStyle.LONG);
			this.BodyActual = body_actual;
			this.BodyExpected = body_expected;
			this.BodyActualCode = body_actual_code;
			this.BodyExpectedCode = body_expected_code;
			this.Errors = errors;
		}
	}
}
