/*
 * Declares the contracts around pages and windows: navigation lifecycle, validation, saving and
 * restoring control state, the root page and window, and history and dialog navigation.
 * IWindowContext repeats several IRootPageContext questions without the RootPageControl argument.
 */
using System;
using System.Collections.Immutable;
using System.Threading.Tasks;

namespace ALVITIA.Forms
{
    public interface IPageNavigationController
    {
        bool IsInitialized { get; }
        int TimesAppearing { get; }
        int TimesAppeared { get; }
        int TimesDisappearing { get; }
        int TimesDisappeared { get; }
        /// <summary>
        /// The Send… methods match the When… tasks and counters of IControlWithNavigationEvents and
        /// add Reappearing and Reappeared steps.
        /// </summary>
        Task SendInitializationAsync();
        Task SendAppearingAsync();
        Task SendAppearedAsync();
        Task SendReappearingAsync();
        Task SendReappearedAsync();
        Task SendDisappearingAsync();
        Task SendDisappearedAsync();
    }

    public interface IPageValidationController
    {
        IWindowContext WindowContext { get; }
        ImmutableArray<Xamarin.Forms.VisualElement> GetElementsForValidation();
        ImmutableArray<Xamarin.Forms.VisualElement> GetValidationSubmitElements();
        /// <summary>
        /// BeforeValidatePageAsync and AfterValidatePageAsync return a bool to the caller, while
        /// ResultValidatePageAsync receives the outcome as a ViewValidationResult.
        /// </summary>
        Task<bool> BeforeValidatePageAsync();
        Task<bool> AfterValidatePageAsync();
        Task ResultValidatePageAsync(ALVITIA.Forms.Properties.ViewValidationResult validation_result);
    }

    public interface IReadOnlySerializationState
    {
        /// <summary>
        /// TryGetValue reports whether a value is present through its bool. GetValue instead takes
        /// a fallback that defaults to default(SettingsValue).
        /// </summary>
        bool TryGetValue(ALVITIA.Standard.SettingsKey key, out ALVITIA.Standard.SettingsValue value);
        ALVITIA.Standard.SettingsValue GetValue(ALVITIA.Standard.SettingsKey key, ALVITIA.Standard.SettingsValue default_value = default);
    }

    /// <summary>
    /// The writable state adds only SetValue, so code that only reads can be given the read-only
    /// interface.
    /// </summary>
    public interface ISerializationState : IReadOnlySerializationState
    {
        void SetValue(ALVITIA.Standard.SettingsKey key, ALVITIA.Standard.SettingsValue value);
    }

    public interface ISerializableControl
    {
        /// <summary>
        /// A control names itself, lists its serializable children, produces a SerializableState
        /// and restores itself asynchronously from a SerializedState. Saving and restoring use two
        /// different state types.
        /// </summary>
        string GetSerializableName();
        System.Collections.Generic.IEnumerable<object> GetSerializableChildren();
        SerializableState GetSerializableState();
        Task RestoreSerializedStateAsync(SerializedState state);
    }

    public interface ISerializableStatePart
    {
        SerializableState GetSerializableState();
    }

    public interface IRootPageContext
    {
        MasterPage CreateMasterPage(IWindowContext window_context);
        ImmutableArray<Xamarin.Forms.View> GetAdditionalIcons(RootPageControl root_page, string suffix);
        bool ShouldEverShowMenuIcon(RootPageControl root_page);
        bool ShouldEverShowAdditionalIcon(RootPageControl root_page, Xamarin.Forms.View a);
        Xamarin.Forms.DataTemplateSelector GetTemplateSelector(IWindowContext window_context);
    }

    public interface IRootPageNativeContext
    {
        Wrapper GetWrapper();
        Xamarin.Forms.Rectangle GetWindowBounds();
        void LockScreenOrientation(DeviceOrientation value);
        void UnlockScreenOrientation();
    }

    public interface IRootPageNavigation
    {
        /// <summary>
        /// Navigation comes in void and Task-returning pairs. NavigateTo takes either a page or a
        /// factory, and its flags default to NavigationFlags.None (0). History entries can be
        /// removed by type, given generically or as a Type, or by predicate.
        /// </summary>
        ImmutableArray<BasePageControl> GetHistory();
        Task ClearHistoryAsync();
        Task DeleteFromHistoryAsync<T>();
        Task DeleteFromHistoryAsync(Type page_type);
        Task DeleteFromHistoryAsync(Func<BasePageControl, bool> predicate);
        void NavigateBack();
        Task NavigateBackAsync();
        void NavigateTo(Func<BasePageControl> page_func, NavigationFlags flags = default);
        void NavigateTo(BasePageControl page, NavigationFlags flags = default);
        Task<BasePageControl> NavigateToAsync(Func<BasePageControl> page_func, NavigationFlags flags = default);
        Task<BasePageControl> NavigateToAsync(BasePageControl page, NavigationFlags flags = default);
        bool HasDialog(Predicate<DialogControl> predicate);
        void OpenDialog(Func<DialogControl> dialog_func);
        void OpenDialog(DialogControl dialog);
        Task OpenDialogAsync(Func<DialogControl> dialog_func);
        Task OpenDialogAsync(DialogControl dialog);
        void CloseDialog(DialogControl dialog);
        Task CloseDialogAsync(DialogControl dialog);
    }

    public interface IWindowContext : ALVITIA.Standard.IBaseWindowHandle
    {
        long GetId();
        Xamarin.Forms.Element GetRootElement();
        DeviceOrientation GetDeviceOrientation();
        /// <summary>
        /// Both Push and Pull take the orientation. IRootPageNativeContext differs: it has Lock
        /// with a value and Unlock without one.
        /// </summary>
        void PushLockedScreenOrientation(DeviceOrientation value);
        void PullLockedScreenOrientation(DeviceOrientation value);
        bool IsMasterBehaviorPopover();
        Xamarin.Forms.Rectangle GetPageBounds();
        Xamarin.Forms.Rectangle GetWindowBounds();
        ImmutableArray<BasePageControl> GetHistory();
        void SendBackPressed();
        ImmutableArray<Xamarin.Forms.View> GetAdditionalIcons(string suffix);
        void SendMenuIconTapped();
        bool ShouldEverShowMenuIcon();
        bool ShouldEverShowAdditionalIcon(Xamarin.Forms.View a);
        BasePageControl GetCurrentPage();
        void SendTitleChanged(string title);
        IRootPageNavigation GetNavigation();
        bool CanOpenMenu();
        Task SetMenuAsync(MenuDefinition menu, bool force = false);
        Task ForceUpdateMenuAsync();
        MenuDefinition GetCurrentMenu();
        Xamarin.Forms.DataTemplateSelector GetTemplateSelector();
    }

    public interface IWindowContextReference
    {
        IWindowContext GetWindowContext();
    }
}
