/*
 * Holds a tree of string key-value entries that records the state of a control and its children.
 * Name and TypeFullName are kept in the same dictionary as the other values. Nodes convert
 * recursively to and from SerializedStateJson, a plain mirror with "data" and "children"
 * properties for Newtonsoft.Json. Lookups through IReadOnlySerializationState read only the node's
 * own data and never its children.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;
using ALVITIA.Standard;
using Newtonsoft.Json;

namespace ALVITIA.Forms
{
	[JsonObject(MemberSerialization.OptIn)]
	public sealed class SerializedState : IReadOnlySerializationState
	{
		private readonly Dictionary<string, string> _data = new Dictionary<string, string>();
		private readonly List<SerializedState> _children = new List<SerializedState>();

		internal IReadOnlyList<SerializedState> Children => _children;

		internal string Name
		{
			// Name and TypeFullName read as empty strings when their entries are missing, as in a
			// node built from JSON without them.
			get => _data.Get("Name") ?? string.Empty;
			private set => _data["Name"] = value;
		}

		internal string TypeFullName
		{
			get => _data.Get("TypeFullName") ?? string.Empty;
			private set => _data["TypeFullName"] = value;
		}

		internal SerializedState(object control)
		{
			Name = control.GetSerializableName();
			TypeFullName = control.GetType().FullName;
		}

		/// <summary>
		/// FromJsonObject uses this constructor and fills every entry, including Name and
		/// TypeFullName, from the JSON data.
		/// </summary>
		private SerializedState()
		{
		}

		/// <summary>
		/// A null state maps to null, and children are converted depth-first in their stored order.
		/// </summary>
		internal static SerializedStateJson ToJsonObject(SerializedState state)
		{
			if (state == null)
				return null;

			var json_obj = new SerializedStateJson();
			foreach (var (key, value) in state._data)
			{
				json_obj.Data[key] = value;
			}

			foreach (var child_state in state._children)
			{
				json_obj.Children.Add(ToJsonObject(child_state));
			}

			return json_obj;
		}

		/// <summary>
		/// Null Data or Children collections are skipped, and a null child entry becomes a null
		/// child.
		/// </summary>
		internal static SerializedState FromJsonObject(SerializedStateJson json_object)
		{
			if (json_object == null)
				return null;

			var state = new SerializedState();

			var data = json_object.Data;
			if (data != null)
			{
				foreach (var (key, value) in data)
				{
					state._data[key] = value;
				}
			}

			var children = json_object.Children;
			if (children != null)
			{
				foreach (var child_json_obj in children)
				{
					state._children.Add(FromJsonObject(child_json_obj));
				}
			}

			return state;
		}

		/// <summary>
		/// The indent is depth plus four spaces, so the root's data lines start at 4 spaces and a
		/// child's at 5.
		/// </summary>
		private void _buildString(int depth, StringBuilder sb)
		{
			var prefix = new string(' ', depth + 4);
			sb.Append(prefix);
			sb.Append("- data:");
			sb.Append(System.Environment.NewLine);
			foreach (var (data_key, data_value) in _data)
			{
				sb.Append(prefix);
				sb.Append("  ");
				sb.Append(data_key);
				sb.Append(" = ");
				sb.Append(data_value);
				sb.Append(System.Environment.NewLine);
			}
			foreach (var child in _children)
			{
				child._buildString(depth + 1, sb);
			}
		}
		public override string ToString()
		{
			var sb = new StringBuilder();
			_buildString(0, sb);
			return sb.ToString();
		}

		internal void AddChild(SerializedState child_state)
		{
			_children.Add(child_state);
		}

		#region Implementation of IReadOnlySerializationState

		/// <summary>
		/// On a miss, value is set to an empty string and the method returns false.
		/// </summary>
		public bool TryGetValue(SettingsKey key, out SettingsValue value)
		{
			if (_data.TryGetValue(key, out var v))
			{
				value = v;
				return true;
			}
			else
			{
				value = string.Empty;
				return false;
			}
		}

		public SettingsValue GetValue(SettingsKey key, SettingsValue default_value = default)
		{
			if (_data.TryGetValue(key, out var v))
			{
				return v;
			}
			else
			{
				return default_value;
			}
		}

		#endregion

		internal void CopyFrom(SerializableState dict)
		{
			foreach (var (prop_key, prop_value) in dict.InternalData)
			{
				// Dictionary.Add throws on a key that is already present. This includes "Name" and
				// "TypeFullName" set by the control constructor.
				_data.Add(prop_key, prop_value);
			}
		}

		/// <summary>
		/// A node counts as non-empty if it holds any key besides Name and TypeFullName. For
		/// example, a node with only Name but a child holding "Width" returns true through the
		/// child.
		/// </summary>
		internal bool ContainsAnything()
		{
			if (_data.Keys.All(k => k == "Name" || k == "TypeFullName"))
				return _children.Any(c => c.ContainsAnything());

			return true;
		}

		/// <summary>
		/// Nodes match on Name and TypeFullName only, and their other values are not compared.
		/// </summary>
		internal bool Matches(SerializedState other_state)
			=> Name == other_state.Name && TypeFullName == other_state.TypeFullName;
	}

	/// <summary>
	/// The collections are get-only and pre-created. Newtonsoft.Json fills these existing instances
	/// on deserialization instead of replacing them.
	/// </summary>
	[JsonObject(MemberSerialization.OptIn)]
	internal sealed class SerializedStateJson
	{
		[JsonProperty("data")] public Dictionary<string, string> Data { get; } = new Dictionary<string, string>();
		[JsonProperty("children")] public List<SerializedStateJson> Children { get; } = new List<SerializedStateJson>();
	}
}
