/*
 * Stands in for a missing element as a placeholder node. Each instance gets a fresh random Guid,
 * uses its string form as the automation id, and has no children and no managed object, so filter
 * searches skip it and the text dump prints "null".
 */
using System;
using Xamarin.Forms;
using System.Collections.Generic;
using System.Collections.Immutable;

namespace ALVITIA.Tests
{
	public sealed class EmptyControlTreeNode : IControlTreeNode
	{
		private readonly Guid _guid;
		private readonly string _automation_id;
		private readonly IReadOnlyList<IControlTreeNode> _children;

		public EmptyControlTreeNode()
		{
			_guid = Guid.NewGuid();
			_automation_id = _guid.ToString();
			_children = ImmutableArray<IControlTreeNode>.Empty;
		}

		public Guid Guid => _guid;
		public string AutomationId => _automation_id;
		public IReadOnlyList<IControlTreeNode> Children => _children;

		public ManagedObject ManagedObject => null;
	}
}
