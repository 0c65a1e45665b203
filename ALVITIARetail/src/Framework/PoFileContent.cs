/*
 * Parses one language's .po file into a msgid-to-msgstr map and a msgstr-to-msgid map. The whole
 * file is read while holding the shared translation file mutex, and only single-line msgid and
 * msgstr entries are recognised.
 */
using ALVITIA.Standard;
using System.Collections.Generic;
using System.IO;

namespace ALVITIA.Framework
{
    public class PoFileContent
    {
        public readonly string Language;
        public readonly string FilePath;
        public Dictionary<string, string> Translations { get; } = new Dictionary<string, string>();
        public Dictionary<string, string> TranslationsReverse { get; } = new Dictionary<string, string>();

        public PoFileContent(Wrapper wrapper, string language)
        {
            Language = language;
            FilePath = Translation.GetPathPoFile(wrapper, language);

            // An empty language reads no file and leaves both maps empty.
            if (!string.IsNullOrEmpty(language))
            {
                string[] lines = null;

                using (Translation.FileMutex.Acquire(wrapper, new MutexTimeoutParameters()
                {
                    TimeoutMilliseconds = 5000,
                }))
                {
                    try
                    {
                        lines = File.ReadAllText(FilePath).Split(new[] { '\r', '\n' }, System.StringSplitOptions.RemoveEmptyEntries);
                    }
                    catch (System.Exception ex)
                    {
                        // A missing or unreadable file is logged and treated as having no lines,
                        // which leaves both maps empty.
                        Log.Fatal(ex);
                        lines = new string[0];
                    }
                }

                Log.Debug("Read .po file: " + FilePath);
                var last_msgid = string.Empty;
                var last_msgtext = string.Empty;
                foreach (var line in lines)
                {
                    if (line.StartsWith("msgid \""))
                    {
                        // Strips the 7-character prefix and the closing quote: msgid "Save" has 12
                        // characters, so Substring(7, 4) gives Save. Escape sequences are kept as
                        // written.
                        last_msgid = line.Substring(7, line.Length - 8);
                    }
                    else if (line.StartsWith("msgstr \""))
                    {
                        last_msgtext = line.Substring(8, line.Length - 9);
                        // Each msgstr pairs with the latest msgid, and a repeated id or text keeps
                        // the last pair seen.
                        Translations[last_msgid] = last_msgtext;
                        TranslationsReverse[last_msgtext] = last_msgid;
                    }
                }

                Log.Debug($"Count of translations trings: {Translations.Count}");
            }
        }
    }
}
