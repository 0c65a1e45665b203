using ALVITIA.Models;

namespace ALVITIA.Retail
{
	/// <summary>
	/// The list-cell form rules of a ticket (<see cref="ItemLayoutFormRuleExecutor"/>).
	/// </summary>
	public sealed class TicketItemLayoutFormRuleExecutor : ItemLayoutFormRuleExecutor
	{
		public TicketItemLayoutFormRuleExecutor(Wrapper wrapper, TicketIssueModel issue) : base(issue)
		{
		}
	}
}
