using System.Collections.Generic;
using System.Threading.Tasks;

namespace ALVITIA.Framework
{
    /// <summary>
    /// Splits a PDF file into one image per page. The platform that can render PDF pages sets
    /// Instance at start (Android does); where none is set, no PDF can be shown.
    /// </summary>
    public static class PdfHelper
    {
        public static IPdfHelper Instance { get; set; }

        public interface IPdfHelper
        {
            /// <summary>
            /// Renders every page to an image file; each page is also handed to the listener as
            /// soon as it is ready.
            /// </summary>
            Task<List<PdfPage>> Split(Wrapper wrapper, string fullPath, ISplitListener listener);
        }

        public interface ISplitListener
        {
            void AddPage(PdfPage page);
        }

        /// <summary>
        /// One rendered page: its image file, its number (from 0) and the page's size in points.
        /// </summary>
        public sealed class PdfPage
        {
            public string FullPath { get; set; }
            public int PageNumber { get; set; }
            public int Width { get; set; }
            public int Height { get; set; }
        }
    }
}
