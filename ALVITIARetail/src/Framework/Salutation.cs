/*
 * Turns salutation values into display text and pulls a salutation out of free text such as a
 * name. FormatLocal returns German words when the language is DE and English ones otherwise, with
 * an empty string for any other value. ParseAndRemove detects a salutation and strips it from the
 * text passed by reference. Parse returns only the detected type and drops the stripped text.
 */
using System.Linq;

namespace ALVITIA.Framework
{
	public static class Salutation
	{
		static readonly string[] MaleSalutations = new[] { "Herr", "Mr." };
		static readonly string[] FemaleSalutations = new[] { "Frau", "Mrs.", "Ms.", "Miss" };

		public static string FormatLocal(this SalutationType salutation, Wrapper wrapper)
		{
			if (wrapper.GetLanguage() == "DE")
			{
				switch (salutation)
				{
					case SalutationType.MALE: return "Herr";
					case SalutationType.FEMALE: return "Frau";
					default: return "";
				}
			}

			switch (salutation)
			{
				case SalutationType.MALE: return "Mr.";
				case SalutationType.FEMALE: return "Ms.";
				default: return "";
			}
		}

		public static SalutationType Parse(string? text)
		{
			return ParseAndRemove(ref text);
		}

		/// <summary>
		/// Checks run in a fixed order: a case-sensitive prefix, then a case-sensitive match
		/// followed by a space anywhere in the text, then a case-insensitive prefix. Male comes
		/// before female at each stage. Null becomes empty and yields NONE.
		/// </summary>
		public static SalutationType ParseAndRemove(ref string? text)
		{
			text = text ?? string.Empty;

			foreach (string male_salutation in MaleSalutations)
			{
				// A prefix match must end the word, so "Herrmann" is a name, not a salutation.
				if (IsWordPrefix(text, male_salutation, global::System.StringComparison.Ordinal))
				{
					text = text.Substring(male_salutation.Length).Trim();

					return SalutationType.MALE;
				}
			}

			foreach (string female_salutation in FemaleSalutations)
			{
				if (IsWordPrefix(text, female_salutation, global::System.StringComparison.Ordinal))
				{
					text = text.Substring(female_salutation.Length).Trim();

					return SalutationType.FEMALE;
				}
			}

			foreach (string male_salutation in MaleSalutations)
			{
				if (text.Contains(male_salutation + " "))
				{
					// Every occurrence is replaced and runs of spaces collapse, e.g. "Dr. Herr
					// Meier" becomes "Dr. Meier".
					text = text.Replace(male_salutation + " ", " ").Split(' ').Where(x => x.Length > 0).Join(" ").Trim();

					return SalutationType.MALE;
				}
			}

			foreach (string female_salutation in FemaleSalutations)
			{
				if (text.Contains(female_salutation + " "))
				{
					text = text.Replace(female_salutation + " ", " ").Split(' ').Where(x => x.Length > 0).Join(" ").Trim();

					return SalutationType.FEMALE;
				}
			}

			foreach (string male_salutation in MaleSalutations)
			{
				// Catches other casings, e.g. "herr meier" yields MALE and leaves "meier".
				if (IsWordPrefix(text, male_salutation, global::System.StringComparison.OrdinalIgnoreCase))
				{
					text = text.Substring(male_salutation.Length).Trim();

					return SalutationType.MALE;
				}
			}

			foreach (string female_salutation in FemaleSalutations)
			{
				if (IsWordPrefix(text, female_salutation, global::System.StringComparison.OrdinalIgnoreCase))
				{
					text = text.Substring(female_salutation.Length).Trim();

					return SalutationType.FEMALE;
				}
			}

			return SalutationType.NONE;
		}

		private static bool IsWordPrefix(string text, string salutation, global::System.StringComparison comparison)
		{
			// A salutation ending in a period counts as a whole word by itself. Any other must be
			// followed by a non-letter or the end of the text. "Mrs. Lee" already fails StartsWith
			// for "Mr." because its third character is 's'.
			return text.StartsWith(salutation, comparison)
				&& (salutation.EndsWith(".") || text.Length == salutation.Length || !char.IsLetter(text[salutation.Length]));
		}
	}
}
