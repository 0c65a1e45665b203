/*
 * Chooses the list view implementation for a page; it returns PlatformDefault for every page,
 * whatever page_hint is passed.
 */
using ALVITIA.Standard;

namespace ALVITIA.Forms
{
    public class ListViewControlConfigurationService : GenericService<ListViewControlConfigurationService>, IListViewControlConfigurationService
    {
        #region Public Implementation of IListViewControlConfigurationService

        public ListViewImplementation GetDesiredImplementation(BasePageControl page_hint)
        {
            return ListViewImplementation.PlatformDefault;
        }

        #endregion
    }
}
