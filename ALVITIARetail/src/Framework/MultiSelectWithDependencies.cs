/*
 * Declares grid-table hooks for invalidation and layout recalculation, and a service that builds
 * an edit page for a row on a server and shop and supplies new-entry text.
 */
using System.Collections.Immutable;
using ALVITIA.Framework;
using ALVITIA.Standard;
using Xamarin.Forms;

namespace ALVITIA.Framework {
	public interface IGridTableInternal {
		void GridTableInternal_Invalidate();

		void GridTableInternal_RecalculateLayout();
	}

	public interface IModelEditPageFactory: IService {
		string GetNewEntryText();
		EditPage GetEditPage(ALVITIA.Forms.IWindowContext window_context, ServerIdentifier server_id, RowIdentifier shop_id, object row_data);
	}
}
