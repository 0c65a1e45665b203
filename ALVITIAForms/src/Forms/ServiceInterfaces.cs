/*
 * Declares service contracts, each extending IService, for features that need platform code:
 * display metrics, camera and media, permissions, date and time dialogs, list view choice, menu
 * favourites, notifications, progress dialogs, toolbars, a debug search panel and translation
 * strings. Many methods take an IWindowContext. The Android date and time services in this
 * document use it to get the current activity for showing their dialogs.
 */
using System;

namespace ALVITIA.Forms
{
    public interface IAppStyleService : IService
    {
        int GetApiLevel();
        int GetStatusBarHeight();
        int GetStatusBarLayoutPadding();
        double GetDisplayScale();
    }

    public interface ICameraService : IService
    {
        bool ShouldUseExternalCamera();
        (int width, int height) GetPictureDimensions(string fullPath);
        /// <summary>
        /// The flags are kept separate for photos and videos and for taking and picking.
        /// </summary>
        bool IsCameraAvailable { get; }
        bool IsTakePhotoSupported { get; }
        bool IsPickPhotoSupported { get; }
        bool IsTakeVideoSupported { get; }
        bool IsPickVideoSupported { get; }
        /// <summary>
        /// Where the file goes is obtained through a callback rather than passed in directly.
        /// </summary>
        void PickPhoto(IWindowContext window_context, Func<PhotoStorageInstructions> get_storage_instructions, PhotoPickOptions options = default);
        /// <summary>
        /// Taking a photo also takes a scale factor; AdjustScaleFactor turns a path and scale into
        /// another scale.
        /// </summary>
        void TakePhoto(IWindowContext window_context, Func<PhotoStorageInstructions> get_storage_instructions, double scale, PhotoTakeOptions options = default);
        void PickVideo(IWindowContext window_context, Func<PhotoStorageInstructions> get_storage_instructions, PhotoPickOptions options = default);
        /// <summary>
        /// Unlike the other three media methods, this one has no options parameter.
        /// </summary>
        void TakeVideo(IWindowContext window_context, Func<PhotoStorageInstructions> get_storage_instructions);
        double AdjustScaleFactor(string path, double scale);
    }

    public interface IControlPermissionsService : IService
    {
        /// <summary>
        /// Two overloads share this name and are chosen by argument type: control or page security
        /// info.
        /// </summary>
        ControlPermissions GetPermissions(ControlSecurityInfo control);
        PagePermissions GetPermissions(PageSecurityInfo control);
        void Refresh();
    }

    public interface IDatePickerDialogService : IService
    {
        /// <summary>
        /// The Android class in this document overrides a protected overload that also gets the
        /// DateTime value to start from.
        /// </summary>
        void OpenDialog(IWindowContext window_context, DateControl control);
    }

    public interface IDebugSearchPanelService : IService
    {
        BaseDebugSearchPanel CreateDebugSearchPanel(IWindowContext window_context);
    }

    public interface IListViewControlConfigurationService : IService
    {
        ListViewImplementation GetDesiredImplementation(BasePageControl page_hint);
    }

    public interface IMenuFavoriteService : IService
    {
        bool CanBeFavorite(MenuItem item);
        bool IsFavorite(MenuItem item);
        void SetFavorite(MenuItem item, bool isFavorite);
        /// <summary>
        /// Takes several menu items at once as a read-only list.
        /// </summary>
        void Add(System.Collections.Generic.IReadOnlyList<MenuItem> tab_items);
    }

    public interface INativeNotificationService : IService
    {
        bool EnsureShowNotification(INotificationTemplate template);
        bool EnsureHideNotification(INotificationTemplate template);
    }

    public interface IProgressDialogService : IService
    {
        /// <summary>
        /// Each progress style gets a window context and a ProgressHandle.
        /// </summary>
        void OpenSpinner(IWindowContext window_context, ProgressHandle handle);
        void OpenHorizontal(IWindowContext window_context, ProgressHandle handle);
        void OpenDummy(IWindowContext window_context, ProgressHandle handle);
    }

    public interface ITimePickerDialogService : IService
    {
        /// <summary>
        /// The Android override opens a dialog with a 24-hour clock, starting from the value's hour
        /// and minute.
        /// </summary>
        void OpenDialog(IWindowContext window_context, TimeControl control);
    }

    public interface IToolbarService : IService
    {
        BaseDetailToolbar CreateDetailToolbar(IWindowContext window_context);
        BaseDetailToolbar CreateDetail2Toolbar(IWindowContext window_context);
        BaseMasterToolbar CreateMasterToolbar(IWindowContext window_context);
    }

    public interface ITranslationUsageService : IService
    {
        string CleanTranslationString(string value);
    }
}
