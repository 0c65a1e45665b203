/*
 * Menu definition with no sections or tab items, no search bar and no icon time;
 * MenuDefinition.GetEmpty hands these out per window, and initializing one does nothing.
 */
using System.Threading.Tasks;
using Newtonsoft.Json;
using Xamarin.Forms;

namespace ALVITIA.Forms
{
    public sealed class EmptyMenuDefinition : MenuDefinition
    {
        public EmptyMenuDefinition( IWindowContext window_context ) : base( window_context )
        {
        }

        public override bool ShouldShowIconTime() => false;

        public override bool ShouldShowSearchbar() => false;

        protected override Task _initializeAsync()
        {
            return Task.CompletedTask;
        }
    }
}
