using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Linq;
using System.Reflection;

namespace ALVITIA.Tests
{
	/// <summary>
	/// An object of the UI (element or option) as a test finds it: its type name, ids and the
	/// values of its public readable properties, read when asked for.
	/// </summary>
	public sealed class ManagedObject
	{
		private readonly object _value;
		private readonly Guid _guid;
		private readonly string _automation_id;
		private readonly ImmutableDictionary<string, Lazy<object>> _values;

		public ManagedObject(object value, Guid guid, string automation_id)
		{
			_value = value;
			_guid = guid;
			_automation_id = automation_id;
			_values = value.GetType()
				.GetProperties(BindingFlags.Instance | BindingFlags.Public)
				.Where(p => p.CanRead && p.GetIndexParameters().Length == 0)
				.GroupBy(p => p.Name)
				.ToImmutableDictionary(g => g.Key, g => new Lazy<object>(() => _read(g.First())));
		}

		public object Value => _value;
		public Guid Guid => _guid;
		public string AutomationId => _automation_id;
		public string TypeName => _value.GetType().Name;
		public IReadOnlyDictionary<string, Lazy<object>> Values => _values;

		private object _read(PropertyInfo property)
		{
			try
			{
				return property.GetValue(_value);
			}
			catch (Exception)
			{
				// A property that throws (e.g. needs a platform) has no value for a test.
				return null;
			}
		}

		/// <summary>
		/// Every filter entry must match: "type" the type name, "automation_id" the automation id,
		/// "guid" the id, any other key the text of the property of that name.
		/// </summary>
		public bool MatchesFilters(IReadOnlyDictionary<string, string> filter)
		{
			foreach (var (key, expected) in filter)
			{
				string actual;
				switch (key)
				{
					case "type":
						actual = TypeName;
						break;
					case "automation_id":
						actual = _automation_id;
						break;
					case "guid":
						actual = _guid.ToString();
						break;
					default:
						actual = _values.TryGetValue(key, out var value) ? value.Value?.ToString() : null;
						break;
				}
				if (actual != expected)
				{
					return false;
				}
			}
			return true;
		}

		public override string ToString() => $"{TypeName} '{_automation_id}'";
	}
}
