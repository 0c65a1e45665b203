/*
 * Hands out a new panel on each call whose UpdateVisibility does nothing, so callers still receive
 * a non-null panel.
 */
namespace ALVITIA.Forms
{
    public sealed class NullDebugSearchPanelService : BaseService, IDebugSearchPanelService
    {
        private class NullDebugSearchPanel : BaseDebugSearchPanel
        {
            public override void UpdateVisibility()
            {
            }
        }

        BaseDebugSearchPanel IDebugSearchPanelService.CreateDebugSearchPanel(IWindowContext window_context)
        {
            return new NullDebugSearchPanel();
        }
    }
}
