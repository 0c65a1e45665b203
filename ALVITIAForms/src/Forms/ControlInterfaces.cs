/*
 * Declares the contracts between the shared controls and their platform code: asynchronous
 * commands, camera, data grid, desktop menus and windows, lists, notifications, tasks, text and
 * touch. Each interface fixes the methods one side calls on the other, so a change to a signature
 * here must be matched by every implementer.
 */
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Threading.Tasks;

namespace ALVITIA.Forms
{
    public interface IAsyncCommandInternalGeneric
    {
        Task InternalExecuteAsync(object parameter);
    }

    /// <summary>
    /// The generic form adds a typed overload beside the inherited object-typed one, so an
    /// implementer must provide both InternalExecuteAsync(object) and InternalExecuteAsync(T).
    /// </summary>
    public interface IAsyncCommandInternalGeneric<T> : IAsyncCommandInternalGeneric
    {
        Task InternalExecuteAsync(T parameter);
    }

    public interface IAsyncCommandInternalNonGeneric
    {
        Task InternalExecuteAsync();
    }

    public interface ICameraControlRenderer
    {
        void TakePhotoInRenderer();
        void SetTorchInRenderer(CameraTorchState value);
        void StartRecordingInRenderer();
        void StopRecordingInRenderer();
        void SetCameraPositionInRenderer(CameraPosition value);
    }

    /// <summary>
    /// The four counters and the When… tasks cover each step of a control's appear and disappear
    /// cycle. They match the Send… methods of IPageNavigationController.
    /// </summary>
    public interface IControlWithNavigationEvents
    {
        bool IsInitialized { get; }
        int TimesAppearing { get; }
        int TimesAppeared { get; }
        int TimesDisappearing { get; }
        int TimesDisappeared { get; }
        Task WhenInitializingAsync();
        Task WhenAppearingAsync();
        Task WhenAppearedAsync();
        Task WhenDisappearingAsync();
        Task WhenDisappearedAsync();
        bool HandleBackButtonPressed();
    }

    public interface IDataGridAwareObject
    {
        /// <summary>
        /// Pairs a long counter with SetChanged, which is the only way this interface offers to
        /// mark the object as changed.
        /// </summary>
        long PropertyChangedCount { get; }
        void SetChanged();
    }

    public interface IDataGridCaptionRowCollection
    {
        int Length { get; }
        DataGridCaptionRow GetRow(int row_index);
    }

    public interface IDataGridPopupControl
    {
        ALVITIA.Skia.IElementModel GetElementModel();
        Xamarin.Forms.View GetView();
        HoveringBaseControl GetHoveringControl();
        void Close();
        bool Open();
        void SendUpdate(DataGridPopupUpdateEventArgs e);
    }

    public interface IDataGridPopupOwningRenderer
    {
        void SendValueUpdatedByPopup();
        object GetRowContextByPopup();
    }

    public interface IDataTemplateSelector
    {
        void SetListControlImplementation(IListControl value);
    }

    public interface IDesktopContextMenuController
    {
        Xamarin.Forms.Command CustomViewOpenCommand { get; set; }
        Xamarin.Forms.Command CustomViewCloseCommand { get; set; }
    }

    /// <summary>
    /// Parent and Items make menu items a tree. A container points up to its parent and holds its
    /// items in a mutable List that callers can add to directly.
    /// </summary>
    public interface IDesktopMenuItemContainer
    {
        IDesktopMenuItemContainer Parent { get; set; }
        List<DesktopMenuItem> Items { get; }
    }

    public interface IDesktopMenuItemView
    {
        DesktopMenuItem Item { get; set; }
    }

    public interface IDesktopTabContentControl
    {
        void SendTabShown(DesktopTabItem item, DesktopTabControl tabcontrol);
        void SendTabHidden(DesktopTabItem item, DesktopTabControl tabcontrol);
    }

    public interface IDesktopWindow
    {
        void SetTitle(string value);
        void SetSize(Xamarin.Forms.Size value);
        void SetModal(bool value);
        void SetHasNativeTitleBar(bool value);
        void ShowWindow();
        void HideWindow();
        void ActivateWindow();
        void SetHandleWindowHiddenCommand(Xamarin.Forms.Command command);
        IWindowContext GetWindowContext();
    }

    public interface IDialogControlController
    {
        void SetDialogOpen(bool value);
        bool GetDialogOpen();
    }

    public interface IHelpElement
    {
        void TryEnableHelp(PageType page_name, ControlName style_id);
    }

    public interface IHoverEvents
    {
        void SendHover(Xamarin.Forms.Point p, bool value);
    }

    public interface IInfiniteListLoader
    {
        void OnScroll(int lastVisibleIndex);
    }

    public interface ILifecycleView
    {
        TimeSpan Attached(object native_view);
        TimeSpan Detached(object native_view);
    }

    /// <summary>
    /// Extends the option-list contract with source, selection, refresh, tapping, scrolling and
    /// templating. SaveStateAndDisposeViews is synchronous, while its counterpart RestoreStateAsync
    /// returns a Task.
    /// </summary>
    public interface IListControl : IOptionListControl
    {
        void ClearSelection();
        void SetSource(IReadOnlyList<Item> value);
        bool IsRefreshing { get; set; }
        System.Windows.Input.ICommand RefreshCommand { get; set; }
        Xamarin.Forms.Command<Xamarin.Forms.ItemTappedEventArgs> ItemTappedCommand { get; set; }
        Xamarin.Forms.Command<Xamarin.Forms.ItemVisibilityEventArgs> ItemAppearingCommand { get; set; }
        void SendIndexTapped(int index);
        void ScrollTo(object item, int index_of_item, Xamarin.Forms.ScrollToPosition position, bool animated);
        IReadOnlyList<Item> GetItems();
        void SetItemTemplate(Xamarin.Forms.DataTemplate value);
        void SaveStateAndDisposeViews();
        Task RestoreStateAsync();
    }

    public interface IMobileTabControlContent
    {
        void SendTabShown(MobileTabItem item, MobileTabControl tabcontrol);
        void SendTabHidden(MobileTabItem item, MobileTabControl tabcontrol);
    }

    public interface INotificationTemplate
    {
        int GetNotificationNativeId();
        string GetNotificationNativeTitle();
        string GetNotificationNativeText();
        bool IsNotificationHighPriority();
    }

    /// <summary>
    /// Exposes the wrapped Task and a second TaskCompleted task, its TaskStatus with a flag for
    /// each outcome, and the failure as an aggregate exception, an inner exception and an error
    /// message.
    /// </summary>
    public interface INotifyTask
    {
        Task Task { get; }
        Task TaskCompleted { get; }
        TaskStatus Status { get; }
        bool IsNotStarted { get; }
        bool IsCompleted { get; }
        bool IsNotCompleted { get; }
        bool IsSuccessfullyCompleted { get; }
        bool IsCanceled { get; }
        bool IsFaulted { get; }
        AggregateException Exception { get; }
        Exception InnerException { get; }
        string ErrorMessage { get; }
        void Start();
        void CancelCallbacks();
    }

    public interface INotifyTask<TResult> : INotifyTask
    {
        TResult Result { get; }
    }

    public interface IOptionListControl
    {
        /// <summary>
        /// The parameter defaults to default(OptionConversionParameters), so callers may omit it.
        /// </summary>
        IReadOnlyList<Option> GetOptions(OptionConversionParameters p = default);
        void SendOptionSelected(OptionKey value);
    }

    public interface IOrderedEventController
    {
        /// <summary>
        /// Add accepts either a synchronous Action or a Func&lt;Task&gt; under an int order, so one
        /// controller can hold both kinds. ExecuteAsync is the only asynchronous entry.
        /// </summary>
        void Add(int order, Action action);
        void Add(int order, Func<Task> action);
        Task ExecuteAsync();
        void Clear();
    }

    public interface IProgressCircle
    {
        Xamarin.Forms.View View { get; }
        float StrokeWidth { get; set; }
        float Progress { get; set; }
        Xamarin.Forms.Color ProgressStartColor { get; set; }
        Xamarin.Forms.Color ProgressEndColor { get; set; }
    }

    public interface ISimplifiedMeasureControl
    {
        double SimplifiedMeasureWidth { get; }
        double SimplifiedMeasureHeight { get; }
    }

    public interface IStyledControl
    {
        /// <summary>
        /// Each color takes a ControlInteractionState, a struct of three flags (editing, hovering,
        /// left mouse button down), so a control can report a different color for each state.
        /// </summary>
        Xamarin.Forms.Color GetBackgroundColor(ControlInteractionState state);
        Xamarin.Forms.Color GetTextColor(ControlInteractionState state);
        Xamarin.Forms.Color GetBorderColor(ControlInteractionState state);
    }

    public interface ITextControl
    {
        /// <summary>
        /// Text can be set directly, and SetTextByUser is a separate path for text entered by the
        /// user. StyleId is read-only here.
        /// </summary>
        string Text { get; set; }
        void SetTextByUser(string value);
        string StyleId { get; }
    }

    public interface ITextEditorTextAdapter
    {
        /// <summary>
        /// The editor reads and writes the text through GetTextByEditor and SetTextByEditor, and
        /// reports progress with SendTextChanged and SendTextFinished.
        /// </summary>
        string GetTextByEditor();
        void SetTextByEditor(string value);
        void SendTextFinished();
        void SendTextChanged();
    }

    public interface ITouchAnimation
    {
        void StartAnimation();
        void StopAnimation();
        void InvalidateAnimation();
    }

    public interface ITouchEffectEvents
    {
        /// <summary>
        /// Each touch callback receives the point and returns a bool to the sender.
        /// </summary>
        bool SendPressed(Xamarin.Forms.Point p);
        bool SendReleased(Xamarin.Forms.Point p);
        bool SendCanceled(Xamarin.Forms.Point p);
    }

    public interface IVideoControlController
    {
        /// <summary>
        /// Both Status and Duration are settable through this interface, so the implementer's video
        /// state can be written from outside.
        /// </summary>
        VideoStatus Status { get; set; }
        TimeSpan Duration { get; set; }
    }
}
