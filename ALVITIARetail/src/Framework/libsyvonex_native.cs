using System.Collections.Concurrent;
using System.IO;

namespace ALVITIA.Framework
{
    /// <summary>
    /// The calls of the native syvonex-framework library (localization from .po files, its log
    /// buffer, file copy and move). The Android platform binds the native library
    /// (libsyvonex_android); elsewhere the managed implementation below does the same work.
    /// </summary>
    public abstract class libsyvonex_native
    {
        public abstract void dk_localization_set_language(string language);
        public abstract void dk_localization_load_from_file(string full_path, string format, string language);
        public abstract void dk_localization_load_from_string(string content, string format, string language);
        public abstract string dk_localization_get_text(string language, string text);
        public abstract string dk_log_get_buffer();
        public abstract int dk_filesystem_copy_file(string full_path_1, string full_path_2);
        public abstract int dk_filesystem_move_file(string full_path_1, string full_path_2);
        public abstract int dk_filesystem_exists(string full_path);

        /// <summary>
        /// A language code ("de", "EN") as the library takes it: its two letters, lower case, one
        /// byte each.
        /// </summary>
        protected static uint encode_language(string language)
        {
            var code = (language ?? string.Empty).ToLowerInvariant().PadRight(2).Substring(0, 2);
            return ((uint)code[0] << 8) | code[1];
        }

        protected virtual void HandleException(string function_name, Exception exception)
        {
            Log.Error($"libsyvonex: {function_name}: {exception}");
        }
    }

    /// <summary>
    /// The library instance the app calls; the platform's start code may replace it with its native binding.
    /// </summary>
    public static class libsyvonex
    {
        public static libsyvonex_native Instance { get; set; } = new libsyvonex_managed();
    }

    /// <summary>
    /// The library's work done in managed code: single-line msgid/msgstr entries of .po files,
    /// kept per language; file calls return 0 on success.
    /// </summary>
    public sealed class libsyvonex_managed : libsyvonex_native
    {
        private readonly ConcurrentDictionary<uint, ConcurrentDictionary<string, string>> _texts = new ConcurrentDictionary<uint, ConcurrentDictionary<string, string>>();
        private readonly ConcurrentQueue<string> _log = new ConcurrentQueue<string>();

        public override void dk_localization_set_language(string language)
        {
            _texts.GetOrAdd(encode_language(language), _ => new ConcurrentDictionary<string, string>());
        }

        public override void dk_localization_load_from_file(string full_path, string format, string language)
        {
            try
            {
                dk_localization_load_from_string(File.ReadAllText(full_path), format, language);
            }
            catch (Exception exc)
            {
                HandleException(nameof(dk_localization_load_from_file), exc);
            }
        }

        public override void dk_localization_load_from_string(string content, string format, string language)
        {
            var texts = _texts.GetOrAdd(encode_language(language), _ => new ConcurrentDictionary<string, string>());
            string msgid = null;
            foreach (var line in (content ?? string.Empty).Split(new[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries))
            {
                if (line.StartsWith("msgid \"") && line.EndsWith("\""))
                    msgid = line.Substring(7, line.Length - 8);
                else if (line.StartsWith("msgstr \"") && line.EndsWith("\"") && !string.IsNullOrEmpty(msgid))
                    texts[msgid] = line.Substring(8, line.Length - 9);
            }
            _log.Enqueue($"localization: {texts.Count} texts for {language}");
        }

        /// <summary>
        /// The translation of a marked text ("#text" or "EN#text"), else the text without its marker.
        /// </summary>
        public override string dk_localization_get_text(string language, string text)
        {
            if (text == null)
                return string.Empty;
            var key = text.Length >= 3 && text[2] == '#' ? text.Substring(3) : text.StartsWith("#") ? text.Substring(1) : text;
            return _texts.TryGetValue(encode_language(language), out var texts) && texts.TryGetValue(key, out var translated) && !string.IsNullOrEmpty(translated)
                ? translated
                : key;
        }

        public override string dk_log_get_buffer()
        {
            var lines = new List<string>();
            while (_log.TryDequeue(out var line))
                lines.Add(line);
            return string.Join("\n", lines);
        }

        public override int dk_filesystem_copy_file(string full_path_1, string full_path_2)
        {
            File.Copy(full_path_1, full_path_2, true);
            return 0;
        }

        public override int dk_filesystem_move_file(string full_path_1, string full_path_2)
        {
            File.Move(full_path_1, full_path_2, true);
            return 0;
        }

        public override int dk_filesystem_exists(string full_path) => File.Exists(full_path) ? 1 : 0;
    }
}
