namespace ALVITIA.Expressions
{
    /// <summary>
    /// Runs a form's rule expression (visibility, computed values) in the form's context and gives
    /// its result, or the default value when the rule gives none.
    /// </summary>
    public interface IFormRuleExecutor
    {
        Task<bool> ExecuteRuleAsync(IExpression rule, bool default_value, ExpressionSource caller, Action<IExpressionContext> context_func = null);
        Task<string> ExecuteRuleAsync(IExpression rule, string default_value, ExpressionSource caller, Action<IExpressionContext> context_func = null);
    }
}
