using System.IO;

namespace ALVITIA.Models
{
    /// <summary>
    /// The file types the app opens: a file extension from a MIME type, or MIME type and extension
    /// from the first bytes of a file.
    /// </summary>
    public static class FileTypes
    {
        private static readonly (string Mime, string Extension)[] _types =
        {
            ("image/jpeg", "jpg"),
            ("image/png", "png"),
            ("image/gif", "gif"),
            ("application/pdf", "pdf"),
            ("video/mp4", "mp4"),
            ("text/markdown", "md"),
            ("text/plain", "txt"),
            ("text/html", "html"),
            ("application/zip", "zip"),
        };

        /// <summary>
        /// The extension of a MIME type (parameters after ';' ignored), or null for none or an
        /// unknown one.
        /// </summary>
        public static string DetermineFileExtension(string mime)
        {
            var type = mime?.Split(';')[0].Trim().ToLowerInvariant();
            return string.IsNullOrEmpty(type) ? null : _types.FirstOrDefault(t => t.Mime == type).Extension;
        }

        /// <summary>
        /// MIME type and extension by the file's signature; (null, null) when it has none known.
        /// </summary>
        public static (string Mime, string Extension) DetermineFileType(string path)
        {
            var head = new byte[12];
            int length;
            using (var stream = File.OpenRead(path))
            {
                length = stream.Read(head, 0, head.Length);
            }
            bool starts(int offset, params byte[] signature) => length >= offset + signature.Length && head.AsSpan(offset, signature.Length).SequenceEqual(signature);
            string mime =
                starts(0, 0xFF, 0xD8, 0xFF) ? "image/jpeg" :
                starts(0, 0x89, (byte)'P', (byte)'N', (byte)'G') ? "image/png" :
                starts(0, (byte)'G', (byte)'I', (byte)'F', (byte)'8') ? "image/gif" :
                starts(0, (byte)'%', (byte)'P', (byte)'D', (byte)'F') ? "application/pdf" :
                starts(4, (byte)'f', (byte)'t', (byte)'y', (byte)'p') ? "video/mp4" :
                starts(0, (byte)'P', (byte)'K', 3, 4) ? "application/zip" :
                null;
            return (mime, DetermineFileExtension(mime));
        }
    }
}
