using ALVITIA.Forms;
using ALVITIA.Framework;

namespace ALVITIA.Retail
{
    /// <summary>
    /// The list of one tab (open or done) of a to-do page: the page's to-do cache and which of
    /// its two lists it shows. The page's shared search bar searches it; new items are not
    /// created from the list.
    /// </summary>
    public abstract class TodoBaseListPageConfiguration : BaseListPageControlConfiguration
    {
        protected readonly TodoCache _todo_cache;
        protected readonly TodoListType _type;

        protected TodoBaseListPageConfiguration(IWindowContext window_context, BasePageControl page, TodoCache todo_cache, TodoListType type)
            : base(window_context, page)
        {
            _todo_cache = todo_cache;
            _type = type;
        }

        protected override bool _isSearchEnabled => true;

        protected override bool _shouldShowButtonNew() => false;
    }
}
