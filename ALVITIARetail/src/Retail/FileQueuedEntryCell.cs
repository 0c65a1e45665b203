using ALVITIA.Forms;
using ALVITIA.Framework;
using ALVITIA.Models;
using Xamarin.Forms;

namespace ALVITIA.Retail
{
    /// <summary>
    /// List cell of a file waiting for upload: its file name in bold and its folder.
    /// </summary>
    public sealed class FileQueuedEntryCell : ItemLayout<FileQueued>
    {
        public FileQueuedEntryCell(IWindowContext window_context) : base(window_context, false)
        {
        }

        protected override void InitializeCell()
        {
            _builder.AddText(0, 0, 1, 2, (it, o, row) => { o.Text = System.IO.Path.GetFileName(row.FullPathAsset); }, o => { o.FontAttributes = FontAttributes.Bold; });
            _builder.AddText(1, 0, 1, 2, (it, o, row) => { o.Text = System.IO.Path.GetDirectoryName(row.FullPathAsset); }, only_if_not_empty: true);
        }
    }
}
