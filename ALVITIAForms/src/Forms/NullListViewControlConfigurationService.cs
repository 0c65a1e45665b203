/*
 * Asks for the flat list view implementation for every page, ignoring the page hint it is given.
 */
namespace ALVITIA.Forms
{
    public sealed class NullListViewControlConfigurationService : BaseService, IListViewControlConfigurationService
    {
        #region IListViewControlConfigurationService Members

        ListViewImplementation IListViewControlConfigurationService.GetDesiredImplementation(BasePageControl page_hint)
        {
            return ListViewImplementation.Flat;
        }

        #endregion
    }
}
