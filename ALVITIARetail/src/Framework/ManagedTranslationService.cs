/*
 * Translates marked UI strings in managed code. A text starting with "#", or with a two-letter
 * source code and "#", is split into source language, target language from settings and bare text.
 * The result comes from a static cache or else from DetermineTranslation, and only non-null
 * results are cached. LookupTranslation keeps one language's .po data at a time and replaces it
 * when the language changes. Every translate call also queues a usage report, and
 * CleanTranslationString strips the marker plus surrounding punctuation, spaces and digits.
 */
using ALVITIA.Standard;
using ALVITIA.Forms;
using System.Collections.Generic;
using System.Linq;
using ALVITIA.Standard.Services;
using ALVITIA.Logging;

namespace ALVITIA.Framework
{
    public partial class ManagedTranslationService : BaseService, ITranslationService, ITranslationUsageService
    {
        /// <summary>
        /// This cache is keyed by source language, target language and text. A language change
        /// uses separate entries.
        /// </summary>
        private static readonly Dictionary<string, string> translatedStrings = new Dictionary<string, string>();

        private static readonly HashSet<char> ignoreCharactersHashSet = new HashSet<char>(new[]
        {
            ':', '.',
            ' ', '\t', '\n', '\r',
            '!', '?',
            ';',
            '(', ')',
            '0', '1', '2', '3', '4', '5', '6', '7', '8', '9',
        });

        private static PoFileContent poFileContent = null;

        bool ITranslationService.CanTranslate(string text)
        {
            if (string.IsNullOrWhiteSpace(text)) return false;

            // Index 2 matches a two-letter prefix such as "DE#Hallo", and index 0 matches a bare
            // "#Hallo".
            if (text.Length >= 3 && text[2] == '#') return true;
            if (text.Length >= 1 && text[0] == '#') return true;

            return false;
        }

        string ITranslationService.Translate(string text)
        {
            if (string.IsNullOrWhiteSpace(text)) return string.Empty;

            QueuedLogStorage.Enqueue(() =>
            {
                TranslationUsage.ReportTranslationString(_wrapper, text);
            });

            if (text.Length >= 3 && text[2] == '#')
            {
                // E.g. "de#Hallo" gives source "DE" and text "Hallo"; a bare "#Hallo" below passes
                // an empty source.
                return Translate(_wrapper, text.Substring(0, 2).ToUpperInvariant(), StandardSettingsExtensions.GetLanguage(_wrapper), text.Substring(3));
            }
            else if (text.Length >= 1 && text[0] == '#')
            {
                return Translate(_wrapper, string.Empty, StandardSettingsExtensions.GetLanguage(_wrapper), text.Substring(1));
            }
            else
            {
                return text;
            }
        }

        private static string Translate(Wrapper wrapper, string language_from, string language_to, string text)
        {
            if (string.IsNullOrWhiteSpace(text)) return string.Empty;

            var key = language_from + "#" + language_to + "#" + text;
            if (translatedStrings.TryGetValue(key, out var result)) return result;

            result = DetermineTranslation(wrapper, language_from, language_to, text);

            // A null result is not cached, so untranslated text is looked up again on each call
            // and returned unchanged.
            if (result != null)
            {
                translatedStrings[key] = result;
                return result;
            }
            else
            {
                return text;
            }
        }

        private static string LookupTranslation(Wrapper wrapper, string language_to, string text)
        {
            if (poFileContent == null || poFileContent.Language != language_to)
            {
                poFileContent = new PoFileContent(wrapper, language_to);
            }

            // The reverse map turns an already translated text back into its msgid, so with a
            // German file both "Save" and "Speichern" resolve to "Speichern"; unknown text is used
            // as its own msgid.
            var msgid = poFileContent.TranslationsReverse.Get(text, text);
            // A missing msgid or an empty msgstr yields null rather than an empty string.
            return poFileContent.Translations.Get(msgid, string.Empty).NullIfEmpty();
        }

        string ITranslationUsageService.CleanTranslationString(string text)
        {
            if (string.IsNullOrEmpty(text)) return string.Empty;

            //'#' is special, 
            if (text[0] != '#')
            {
                return string.Empty;
            }

            //remove '#' from the start
            text = text.Substring(1);

            // Texts with at most one meaningful character, e.g. ": 1", are returned untrimmed so
            // they do not shrink to nothing.
            if (text.ToCharArray().Count(c => !ignoreCharactersHashSet.Contains(c)) <= 1)
            {
                return text;
            }

            int start = 0;
            int end = text.Length - 1;
            while (start < text.Length && ignoreCharactersHashSet.Contains(text[start]))
            {
                start++;
            }
            while (end >= 0 && ignoreCharactersHashSet.Contains(text[end]))
            {
                end--;
            }

            // E.g. "#  Save: " becomes "Save".
            return text.Substring(start, end + 1 - start);
        }
    }
}
