using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using ALVITIA.Forms;

namespace ALVITIA.Tests
{
	/// <summary>
	/// An option of a list control in the control tree. An option gets its id and automation id
	/// (list id, then the option key) the first time it appears in a tree, and keeps them.
	/// </summary>
	public sealed class OptionControlTreeNode : IControlTreeNode
	{
		private readonly ManagedObject _managed_object;

		public OptionControlTreeNode(Option option)
		{
			if (!option.Params.ContainsKey("__guid"))
			{
				option.SetGuid(Guid.NewGuid());
			}
			if (!option.Params.ContainsKey("__automation_id"))
			{
				var list_id = (option.GetListControl() as Xamarin.Forms.Element)?.AutomationId;
				option.SetAutomationId(string.IsNullOrEmpty(list_id) ? $"Option_{option.Key}" : $"{list_id}_{option.Key}");
			}
			_managed_object = new ManagedObject(option, option.GetGuid(), option.GetAutomationId());
		}

		public Guid Guid => _managed_object.Guid;
		public string AutomationId => _managed_object.AutomationId;
		public IReadOnlyList<IControlTreeNode> Children => ImmutableArray<IControlTreeNode>.Empty;
		public ManagedObject ManagedObject => _managed_object;
	}
}
