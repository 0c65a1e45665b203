using System;
using System.Collections.Generic;

namespace ALVITIA.Forms
{
	/// <summary>
	/// One entry of a list control: a row, a header or a spacer, with its payload, its position
	/// in the list, how search treats it and free parameters for the cell that shows it (an
	/// image, an icon, flags), stored by name or by type.
	/// </summary>
	public abstract class Item
	{
		private Dictionary<string, object> _params;

		/// <summary>
		/// The position in the list the control shows.
		/// </summary>
		public int Index { get; set; }

		public virtual object Payload => null;

		public ItemSearchability IsSearchable { get; set; } = ItemSearchability.Default;

		/// <summary>
		/// The tree depth of the entry: 0 for a top-level entry.
		/// </summary>
		public virtual int GetIndent() => 0;

		public void SetParam<T>(T value) => SetParam(typeof(T).FullName, value);

		public void SetParam<T>(string name, T value)
		{
			_params ??= new Dictionary<string, object>();
			_params[name] = value;
		}

		/// <summary>
		/// The parameter stored for type T; default when none is.
		/// </summary>
		public T GetParam<T>() => GetParam<T>(typeof(T).FullName);

		public T GetParam<T>(string name) => _params != null && _params.TryGetValue(name, out var value) && value is T t ? t : default;
	}

	/// <summary>
	/// How a list's search treats an entry.
	/// </summary>
	public enum ItemSearchability
	{
		/// <summary>
		/// Shown when its own texts match.
		/// </summary>
		Default = 0,
		/// <summary>
		/// A header: shown above matching entries under it.
		/// </summary>
		Always,
		/// <summary>
		/// Shown only when entries after it matched.
		/// </summary>
		Never,
		/// <summary>
		/// A top-level entry is always shown; a nested one only when entries after it matched.
		/// </summary>
		NeverUnlessParent,
		FALSE = Never
	}
}
