using System;
using ALVITIA.Logging;
using ALVITIA.Standard.Services;

namespace ALVITIA.Standard
{
    /// <summary>
    /// Opens dialogs through the <see cref="BaseDialogService"/> of the window's wrapper. Without
    /// a window there is no dialog service, so the message is only logged.
    /// </summary>
    public static class Dialogs
    {
        private static BaseDialogService _service(IBaseWindowHandle window_handle)
        {
            return window_handle?.Wrapper?.Get<BaseDialogService>();
        }

        public static void OpenMessageBox(IBaseWindowHandle windowContext, string title, string message)
        {
            var service = _service(windowContext);
            if (service == null)
            {
                Log.Error($"No window for the message box: {title}: {message}");
                return;
            }
            service.OpenMessageBox(new MessageBoxParameters(windowContext) { Title = title, Message = message });
        }

        public static void OpenMessageBox(IBaseWindowHandle windowContext, string message)
        {
            OpenMessageBox(windowContext, "#error", message);
        }

        /// <summary>
        /// Shows the exception's message; the whole exception goes to the log.
        /// </summary>
        public static void OpenMessageBox(IBaseWindowHandle windowContext, Exception exception)
        {
            Log.Error(exception);
            OpenMessageBox(windowContext, "#error", exception?.Message);
        }

        public static void OpenConfirmDialog(ConfirmDialogParameters p)
        {
            _serviceOrThrow(p).OpenConfirmDialog(p);
        }

        public static void OpenButtonDialog(ButtonDialogParameters p)
        {
            _serviceOrThrow(p).OpenButtonDialog(p);
        }

        public static void OpenActionSheet(ActionSheetParameters p)
        {
            _serviceOrThrow(p).OpenActionSheet(p);
        }

        public static void OpenToastDialog(ToastDialogParameters p)
        {
            _serviceOrThrow(p).OpenToastDialog(p);
        }

        public static void OpenReadFileDialog(ReadFileDialogParameters p)
        {
            _serviceOrThrow(p).OpenReadFileDialog(p);
        }

        /// <summary>
        /// Dialogs with a result need a window: their caller waits for the answer.
        /// </summary>
        private static BaseDialogService _serviceOrThrow(DialogParameters p)
        {
            return _service(p.WindowHandle) ?? throw new InvalidOperationException("No dialog service: the dialog has no window.");
        }
    }
}
