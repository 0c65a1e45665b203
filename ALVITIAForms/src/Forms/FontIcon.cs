/*
 * Describes a glyph in an icon font as a hex code point, a color and a font file name, and
 * CompiledText turns the code into the string to draw. FontIcon<T> adds a table from icon names to
 * codes, built lazily from the subclass's code point text and shared by all instances of the same
 * T.
 */
using System;
using System.Collections.Generic;

namespace ALVITIA.Forms
{
	public abstract class FontIcon
	{
		public string IconCode { get; set; } = "E87C";

		public Xamarin.Forms.Color Color { get; set; } = Xamarin.Forms.Color.Black;

		public abstract FontIcon Clone();

		public string FontName { get; set; }

		public string CompiledText
		{
			get
			{
				string s = IconCode;

				if (s.StartsWith("0x", StringComparison.CurrentCultureIgnoreCase)) // for instance: 0xE5CB = arrow back
				{
					s = s.Substring(2);
				}

				// The code is parsed as hex and converted to a UTF-16 string, for example "41" →
				// 65 → "A"; text that is not hex yields "?".
				if (int.TryParse(s, System.Globalization.NumberStyles.HexNumber, System.Globalization.CultureInfo.CurrentCulture, out var intval))
				{
					return char.ConvertFromUtf32(intval);
				}
				else
				{
					return "?";
				}
			}
		}

		public string FontPath => FontName;

		/// <summary>
		/// Clone already copies Color, so only the copy gets the new color and the original is left
		/// unchanged.
		/// </summary>
		public FontIcon CloneWithColor(Xamarin.Forms.Color value)
		{
			var icon = Clone();
			icon.Color = value;
			return icon;
		}

		public override string ToString()
		{
			return string.Format("[FontIcon: IconCode={0}, Color={1}, FontName={2}, CompiledText={3}]", IconCode, Color, FontName, CompiledText);
		}
	}

	public abstract class FontIcon<T> : FontIcon
	{
		/// <summary>
		/// The field is static inside a generic class, so each T has its own table.
		/// </summary>
		private static Dictionary<string, string> _codepoints_dictionary;

		private static readonly object _codepoints_dictionary_lock = new object();

		protected abstract string _codepoints_string { get; }

		protected void SetIconName(string icon_name)
		{
			// Double-checked locking builds the table once per T. It is assigned only after it is
			// filled, so readers outside the lock never see a partial table.
			if (_codepoints_dictionary == null)
			{
				lock (_codepoints_dictionary_lock)
				{
					if (_codepoints_dictionary == null)
					{
						var dictionary = new Dictionary<string, string>();
						// A line is kept only if it has exactly two space-separated tokens, name
						// then code; when a name repeats, its last code wins.
						foreach (var line in _codepoints_string.Split(new[] { '\n' }, StringSplitOptions.RemoveEmptyEntries))
						{
							var parts = line.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
							if (parts.Length == 2)
							{
								dictionary[parts[0]] = parts[1];
							}
						}
						_codepoints_dictionary = dictionary;
					}
				}
			}

			// An unknown name is stored as is, which lets Clone pass an existing code back through
			// here.
			IconCode = _codepoints_dictionary.TryGetValue(icon_name, out var code) ? code : icon_name;
		}
	}
}
