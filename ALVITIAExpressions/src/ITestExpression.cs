namespace ALVITIA.Expressions
{
    /// <summary>
    /// A declared test: its name, comparison operator and the actual and expected bodies.
    /// </summary>
    public interface ITestExpression : IExpression
    {
        string TestName { get; }
        string TestOperator { get; }
        object BodyActual { get; }
        object BodyExpected { get; }

        Task<TestResult> RunAsync(IExpressionContext context);
    }
}
