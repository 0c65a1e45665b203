/*
 * Holds shared helpers for translation files. They cover the current language, the supported
 * language list, and the paths of each language's .po file and stamp file in the internal app
 * directory. They also hold a code-to-name table and the named mutex that PoFileContent holds
 * while reading. Timestamp reads and writes log failures instead of throwing.
 */
using ALVITIA.Logging;
using ALVITIA.Standard;
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Linq;

namespace ALVITIA.Framework
{
    public static class Translation
    {
        public static string GetCurrentLanguage(Wrapper wrapper)
        {
            return StandardSettingsExtensions.GetLanguage(wrapper);
        }

        public static string[] Languages
        {
            get
            {
                // Visible languages come first, with DE and EN appended if missing; e.g. ["FR",
                // "EN"] gives ["FR", "EN", "DE"].
                return BuildConfig.Instance.VisibleLanguages.Union(new[] { "DE", "EN" }).Distinct().ToArray();
            }
        }

        public static string GetPathPoFile(Wrapper wrapper, string language)
        {
            // E.g. language "DE" maps to DE.po inside the internal app directory.
            return System.IO.Path.Combine(wrapper.Get<IStoragePathService>().GetInternalAppDirectory(), $"{language}.po");
        }

        public static string GetPathPoFileTimestamp(Wrapper wrapper, string language)
        {
            return System.IO.Path.Combine(wrapper.Get<IStoragePathService>().GetInternalAppDirectory(), $"{language}.po.stamp");
        }

        public static UnixTimestamp GetPoFileTimestamp(Wrapper wrapper, string language)
        {
            UnixTimestamp timestamp = UnixTimestamp.Epoch;

            try
            {
                var path = GetPathPoFileTimestamp(wrapper, language);
                // The stamp file stores Unix seconds as text, and a null read is treated as empty
                // text before parsing.
                timestamp = UnixTimestamp.FromUnixTimeSeconds((wrapper.Get<IStorageFileService>().ReadAllText(path) ?? string.Empty).ToLong(0L));
            }
            catch (System.Exception ex)
            {
                // Any failure keeps the Epoch default, so callers get Epoch rather than an
                // exception.
                Log.Warning($"Failed to load translation po file timestamp of language '{language}': {ex}");
            }

            return timestamp;
        }

        public static void SetPoFileTimestamp(Wrapper wrapper, string language, UnixTimestamp timestamp)
        {
            try
            {
                var path = GetPathPoFileTimestamp(wrapper, language);
                // Written as whole Unix seconds, the same form GetPoFileTimestamp reads back.
                wrapper.Get<IStorageFileService>().WriteAllText(path, timestamp.UnixTimeSeconds.ToString());
            }
            catch (System.Exception ex)
            {
                Log.Warning($"Failed to save translation po file timestamp of language '{language}': {ex}");
            }
        }

        /// <summary>
        /// Maps language codes to each language's own name; the Arabic and Persian names carry
        /// Unicode right-to-left and left-to-right marks for display direction.
        /// </summary>
        public static ImmutableDictionary<OptionKey, string> LanguageCodeMapping = new Dictionary<OptionKey, string>
        {
            { "DE", "Deutsch" },
            { "EN", "English" },
            { "FR", "Français" },
            { "ES", "Español" },
            { "IT", "Italiano" },
            { "CZ", "Čeština" },
            { "SK", "Slovenčina" },
            { "PL", "Polski" },
            { "RU", "Русский" },
            { "KO", "조선말" },
            { "JA", "日本語" },
            { "ZH", "國語" },
            { "NL", "Nederlands" },
            { "AR", "\u200Fالعربية\u200E" },
            { "TR", "Türkçe" },
            { "HI", "हिन्दी" },
            { "FA", "\u200Fفارسی" },
            { "BG", "български език" },
            { "ET", "Eesti keel" },
            { "HR", "Hrvatski jezik" },
            { "LV", "Latviešu valoda" },
            { "LT", "Lietuvių kalba" },
            { "PT", "Português" },
            { "RO", "Română" },
            { "HU", "Magyar nyelv" },
        }.ToImmutableDictionary();

        /// <summary>
        /// PoFileContent acquires this mutex while reading a .po file.
        /// </summary>
        public static readonly IMutex FileMutex = new LazyMutex("translation_po_files");
    }
}
