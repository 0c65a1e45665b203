/*
 * Stands in for a window context with fixed answers: no page, empty history and menu, portrait
 * orientation, constant bounds, and dropped notifications; it keeps only the wrapper it is given.
 */
using System.Collections.Immutable;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace ALVITIA.Forms
{
    public sealed class NullWindowContext : Element, IWindowContext, ALVITIA.Standard.IBaseWindowHandle
	{
        private readonly Wrapper _wrapper;

		public NullWindowContext(Wrapper wrapper)
        {
            _wrapper = wrapper;
		}

        /// <summary>
        /// Returns the constructor's wrapper unchanged.
        /// </summary>
        Wrapper ALVITIA.Standard.IBaseWindowHandle.Wrapper => _wrapper;

        bool IWindowContext.CanOpenMenu() => true;

		ImmutableArray<View> IWindowContext.GetAdditionalIcons(string suffix) => ImmutableArray<View>.Empty;
		
		BasePageControl IWindowContext.GetCurrentPage() => null;
		
		MenuDefinition IWindowContext.GetCurrentMenu() => MenuDefinition.GetEmpty(null);
		
		DeviceOrientation IWindowContext.GetDeviceOrientation() => DeviceOrientation.Portrait;
		
		ImmutableArray<BasePageControl> IWindowContext.GetHistory() => ImmutableArray<BasePageControl>.Empty;
		
		long IWindowContext.GetId() => -1;
		
		/// <summary>
		/// Works because the class derives from Element, so the context itself serves as its root.
		/// </summary>
		Element IWindowContext.GetRootElement() => this;
		
		/// <summary>
		/// Builds a new navigation object on each call rather than caching one.
		/// </summary>
		IRootPageNavigation IWindowContext.GetNavigation() => new NullRootPageNavigation();

		Rectangle IWindowContext.GetPageBounds() => new Rectangle(0, 0, 100, 100);
		
		Rectangle IWindowContext.GetWindowBounds() => new Rectangle(0, 0, 100, 100);
		
		bool IWindowContext.IsMasterBehaviorPopover() => true;
		
		void IWindowContext.SendBackPressed()
		{
		}
		
		void IWindowContext.SendMenuIconTapped()
		{
		}
		
        void IWindowContext.SendTitleChanged(string title)
		{
		}
		
		/// <summary>
		/// Returns an already completed task so awaiting callers go on at once; the menu is
		/// discarded.
		/// </summary>
		Task IWindowContext.SetMenuAsync(MenuDefinition menu, bool force) => Task.CompletedTask;
		
		Task IWindowContext.ForceUpdateMenuAsync() => Task.CompletedTask;
		
		bool IWindowContext.ShouldEverShowAdditionalIcon(View view) => false;
		
		bool IWindowContext.ShouldEverShowMenuIcon() => false;

		DataTemplateSelector IWindowContext.GetTemplateSelector() => null;

		void IWindowContext.PullLockedScreenOrientation(DeviceOrientation value)
		{
		}

		/// <summary>
		/// Pushing or pulling a locked orientation changes nothing; the reported orientation stays
		/// Portrait.
		/// </summary>
		void IWindowContext.PushLockedScreenOrientation(DeviceOrientation value)
		{
		}
    }
}
