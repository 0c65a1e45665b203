using ALVITIA.Forms;

namespace ALVITIA.Skia {
    /// <summary>
    /// Implementation of <see cref="IClipboardService"/> that does basically nothing
    /// </summary>
    public sealed class NullClipboardService : BaseService, IClipboardService {
        /// <summary>
        /// Reads always return an empty string, and writes are dropped.
        /// </summary>
        string IClipboardService.GetClipboardText() {
            return string.Empty;
        }

        void IClipboardService.SetClipboardText( string text ) { }
    }
}
