/*
 * Applies permissions to a page and its controls when the handler was created enabled.
 * EnsurePageHasPermissions asks the registered IControlPermissionsService for the page's
 * permissions and does not use the result. ForceUpdateAsync walks every element of the page and
 * fetches its permissions from the same service. It writes visibility, editability and validation
 * state into PermissionScope, then enables help on elements that support it.
 */
using ALVITIA.Forms.Properties;
using ALVITIA.Logging;
using ALVITIA.Utility.Execution;
using Xamarin.Forms;

namespace ALVITIA.Forms
{
    using System;
    using System.Threading.Tasks;

    public sealed class PermissionsHandler
    {
        private readonly BasePageControl _page;
        private readonly bool _is_enabled;

        public bool IsEnabled => _is_enabled;
        public Wrapper Wrapper => _page.Wrapper;

        public PermissionsHandler(BasePageControl page, bool is_enabled)
        {
            _page = page;
            _is_enabled = is_enabled;
        }

        public void EnsurePageHasPermissions()
        {
            if (!IsEnabled)
                return;

            PageSecurityInfo info = PageSecurityInfo.From(_page);
            Wrapper.Get<IControlPermissionsService>().GetPermissions(info);
        }

        public async Task ForceUpdateAsync()
        {
            // Test mode skips the whole pass, including the help step.
            if (Platform.TestMode)
                return;

            if (!IsEnabled)
                return;

            foreach (var element in _page.GetElements())
            {
                var element_info = ControlSecurityInfo.From(element, _page);
                if (element_info == null)
                    continue;
                // Elements marked IPermissionsDisable keep their current scope values but still
                // reach the help step below.
                if (!(element is IPermissionsDisable))
                {
                    var element_permissions = Wrapper.Get<IControlPermissionsService>().GetPermissions(element_info);

                    if (element_permissions != null)
                    {
                        // The three checks are awaited one after another, each finishing before
                        // the next starts.
                        var read = await element_permissions.ReadAsync();
                        var write = await element_permissions.WriteAsync();
                        var required = await element_permissions.RequiredAsync();
                        PermissionScope.IsVisible[element] = read;

                        PermissionScope.IsEnabled[element] = write;
                        // A control the service marks as required becomes Required and any other
                        // becomes Optional, so an earlier Required is cleared on update.
                        PermissionScope.IsValidatable[element] = required ? Validatability.Required : Validatability.Optional;

                        if (ViewProperties.IsDebugModeEnabled && required)
                            Log.Debug($"IS REQUIRED: {element}");
                    }
                }

                // Ensure help menu is available for each control
                if (element is IHelpElement help_element)
                {
                    help_element.TryEnableHelp(element_info.PageType, element_info.ControlName);
                }
            }
        }

    }

}
