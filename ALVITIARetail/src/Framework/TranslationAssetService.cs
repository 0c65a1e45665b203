using System;
using System.IO;
using System.Linq;
using ALVITIA.Forms;
using ALVITIA.Network.Http;
using ALVITIA.Standard;

namespace ALVITIA.Framework
{
    /// <summary>
    /// The app's translations as .po files in its folder (<see cref="Translation.GetPathPoFile"/>):
    /// extracted from the .po files packaged with the app (embedded resources ending in
    /// ".&lt;LANGUAGE&gt;.po") or downloaded from the server ("download-translation").
    /// </summary>
    public sealed class TranslationAssetService : BaseService, ITranslationAssetService
    {
        private static (string language, string resource)[] _packaged() =>
            typeof(TranslationAssetService).Assembly.GetManifestResourceNames()
                .Where(n => n.EndsWith(".po", StringComparison.OrdinalIgnoreCase))
                .Select(n => (Path.GetFileNameWithoutExtension(n).Split('.').Last().ToUpperInvariant(), n))
                .ToArray();

        public bool CheckTranslationAssetsExist() =>
            _packaged().All(p => File.Exists(Translation.GetPathPoFile(_wrapper, p.language)));

        /// <summary>
        /// True when the app was built after a packaged language's file was last extracted or downloaded.
        /// </summary>
        public bool CheckNewerTranslationAssetsAvailable()
        {
            var built = UnixTimestamp.FromDateTime(File.GetLastWriteTimeUtc(typeof(TranslationAssetService).Assembly.Location));
            return _packaged().Any(p => Translation.GetPoFileTimestamp(_wrapper, p.language) < built);
        }

        public void ExtractTranslationAssets()
        {
            foreach (var (language, resource) in _packaged())
            {
                using (var source = typeof(TranslationAssetService).Assembly.GetManifestResourceStream(resource))
                using (var target = File.Create(Translation.GetPathPoFile(_wrapper, language)))
                    source.CopyTo(target);
                Translation.SetPoFileTimestamp(_wrapper, language, UnixTimestamp.Now);
            }
        }

        /// <summary>
        /// Downloads the file of every language the app offers; a language the server has no file
        /// for keeps the one the app holds.
        /// </summary>
        public void DownloadPoFiles(IWindowContext window_context, SyncLogger logger, BaseSyncDiagnostics diag)
        {
            var server = _wrapper.Get<ServerService>().GetDefaultServerForPing();
            foreach (var language in Translation.Languages)
            {
                var request = ZendHelper.BuildRequest(_wrapper, server, "app", "api", "download-translation");
                request.AddParam("language", language);
                try
                {
                    using (var response = request.Post())
                        File.WriteAllText(Translation.GetPathPoFile(_wrapper, language), response.ReadAsString());
                    Translation.SetPoFileTimestamp(_wrapper, language, UnixTimestamp.Now);
                    diag?.Info($"translation {language} downloaded");
                }
                catch (StandardHttpException ex) when (ex.StatusCode == 404)
                {
                    diag?.Info($"no translation {language} on the server");
                }
            }
        }
    }
}
