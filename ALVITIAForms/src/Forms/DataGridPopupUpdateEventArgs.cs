using System;

namespace ALVITIA.Forms
{
    /// <summary>
    /// Used for DataGridPopupControls.
    /// </summary>
    public sealed class DataGridPopupUpdateEventArgs : EventArgs
    {
        /// <summary>
        /// Gets the item data as raw string.
        /// </summary>
        /// <value>The text.</value>
        public readonly string Text;
        /// <summary>
        /// Null becomes an empty string, so receivers never see a null Text.
        /// </summary>
        public DataGridPopupUpdateEventArgs(string text)
        {
            Text = text ?? string.Empty;
        }
    }
}
