/*
 * Abstract base for the master page's toolbar. It keeps the window context and exposes it through
 * IWindowContextReference so lookups from child elements find it. Subclasses must react to the
 * orientation and history changes that MasterPage forwards.
 */
using System.Collections.Immutable;
using Xamarin.Forms;

namespace ALVITIA.Forms
{
    public abstract class BaseMasterToolbar : Layout<View>, IWindowContextReference
    {
        protected readonly IWindowContext _window_context;

        public BaseMasterToolbar( IWindowContext window_context ) : base()
        {
            _window_context = window_context;
        }

        IWindowContext IWindowContextReference.GetWindowContext() => _window_context;
        
        public abstract void SendDeviceOrientationChanged( DeviceOrientation device_orientation );
        public abstract void SendHistoryChanged( ImmutableArray<BasePageControl> history );
    }
}
