using ALVITIA.Forms;
using ALVITIA.Framework;
using ALVITIA.Models;
using Xamarin.Forms;

namespace ALVITIA.Retail
{
    /// <summary>
    /// List cell of a CMS file: title in bold and its text.
    /// </summary>
    public sealed class CmsFileItemLayout : ItemLayout<CmsFileModel>
    {
        public CmsFileItemLayout(IWindowContext window_context) : base(window_context, true)
        {
        }

        protected override void InitializeCell()
        {
            _builder.AddText(0, 0, 1, 2, (it, o, row) => { o.Text = row.cms_file_title; }, o => { o.FontAttributes = FontAttributes.Bold; });
            _builder.AddText(1, 0, 1, 2, (it, o, row) => { o.Text = row.cms_file_text; }, only_if_not_empty: true);
        }
    }
}
