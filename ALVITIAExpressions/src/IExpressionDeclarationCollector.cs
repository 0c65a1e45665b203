namespace ALVITIA.Expressions
{
    /// <summary>
    /// Receives the functions, tests and hooks that parsing a script declares.
    /// </summary>
    public interface IExpressionDeclarationCollector
    {
        IExpressionContext Context { get; }

        void AddFunction(ISetFunctionExpression expression);
        void AddTest(ITestExpression expression);
        void AddHook(Func<Task<ExpressionHook>> hook_func);
    }
}
