/*
 * Wraps one Xamarin.Forms element as a tree node. At construction it captures the element's Id,
 * its automation id, and a ManagedObject built from both.
 */
using System;
using Xamarin.Forms;
using System.Collections.Generic;
using System.Collections.Immutable;

namespace ALVITIA.Tests
{
	public sealed class ElementControlTreeNode : IControlTreeNode
	{
		private readonly Guid _guid;
		private readonly string _automation_id;
		private readonly IReadOnlyList<IControlTreeNode> _children;
		private readonly ManagedObject _managed_object;

		public ElementControlTreeNode(Element value, IReadOnlyList<IControlTreeNode> children)
		{
			// Runs first so that the captured id is filled in; this call writes to the element's
			// own AutomationId.
			value.FixAutomationId();

			_guid = value.Id;
			_automation_id = value.AutomationId;
			// A null list is stored as an empty array, so Children is never null.
			_children = children ?? ImmutableArray<IControlTreeNode>.Empty;
			_managed_object = new ManagedObject(value, _guid, _automation_id);
		}

		public Guid Guid => _guid;
		public string AutomationId => _automation_id;
		public IReadOnlyList<IControlTreeNode> Children => _children;

		public ManagedObject ManagedObject => _managed_object;
	}
}
