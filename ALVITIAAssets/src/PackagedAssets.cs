/*
 * Wraps resources embedded in an assembly so they can be read as streams or written out to disk,
 * and lists a fixed set of them as shared static instances. Each PackagedAsset pairs an assembly
 * with a manifest resource name and a bare file name. GetStream reads the resource directly, while
 * ExtractToFile and ExtractToDirectory both lead into _extract, which writes the file only when
 * nothing exists at the target path. Extraction failures never reach the caller: denied write
 * access is ignored and other errors are printed to the console.
 */
using System;
using System.IO;
using System.Reflection;

namespace ALVITIA.Assets
{
    public class PackagedAsset
    {
        private Assembly _assembly;
        private string _resource_name;
        /// <summary>
        /// Bare name that ExtractToDirectory appends to the directory path.
        /// </summary>
        private string _file_name;

        public Assembly Assembly { get { return _assembly; } }
        public string ResourceName { get { return _resource_name; } }
        public string FileName { get { return _file_name; } }

        public PackagedAsset(Assembly assembly, string resource_name, string file_name)
        {
            _assembly = assembly;
            _resource_name = resource_name;
            _file_name = file_name;
        }

        /// <summary>
        /// GetManifestResourceStream returns null when the assembly has no resource by this name;
        /// the caller must dispose a non-null stream.
        /// </summary>
        public Stream GetStream()
        {
            return _assembly.GetManifestResourceStream(_resource_name);
        }

        /// <summary>
        /// A null or empty path makes this a silent no-op; any other path is used exactly as given.
        /// </summary>
        public void ExtractToFile(string outputFile)
        {
            if (string.IsNullOrEmpty(outputFile))
                return;
            _extract(outputFile);
        }

        public void ExtractToDirectory(string outputDirectory)
        {
            if (string.IsNullOrEmpty(outputDirectory))
                return;
            // For example, ROBOTO_REGULAR.ExtractToDirectory("fonts") writes fonts/Roboto.ttf; a
            // missing directory ends as a logged error, not a created folder.
            _extract(Path.Combine(outputDirectory, FileName));
        }

        private void _extract(string outputFile)
        {
            try
            {
                // An existing file is never overwritten or compared, so whatever is already at
                // that path stays and the call does nothing.
                if (!File.Exists(outputFile))
                    using (Stream resourceStream = GetStream())
                    {
                        // Throwing here sends a missing resource to the console report below
                        // instead of failing on a null stream.
                        if (resourceStream == null)
                            throw new FileNotFoundException("No manifest resource named '" + ResourceName + "'.");
                        using (FileStream outputStream = new FileStream(outputFile, FileMode.Create))
                        {
                            try
                            {
                                resourceStream.CopyTo(outputStream);
                            }
                            catch
                            {
                                // Remove the partial file so a later call extracts it again.
                                outputStream.Dispose();
                                // The stream is disposed first so its handle is released before
                                // deletion; the outer using disposing it again is harmless.
                                File.Delete(outputFile);
                                // Rethrown so the outer handlers still log the failure after
                                // cleanup.
                                throw;
                            }
                        }
                    }
            }
            catch (UnauthorizedAccessException) { /* write access is denied - ignored */ }
            catch (Exception e)
            {
                // The caller gets no signal that extraction failed, only this console output.
                Console.WriteLine("Failed to extract '" + ResourceName + "' to '" + outputFile + "':");
                Console.WriteLine(e);
            }
        }
    }

    public static class PackagedAssets
    {
        /// <summary>
        /// Each asset uses this class's own assembly, and its resource name is the prefix
        /// "ALVITIA.Assets.Standard." followed by its file name.
        /// </summary>
        public static PackagedAsset LATO_REGULAR = new PackagedAsset(typeof(PackagedAssets).Assembly, "ALVITIA.Assets.Standard.Lato-Regular.ttf", "Lato-Regular.ttf");
        public static PackagedAsset MATERIAL_ICONS_REGULAR = new PackagedAsset(typeof(PackagedAssets).Assembly, "ALVITIA.Assets.Standard.MaterialIcons-Regular.ttf", "MaterialIcons-Regular.ttf");
        public static PackagedAsset MATERIAL_DESIGN_ICONS_WEBFONT = new PackagedAsset(typeof(PackagedAssets).Assembly, "ALVITIA.Assets.Standard.MaterialDesignIcons-Webfont.ttf", "MaterialDesignIcons-Webfont.ttf");
        public static PackagedAsset ROBOTO_REGULAR = new PackagedAsset(typeof(PackagedAssets).Assembly, "ALVITIA.Assets.Standard.Roboto.ttf", "Roboto.ttf");
        public static PackagedAsset OPENSANS_REGULAR = new PackagedAsset(typeof(PackagedAssets).Assembly, "ALVITIA.Assets.Standard.OpenSans-Regular.ttf", "OpenSans-Regular.ttf");
        public static PackagedAsset LIBERATIONSANS_REGULAR = new PackagedAsset(typeof(PackagedAssets).Assembly, "ALVITIA.Assets.Standard.LiberationSans-Regular.ttf", "LiberationSans-Regular.ttf");
        public static PackagedAsset DEJAVUSANS = new PackagedAsset(typeof(PackagedAssets).Assembly, "ALVITIA.Assets.Standard.DejaVuSans.ttf", "DejaVuSans.ttf");
        public static PackagedAsset DEJAVUSANSMONO = new PackagedAsset(typeof(PackagedAssets).Assembly, "ALVITIA.Assets.Standard.DejaVuSansMono.ttf", "DejaVuSansMono.ttf");
        public static PackagedAsset INCONSOLATA_REGULAR = new PackagedAsset(typeof(PackagedAssets).Assembly, "ALVITIA.Assets.Standard.Inconsolata-Regular.ttf", "Inconsolata-Regular.ttf");
        public static PackagedAsset CURL_CA_BUNDLE_CRT = new PackagedAsset(typeof(PackagedAssets).Assembly, "ALVITIA.Assets.Standard.curl-ca-bundle.crt", "curl-ca-bundle.crt");
    }
}
