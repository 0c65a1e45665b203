/*
 * Translates marked strings through a native localization library. On Load, each visible
 * language's .po file that exists in storage is passed to the native library, and the native log
 * buffer is then copied into the debug log. CanTranslate accepts the same markers as the managed
 * service, and marked text goes to TranslateNative with its prefix intact.
 */
using ALVITIA.Forms;
using ALVITIA.Standard;
using ALVITIA.Standard.Services;
using System;

namespace ALVITIA.Framework
{
    public partial class NativeTranslationService : BaseService, ITranslationService
    {
        public static readonly object LockTranslationFiles = new object();

        protected override void Load()
        {
            LoadPoFilesNative();
        }

        bool ITranslationService.CanTranslate(string text)
        {
            if (string.IsNullOrWhiteSpace(text)) return false;

            if (text.Length >= 3 && text[2] == '#') return true;
            if (text.Length >= 1 && text[0] == '#') return true;

            return false;
        }

        string ITranslationService.Translate(string text)
        {
            if (string.IsNullOrWhiteSpace(text)) return string.Empty;

            // Both marker forms take the same path, and unmarked text is returned without touching
            // native code.
            if (text.Length >= 3 && text[2] == '#')
            {
                return TranslateNative(_wrapper, text);
            }
            else if (text.Length >= 1 && text[0] == '#')
            {
                return TranslateNative(_wrapper, text);
            }
            else
            {
                return text;
            }
        }

        public void LoadPoFilesNative()
        {
            Log.Debug($"load po files (CheckTranslationAssetsExist = {Wrapper.Get<ITranslationAssetService>().CheckTranslationAssetsExist()})...");

            foreach (var lang in BuildConfig.Instance.VisibleLanguages)
            {
                var path = Translation.GetPathPoFile(_wrapper, lang);
                // A language with no stored .po file is skipped.
                if (_wrapper.Get<IStorageFileService>().Exists(path))
                {
                    libsyvonex.Instance.dk_localization_load_from_file(path, "po", lang);
                }
            }

            var log = libsyvonex.Instance.dk_log_get_buffer();
            if (!string.IsNullOrEmpty(log))
            {
                Log.Debug("Native Log: {0}", log);
            }
        }

        /// <summary>
        /// Copies the native log buffer into the debug log; any exception is logged and not passed
        /// on to the caller.
        /// </summary>
        public static void PrintNativeLogs()
        {
            try
            {
                string log;
                log = libsyvonex.Instance.dk_log_get_buffer();
                if (!string.IsNullOrEmpty(log))
                {
                    Log.Debug("Native Log: {0}", log);
                }
            }
            catch (Exception ex)
            {
                Log.Error(ex);
            }
        }
    }
}
