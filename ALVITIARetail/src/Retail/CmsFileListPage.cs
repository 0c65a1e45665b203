using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using ALVITIA.DatabaseSchema;
using ALVITIA.Forms;
using ALVITIA.Framework;
using ALVITIA.Models;

namespace ALVITIA.Retail
{
	/// <summary>
	/// The files of one news (CMS) entry; the text is shown when the entry has no files.
	/// </summary>
	[DefaultPagePermissions("cms-appuser")]
	public sealed class CmsFileListPage : ListPage
	{
		private readonly CmsModel _cms;
		private readonly string _text;

		public CmsFileListPage(IWindowContext window_context, CmsModel cms, string title, string text)
			: base(window_context, title ?? "#cms", Tables.GetTableName(typeof(CmsFileModel)))
		{
			_cms = cms;
			_text = text;
		}

		protected override bool _isSearchEnabled => false;

		protected override bool _shouldShowButtonNew() => false;

		protected override Task<string> _getTextNoResultsFoundAsync() => Task.FromResult(_text ?? "#no files found!");

		protected override Task<IReadOnlyList<Item>> _updateListInternalAsync()
		{
			var files = _wrapper.Get<CmsFileService>().GetBy(_cms.server_id, f => f.cms_file_cms_id == _cms.id);
			return Task.FromResult<IReadOnlyList<Item>>(ListItemHelper.UnWrapList(files));
		}
	}
}
