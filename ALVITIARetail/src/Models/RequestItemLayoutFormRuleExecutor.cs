namespace ALVITIA.Models
{
    /// <summary>
    /// The list-cell form rules of a request issue (<see cref="ItemLayoutFormRuleExecutor"/>).
    /// </summary>
    public sealed class RequestItemLayoutFormRuleExecutor : ItemLayoutFormRuleExecutor
    {
        public RequestItemLayoutFormRuleExecutor(Wrapper wrapper, RequestIssueModel issue) : base(issue)
        {
        }
    }
}
