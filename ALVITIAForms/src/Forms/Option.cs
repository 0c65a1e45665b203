using System;
using System.Collections.Generic;
using Xamarin.Forms;

namespace ALVITIA.Forms
{
	/// <summary>
	/// One choice of a select box or picker: a key, the title shown for it and free parameters
	/// (colour, image, automation id, the row it came from, ...). Options are equal when their keys
	/// are equal. As a list entry (select dialog) its payload is its title.
	/// </summary>
	public sealed class Option : Item, IEquatable<Option>
	{
		/// <summary>
		/// Key of the "other" entry a SelectBox offers when free text is allowed.
		/// </summary>
		public static readonly OptionKey SPECIAL_ID_OTHER = (OptionKey)"__other__";
		/// <summary>
		/// Key of the entry that creates a new row.
		/// </summary>
		public static readonly OptionKey SPECIAL_ID_NEW = (OptionKey)"__new__";

		public const string EmptyTitle = "-";
		public static readonly Option EmptyOption = new Option(OptionKey.Empty, EmptyTitle);

		public OptionKey Key { get; init; }
		public string Title { get; init; }

		/// <summary>
		/// For the object-initializer form (new Option { Key = ..., Title = ... }).
		/// </summary>
		public Option() : this(OptionKey.Empty, null)
		{
		}

		private Option(OptionKey key, string title)
		{
			Key = key;
			Title = title;
		}

		/// <summary>
		/// As a list entry the option shows and is searched by its title.
		/// </summary>
		public override object Payload => Title;

		/// <summary>
		/// Stores a parameter and returns the option, for building it in one expression.
		/// </summary>
		public Option WithParam(string name, object value)
		{
			this[name] = value;
			return this;
		}

		public static Option From(OptionKey key, string text) => key.IsEmpty ? EmptyOption : new Option(key, text);
		public static Option From(string key, string text) => From((OptionKey)key, text);

		/// <summary>
		/// An option whose key is its title; a null or empty text gives the empty option.
		/// </summary>
		public static Option FromString(string text) => string.IsNullOrEmpty(text) ? EmptyOption : From(text, text);

		public bool IsEmpty => Key.IsEmpty;
		public bool IsOtherEntry => Key == SPECIAL_ID_OTHER;
		public bool IsNewEntry => Key == SPECIAL_ID_NEW;

		/// <summary>
		/// A parameter by name; null when the option has none of that name.
		/// </summary>
		public object this[string name]
		{
			get => Params.TryGetValue(name, out var value) ? value : null;
			set => Params[name] = value;
		}

		/// <summary>
		/// Gives the option a colour (hex text as stored in the tables); an empty text leaves it
		/// without one.
		/// </summary>
		public Option AddColor(string hex)
		{
			if (!string.IsNullOrEmpty(hex))
			{
				Params["color"] = Xamarin.Forms.Color.FromHex(hex);
			}
			return this;
		}

		public Color? GetColor() => Params.TryGetValue("color", out var value) ? (Xamarin.Forms.Color?)value : null;

		public Color? Color => GetColor();

		public bool Equals(Option other) => other is not null && Key == other.Key;
		public override bool Equals(object obj) => Equals(obj as Option);
		public override int GetHashCode() => Key.GetHashCode();
		public override string ToString() => $"{Key}: {Title}";

		public static bool operator ==(Option a, Option b) => a is null ? b is null : a.Equals(b);
		public static bool operator !=(Option a, Option b) => !(a == b);
	}
}
