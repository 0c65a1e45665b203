/*
 * Abstract menu model for one window. Subclasses fill the side-menu sections and tab items during
 * a one-time initialization and decide whether the search bar and icon time show. GetEmpty
 * provides a cached empty instance per window.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using ALVITIA.Standard;
using Newtonsoft.Json;
using Xamarin.Forms;

namespace ALVITIA.Forms
{
    /// <summary>
    /// With MemberSerialization.OptIn only members marked JsonProperty are serialized, and none of
    /// the members here carry that mark.
    /// </summary>
    [JsonObject( MemberSerialization.OptIn )]
    public abstract class MenuDefinition : IWindowContextReference
    {
        protected readonly IWindowContext _window_context;
        protected readonly Wrapper _wrapper;
        private bool _is_initialized;

        protected readonly List<SideMenuSection> _menu_sections = new List<SideMenuSection>();
        protected readonly List<MenuItem> _tab_items = new List<MenuItem>();


        protected MenuDefinition( IWindowContext window_context )
        {
            _window_context = window_context;
            _wrapper = window_context?.Wrapper;
        }

        private static readonly AtomicDictionary<long, MenuDefinition> _empty = new AtomicDictionary<long, MenuDefinition>();

        public static MenuDefinition GetEmpty( IWindowContext window_context )
        {
            // Keyed by window id. Every call with a null window context uses the key -1 and so
            // shares one instance.
            return _empty.GetOrAddValue( window_context?.GetId() ?? -1L, () =>
            {
                return new EmptyMenuDefinition( window_context );
            } );
        }


        protected abstract Task _initializeAsync();

        protected Task InitializeAsync()
        {
            // The flag is set before _initializeAsync runs, so a second call gets a completed task
            // and does not retry, even while the first is still pending or after it failed.
            if ( !_is_initialized )
            {
                _is_initialized = true;
                return _initializeAsync();
            }

            return Task.CompletedTask;
        }

        public abstract bool ShouldShowSearchbar();

        public abstract bool ShouldShowIconTime();


        public IReadOnlyList<SideMenuSection> GetMenuSections()
        {
            // Returns the backing list itself, so items a subclass adds later are visible to
            // earlier callers.
            return _menu_sections;
        }

        public IReadOnlyList<MenuItem> GetTabItems()
        {
            return _tab_items;
        }

        IWindowContext IWindowContextReference.GetWindowContext() => _window_context;
    }
}
