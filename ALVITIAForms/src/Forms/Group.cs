/*
 * A named set of elements whose visibility and enabled state are switched together, each split
 * into independent scopes. Adding children records this group in each child's group list. Every
 * setter replaces one scope's value in an immutable dictionary and then calls
 * SendGroupPropertiesChanged on every child. IsVisible and IsEnabled combine all scopes, so a
 * False in one scope cannot be undone by a True in another.
 */
using ALVITIA.Forms.Properties;
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;

namespace ALVITIA.Forms
{
	public sealed class Group
	{
		private readonly string _group_name;

		/// <summary>
		/// Children are held in an AtomicArray and exposed read-only through Children.
		/// </summary>
		private readonly ALVITIA.Standard.AtomicArray<Xamarin.Forms.Element> _children = new ALVITIA.Standard.AtomicArray<Xamarin.Forms.Element>();

		/// <summary>
		/// Maps each scope to its value; the overloads without a scope all write under the single
		/// key string.Empty.
		/// </summary>
		private System.Collections.Immutable.ImmutableDictionary<string, NullableBool> _is_visible = System.Collections.Immutable.ImmutableDictionary<string, ALVITIA.Forms.Properties.NullableBool>.Empty;

		private System.Collections.Immutable.ImmutableDictionary<string, Properties.NullableBool> _is_enabled = System.Collections.Immutable.ImmutableDictionary<string, ALVITIA.Forms.Properties.NullableBool>.Empty; 

		public IReadOnlyList<Element> Children
		{
			get
			{
				return _children;
			}
		}

		private Group(IWindowContext window_context, string group_name, IEnumerable<Element> children)
		{
			_group_name = group_name;
			_children.AddRange(children);
			_updateChildren();
		}

		public void SetGroupNameFromXaml(ALVITIA.Xaml.Extensions.XamlStringValue xamlStringValue)
		{
			// no implementation needed
		}

		public static Group From(IWindowContext window_context, string group_name)
		{
			return new Group(window_context, group_name, System.Collections.Immutable.ImmutableArray<Element>.Empty);
		}

		public static Group From(IWindowContext window_context, string group_name, IEnumerable<Element> children)
		{
			return new Group(window_context, group_name, children);
		}

		public void Add(IEnumerable<Element> children)
		{
			_children.AddRange(children);
			_updateChildren();
		}

		private void _updateChildren()
		{
			foreach (var c in _children)
			{
				var groups = c.GetGroups();
				groups ??= new List<Group>();
				// Every Add reprocesses all children, not just the new ones, so Contains keeps
				// each group in a child's list only once.
				if (!groups.Contains(this))
				{
					groups.Add(this);
				}
				// The list is written back because a child that had no groups receives a freshly
				// created list.
				c.SetGroups(groups);
			}
		}

		private void _updatePropertiesOfChildren()
		{
			foreach (var child in _children)
			{
				child.SendGroupPropertiesChanged();
			}
		}

		public bool IsVisible
		{
			get
			{
				// A False in any scope hides the group, while True or any other value does not.
				// For example, {"": True, "a": False} gives false, and no scopes at all gives
				// true.
				if (!_is_visible.Values.Any(o => o == NullableBool.False))
				{
					return true;
				}
				else
				{
					return false;
				}
			}
		}

		public bool IsEnabled
		{
			get
			{
				// Uses the same rule as IsVisible, applied to the enabled scopes.
				if (!_is_enabled.Values.Any(o => o == NullableBool.False))
				{
					return true;
				}
				else
				{
					return false;
				}
			}
		}

		public string Name
		{
			get
			{
				return _group_name;
			}
		}

		public void SetVisible(bool value)
		{
			// Replaces any earlier unscoped value and notifies all children, even when the value
			// is unchanged.
			_is_visible = _is_visible.SetItem(string.Empty, value ? NullableBool.True : NullableBool.False);
			_updatePropertiesOfChildren();
		}

		public void SetVisible(NullableBool value)
		{
			_is_visible = _is_visible.SetItem(string.Empty, value);
			_updatePropertiesOfChildren();
		}

		public void SetEnabled(bool value)
		{
			_is_enabled = _is_enabled.SetItem(string.Empty, value ? NullableBool.True : NullableBool.False);
			_updatePropertiesOfChildren();
		}

		public void SetEnabled(NullableBool value)
		{
			_is_enabled = _is_enabled.SetItem(string.Empty, value);
			_updatePropertiesOfChildren();
		}

		public void SetVisible(string scope, bool value)
		{
			_is_visible = _is_visible.SetItem(scope, value ? NullableBool.True : NullableBool.False);
			_updatePropertiesOfChildren();
		}

		public void SetVisible(string scope, NullableBool value)
		{
			_is_visible = _is_visible.SetItem(scope, value);
			_updatePropertiesOfChildren();
		}

		public void SetEnabled(string scope, bool value)
		{
			_is_enabled = _is_enabled.SetItem(scope, value ? NullableBool.True : NullableBool.False);
			_updatePropertiesOfChildren();
		}

		public void SetEnabled(string scope, NullableBool value)
		{
			_is_enabled = _is_enabled.SetItem(scope, value);
			_updatePropertiesOfChildren();
		}
	}
}
