using System;
using System.Threading.Tasks;
using ALVITIA.Expressions;

namespace ALVITIA.Models
{
    /// <summary>
    /// Runs the form rules of an issue (request or ticket) shown in a list cell: each rule in a new
    /// rule context of the issue with "issue" bound to it; a missing rule gives the caller's default.
    /// </summary>
    public abstract class ItemLayoutFormRuleExecutor : IFormRuleExecutor
    {
        private readonly IFormEntity _issue;

        protected ItemLayoutFormRuleExecutor(IFormEntity issue)
        {
            _issue = issue ?? throw new ArgumentNullException(nameof(issue));
        }

        async Task<bool> IFormRuleExecutor.ExecuteRuleAsync(IExpression rule, bool default_value, ExpressionSource caller, Action<IExpressionContext> context_func)
        {
            if (rule == null) return default_value;
            return ExpressionHelper.ToBool(await ExpressionInterpreter.EvaluateExpressionAsync(_makeNewContext(caller, context_func), rule));
        }

        async Task<string> IFormRuleExecutor.ExecuteRuleAsync(IExpression rule, string default_value, ExpressionSource caller, Action<IExpressionContext> context_func)
        {
            if (rule == null) return default_value;
            return ExpressionHelper.ToString(await ExpressionInterpreter.EvaluateExpressionAsync(_makeNewContext(caller, context_func), rule));
        }

        private IExpressionContext _makeNewContext(ExpressionSource caller, Action<IExpressionContext> context_func)
        {
            var context = _issue.NewRuleContext(caller);
            context.SetVariable("issue", _issue);
            context_func?.Invoke(context);
            return context;
        }
    }
}
