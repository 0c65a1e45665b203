using System;
using System.Collections.Generic;
using System.Linq;

namespace ALVITIA.Forms
{
	/// <summary>
	/// One entry of a list control: a row, a header or a spacer, with its payload, its position
	/// in the list, how search treats it and free parameters for the cell that shows it (an
	/// image, an icon, flags), stored by name or by type.
	/// </summary>
	public abstract class Item
	{
		private readonly object _payload;

		protected Item()
		{
		}

		protected Item(object payload)
		{
			_payload = payload;
		}

		/// <summary>
		/// The position in the list the control shows.
		/// </summary>
		public int Index { get; set; }

		/// <summary>
		/// The row, header key or value the entry shows.
		/// </summary>
		public virtual object Payload => _payload;

		public ItemSearchability IsSearchable { get; set; } = ItemSearchability.Default;

		/// <summary>
		/// The free parameters of the entry, by name (SetParam&lt;T&gt; stores under the type's name).
		/// </summary>
		public Dictionary<string, object> Params { get; } = new Dictionary<string, object>();

		/// <summary>
		/// The tree depth of the entry: 0 for a top-level entry.
		/// </summary>
		public int Indent { get; set; }

		public virtual int GetIndent() => Indent;

		public void SetParam<T>(T value) => SetParam(typeof(T).FullName, value);

		public void SetParam<T>(string name, T value)
		{
			Params[name] = value;
		}

		/// <summary>
		/// The parameter stored for type T; default when none is.
		/// </summary>
		public T GetParam<T>() => GetParam<T>(typeof(T).FullName);

		public T GetParam<T>(string name) => Params.TryGetValue(name, out var value) && value is T t ? t : default;

		/// <summary>
		/// How well the entry matches a search: 0 when a term is found in none of its texts
		/// (the payload's search texts, a row's search label and long name, or the payload's text), otherwise one point per term and
		/// one more for each term that starts a text. No terms match everything with 1.
		/// </summary>
		public virtual int SearchRanking(string[] search_terms, SearchOptions search_options) =>
			Payload is ISearchableValue searchable ? ALVITIA.Standard.SearchableValueExtensions.SearchRanking(searchable.GetSearchTexts(), search_terms)
			: Payload is ALVITIA.DatabaseSchema.Model model ? model.SearchRanking(search_terms, search_options)
			: ALVITIA.Standard.SearchableValueExtensions.SearchRanking(new[] { Payload?.ToString() }, search_terms);
	}

	/// <summary>
	/// A header entry of a grouped list.
	/// </summary>
	public interface IHeaderItem
	{
		object Payload { get; }
		/// <summary>
		/// The header's depth in nested groups: 0 for the outermost.
		/// </summary>
		int HeaderLevel { get; set; }
		/// <summary>
		/// Whether a tap on the header folds and unfolds its group.
		/// </summary>
		bool IsExpandLogicEnabled { get; set; }
		bool CanExpand { get; set; }
		ItemSearchability IsSearchable { get; set; }
	}

	/// <summary>
	/// A header of a grouped list shown by the header cell of T; search shows it above matching
	/// entries of its group.
	/// </summary>
	public class HeaderItem2<T> : Item, IHeaderItem
	{
		public HeaderItem2(T payload) : base(payload)
		{
			IsSearchable = ItemSearchability.Always;
		}

		public new T Payload => (T)base.Payload;
		object IHeaderItem.Payload => base.Payload;
		public int HeaderLevel { get; set; }
		public bool IsExpandLogicEnabled { get; set; } = true;
		public bool CanExpand { get; set; } = true;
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
