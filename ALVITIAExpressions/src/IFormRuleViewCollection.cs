namespace ALVITIA.Expressions
{
    /// <summary>
    /// A form whose views run their rules through it; TriggerApplyRulesAsync applies all rules
    /// again after a value changed.
    /// </summary>
    public interface IFormRuleViewCollection : IFormRuleExecutor
    {
        Task TriggerApplyRulesAsync();
    }
}
