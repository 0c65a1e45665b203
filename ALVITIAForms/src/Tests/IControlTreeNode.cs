using System;
using System.Collections.Generic;

namespace ALVITIA.Tests
{
	/// <summary>
	/// One node of a ControlTree: an element or an option of a list control, as UI tests see it.
	/// </summary>
	public interface IControlTreeNode
	{
		Guid Guid { get; }
		string AutomationId { get; }
		IReadOnlyList<IControlTreeNode> Children { get; }
		ManagedObject ManagedObject { get; }
	}
}
