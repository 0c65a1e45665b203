/*
 * Builds a one-time snapshot of a Xamarin.Forms window as a tree of nodes, working recursively
 * from the root element in the constructor. ForEachNode walks that tree depth-first, and both the
 * text dump and the filter search are built on that walk. The constructor also subscribes to
 * structural change events on the root. Those handlers only ask ControlTrees to schedule an
 * invalidation, and this instance never rebuilds its own tree.
 */
using System;
using Xamarin.Forms;
using System.Collections.Generic;
using System.Linq;
using System.Collections.Immutable;
using ALVITIA.Forms;

namespace ALVITIA.Tests
{
	public sealed class ControlTree
	{
		private readonly IWindowContext _window_context;
		private readonly IControlTreeNode _root_node;

		public ControlTree(IWindowContext window_context)
		{
			_window_context = window_context;

			// Building any tree sets this process-wide schema option as a side effect.
			DatabaseSchema.SchemaOptions.SerializeObjectsIntoOptions = true;

			if (window_context.GetRootElement() is VisualElement root_element)
			{
				// If the root is not a VisualElement, _root_node stays null and no events are
				// hooked.
				_root_node = _makeNode(root_element);

				root_element.DescendantAdded += (s, e) => ControlTrees.ScheduleInvalidation();
				root_element.DescendantRemoved += (s, e) => ControlTrees.ScheduleInvalidation();
				root_element.ChildAdded += (s, e) => ControlTrees.ScheduleInvalidation();
				root_element.ChildRemoved += (s, e) => ControlTrees.ScheduleInvalidation();
				root_element.ChildrenReordered += (s, e) => ControlTrees.ScheduleInvalidation();
			}
		}

		/// <summary>
		/// The type checks run in order and the first match wins, so an option list control exposes
		/// its options as children instead of any visual children. A null element becomes an
		/// EmptyControlTreeNode placeholder.
		/// </summary>
		private IControlTreeNode _makeNode(Element e)
		{
			if (e == null)
				return new EmptyControlTreeNode();

			var children = new List<IControlTreeNode>();

			if (e is IOptionListControl option_list_control)
			{
				try
				{
					foreach (var o in option_list_control.GetOptions())
					{
						// Links each option back to its control so that GetListControl can find
						// the control later.
						o.SetListControl(option_list_control);
						var node = new OptionControlTreeNode(o);
						children.Add(node);
					}
				}
				catch (Exception ex)
				{
					// The failure is logged, and the node keeps whatever options were added before
					// it.
					Log.Error(ex);
				}
			}
			else if (e is MasterDetailPage mdp)
			{
				children.Add(_makeNode(mdp.Master));
				children.Add(_makeNode(mdp.Detail));
			}
			else if (e is ContentPage cp)
			{
				children.Add(_makeNode(cp.Content));
			}
			else if (e is IElementController ieo)
			{
				foreach (var child in ieo.LogicalChildren)
					children.Add(_makeNode(child));
			}
			else if (e is IViewContainer<View> li_original)
			{
				foreach (var child in li_original.Children.ToArray()) // Convert to array first, while debugging.
					children.Add(_makeNode(child));
			}
			else if (e is IViewContainer<VisualElement> li)
			{
				foreach (var child in li.Children.ToArray()) // Convert to array first, while debugging.
					children.Add(_makeNode(child));
			}

			return new ElementControlTreeNode(e, children);
		}

		/// <summary>
		/// Walks the tree in pre-order: index counts nodes in visit order and depth starts at 0.
		/// Example: a root R with children A (which has child A1) and B gives (0,0,R), (1,1,A),
		/// (2,2,A1), (3,1,B).
		/// </summary>
		public void ForEachNode(Action<int, int, IControlTreeNode> action)
		{
			var counter = 0;
			void _internal(int depth, IControlTreeNode n)
			{
				action?.Invoke(counter, depth, n);
				counter++;

				foreach (var c in n.Children)
					_internal(depth + 1, c);
			}

			_internal(0, _root_node);
		}

		public string GetTreeAsString()
		{
			var output = new System.Text.StringBuilder();
			output.Append("Elements:");
			output.Append("\n");

			ForEachNode((index, depth, node) =>
			{
				// automation_id always comes first, followed only by the whitelisted ManagedObject
				// keys below.
				var properties = new Dictionary<string, string> { { "automation_id", node.AutomationId}, };

				var mo = node.ManagedObject;

				if (mo != null)
				{
					foreach (var kvp in mo.Values)
					{
						if (kvp.Key.IsAny(new[] { "Text", "ID", "DisplayName", "IsVisible", "IsEnabled", "IsValid" }))
						{
							properties[kvp.Key] = kvp.Value?.Value?.ToString();
						}
					}
				}

				var property_string = properties.Count == 0 ? string.Empty : "(" + properties.Select(p => p.Key + " = '" + p.Value + "'").Join(", ") + ")";

				// Adds one leading space per depth level, so a node at depth 2 prints two spaces,
				// then "- ", then its type name and property list.
				for (int i = 0; i < depth; i++)
					output.Append(" ");
				output.Append("- ");
				output.Append(node.ManagedObject?.TypeName ?? "null");
				output.Append(" ");
				output.Append(property_string);
				output.Append("\n");
			});

			return output.ToString();
		}

		/// <summary>
		/// Returns the first match in pre-order, or null when nothing matches.
		/// </summary>
		public IControlTreeNode FindElement(IReadOnlyDictionary<string, string> filter)
		{
			return FindElements(filter).FirstOrDefault();
		}

		public IReadOnlyList<IControlTreeNode> FindElements(IReadOnlyDictionary<string, string> filter)
		{
			Log.RemoveLater("Trying to find object: " + filter.ToJson());
			filter.TryGetValue("type", out var object_type);

			var results = new List<IControlTreeNode>();
			ForEachNode((index, depth, node) =>
			{
				// Nodes without a managed object, such as empty placeholders, never match.
				if (node.ManagedObject?.MatchesFilters(filter) == true)
				{
					results.Add(node);
				}
					
			});

			Log.RemoveLater($"count filtered by values: {results.Count}");
			return results;
		}
	}
}
